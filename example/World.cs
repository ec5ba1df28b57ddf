using System.Collections.Generic;
using System.Linq;
using MindustryValuables;
using REPOLib;
using REPOLib.Modules;
using UnityEngine;
using UnityEngine.Audio;

// The host's part, on the stand-ins in stubs/: the game's world with one sample valuable per size,
// and the mod loader starting the plug-in in it.
public static class World
{
    public static readonly string[] Sizes = { "tiny", "small", "medium", "big", "wide", "tall", "veryTall" };

    // Width, height and depth, value range, mass, as a vanilla valuable of each size might have.
    private static readonly Dictionary<string, (Vector3 size, float min, float max, float mass)> Samples = new()
    {
        { "tiny",     (new Vector3(0.2f, 0.15f, 0.2f), 100f, 300f, 0.5f) },
        { "small",    (new Vector3(0.35f, 0.3f, 0.35f), 500f, 1000f, 1f) },
        { "medium",   (new Vector3(0.6f, 0.5f, 0.5f), 1000f, 2500f, 2f) },
        { "big",      (new Vector3(0.9f, 0.8f, 0.9f), 2500f, 5000f, 3f) },
        { "wide",     (new Vector3(1.4f, 0.4f, 0.8f), 2000f, 4500f, 3f) },
        { "tall",     (new Vector3(0.5f, 1.2f, 0.5f), 2000f, 4000f, 2.5f) },
        { "veryTall", (new Vector3(0.6f, 2.0f, 0.6f), 4000f, 8000f, 4f) },
    };

    // The game's mixer groups and the player's camera at the origin, looking along +z.
    public static Camera Game()
    {
        foreach (var n in new[] { "Master", "Music", "Sound Effects" }) new AudioMixerGroup { name = n };
        return new GameObject("Player Camera") { tag = "MainCamera" }.AddComponent<Camera>();
    }

    // A run whose one level holds a sample of each size given; samples are assets, out of the scene.
    public static Dictionary<string, GameObject> Level(IEnumerable<string> sizes)
    {
        var assets = new GameObject("Game prefabs");
        assets.SetActive(false);
        var preset = new LevelValuables();
        var made = new Dictionary<string, GameObject>();
        foreach (var s in sizes)
        {
            var (size, min, max, mass) = Samples[s];
            var g = new GameObject("Valuable " + s);
            g.transform.SetParent(assets.transform, false);
            var vo = g.AddComponent<ValuableObject>();
            vo.valueMin = min; vo.valueMax = max; vo.fragility = 50f; vo.durability = 100f;
            g.AddComponent<PhysGrabObject>();
            g.AddComponent<PhysGrabObjectImpactDetector>();
            g.AddComponent<Rigidbody>().mass = mass;
            // The box stands on its pivot, so its centre is half its height up.
            var box = g.AddComponent<BoxCollider>();
            box.size = size; box.center = new Vector3(0f, size.y / 2f, 0f);
            g.AddComponent<MeshFilter>().sharedMesh = BoxMesh(size);
            g.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = "Valuable" };
            ((List<PrefabRef>)typeof(LevelValuables).GetField(s).GetValue(preset)).Add(new PrefabRef<GameObject>(g));
            made[s] = g;
        }
        var level = new Level();
        level.ValuablePresets.Add(preset);
        RunManager.instance = new GameObject("Run Manager").AddComponent<RunManager>();
        RunManager.instance.levels.Add(level);
        return made;
    }

    // Adds the plug-in as BepInEx does, lets REPOLib report its bundles loaded, and runs frames until
    // the plug-in's registration has ended. Returns the prefabs it registered.
    public static List<GameObject> Load()
    {
        int before = Valuables.RegisteredValuables.Count;
        new GameObject("BepInEx_Manager").AddComponent<Plugin>();
        BundleLoader.AllBundlesLoaded = true;
        while (Host.Busy) Host.Frame();
        return Valuables.RegisteredValuables.Skip(before).ToList();
    }

    private static Mesh BoxMesh(Vector3 s)
    {
        var v = new Vector3[8];
        for (int i = 0; i < 8; i++)
            v[i] = new Vector3(((i & 1) - 0.5f) * s.x, ((i >> 1) & 1) * s.y, (((i >> 2) & 1) - 0.5f) * s.z);
        var mesh = new Mesh
        {
            name = "Valuable box", vertices = v,
            triangles = new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 },
        };
        mesh.RecalculateBounds();
        return mesh;
    }
}
