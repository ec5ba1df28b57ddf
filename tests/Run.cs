using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BepInEx;
using UnityEngine;
using Xunit;

// The stand-in engine is one world, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MindustryValuables.Tests;

// One run of the plug-in, as the mod loader starts it, in a world whose level holds a sample per size.
internal static class Run
{
    public static readonly Camera Camera = World.Game();
    public static readonly Dictionary<string, GameObject> Samples = World.Level(World.Sizes);
    public static string Log;
    public static readonly List<GameObject> Prefabs = Load(null, out Log);

    public static GameObject Prefab(string id) => Prefabs.Single(p => p.name == Models.All().Single(d => d.Id == id).Name);

    // The plug-in's start with its settings in a fresh folder (cfg: the file's text, if any), and what it logged.
    public static List<GameObject> Load(string cfg, out string log)
    {
        Paths.ConfigPath = Directory.CreateTempSubdirectory().FullName;
        if (cfg != null) File.WriteAllText(Path.Combine(Paths.ConfigPath, Plugin.PluginGuid + ".cfg"), cfg);
        var output = Console.Out;
        var captured = new StringWriter();
        Console.SetOut(captured);
        try { return World.Load(); }
        finally { Console.SetOut(output); log = captured.ToString(); }
    }

    // The game's own Instantiate of a registered prefab, placed in the level.
    public static GameObject Spawn(string id, Vector3 position)
    {
        var g = UnityEngine.Object.Instantiate(Prefab(id));
        g.transform.position = position;
        return g;
    }

    public static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-4f, $"{expected} != {actual}");

    public static void Frames(float seconds, float dt = 1f / 60f)
    {
        for (float t = 0f; t < seconds; t += dt) Host.Frame(dt);
    }
}
