/*
 * Spawns registered valuables in a test level, advances game time with Run.Frames, and checks what
 * their behaviours do while running: looping and impact sounds, spinning parts, glowing materials,
 * and the lamp's screen whitening and break flash. Grab state is set directly on PhysGrabObject so
 * a test can switch between held, held by a local player and let go. Volumes are checked under a
 * SoundVolume of 0.5, so expected values carry that factor, and the generated sound clips are
 * checked for length and peak level.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace MindustryValuables.Tests;

// What a registered valuable does once the game has instantiated it in a level.
public class PlayTests
{
    /// <summary>
    /// Finds the one AudioSource on the object named MV_BlindOverlay, inactive ones included;
    /// Single throws if there is none or more than one.
    /// </summary>
    private static AudioSource Ring => Resources.FindObjectsOfTypeAll<AudioSource>().Single(s => s.gameObject.name == "MV_BlindOverlay");
    /// <summary>
    /// True when any recorded GUI draw uses the white texture with alpha above 0.002, so a nearly
    /// faded overlay already counts as not drawn.
    /// </summary>
    private static bool Drawn => GUI.Drawn.Any(d => d.image == Texture2D.whiteTexture && d.color.a > 0.002f);

    /// <summary>
    /// With no flags the object is let go (grabbed false, no grabbers); each flag adds a new
    /// PhysGrabber, true marking it local, so Holding(lamp, false, true) means a remote and a local
    /// player hold it together.
    /// </summary>
    private static void Holding(GameObject g, params bool[] local)
    {
        var pgo = g.GetComponent<PhysGrabObject>();
        pgo.grabbed = local.Length > 0;
        // Every call makes new Player objects and leaves the earlier ones in the scene.
        pgo.playerGrabbing = local.Select(l => { var p = new GameObject("Player").AddComponent<PhysGrabber>(); p.isLocal = l; return p; }).ToList();
    }

    // Runs with SoundVolume at 0.5, so the volumes show it.
    private static void AtHalfVolume(Action test)
    {
        // Reads Run.Prefabs so it is evaluated before the volume is changed.
        _ = Run.Prefabs;
        Plugin.SoundVolume.Value = 0.5f;
        // The finally block puts SoundVolume back to 1 even when an assertion throws, so later
        // tests run at full volume.
        try { test(); }
        finally { Plugin.SoundVolume.Value = 1f; }
    }

    [Fact]
    public void HeldLoopPlaysWhileHeldAndFadesOutWhenLetGo() => AtHalfVolume(() =>
    {
        var cell = Run.Spawn("thorium_cell", new Vector3(0f, 0f, 5f));
        var loop = cell.GetComponents<AudioSource>().Single(s => s.loop);
        Run.Frames(0.5f);
        // Half a second unheld must leave the loop silent.
        Assert.False(loop.isPlaying);

        Holding(cell, true);
        Run.Frames(0.5f);
        Assert.True(loop.isPlaying);
        // Expected volume is 0.35 × 0.5 = 0.175.
        Assert.Equal(0.35f * 0.5f, loop.volume, 4);
        Assert.Equal("mv_hum", loop.clip.name);

        // After release the loop keeps playing while fading: at 0.1 s the volume lies strictly
        // between 0.01 and 0.165, and by 0.4 s it has stopped.
        Holding(cell);
        Run.Frames(0.1f);
        Assert.True(loop.isPlaying);
        Assert.InRange(loop.volume, 0.01f, 0.35f * 0.5f - 0.01f);
        Run.Frames(0.3f);
        Assert.False(loop.isPlaying);
        Object.Destroy(cell);
    });

    [Fact]
    public void ImpactSoundPlaysOnHardHitsOnceWithinItsCooldown() => AtHalfVolume(() =>
    {
        var ingot = Run.Spawn("copper_ingot", new Vector3(0f, 0f, 5f));
        var src = ingot.GetComponents<AudioSource>().Single();
        Run.Frames(0.1f);

        // A hit at speed 2.4 is too soft to play anything.
        ingot.SendMessage("OnCollisionEnter", new Collision(new Vector3(0f, -2.4f, 0f)));
        Assert.Null(src.lastOneShot);

        ingot.SendMessage("OnCollisionEnter", new Collision(new Vector3(0f, -6f, 0f)));
        Assert.Equal("mv_clang", src.lastOneShot.name);
        // Volume follows speed over 12, times SoundVolume: 6 / 12 × 0.5 = 0.25.
        Assert.Equal(6f / 12f * 0.5f, src.lastOneShotVolume, 4);

        // Clearing lastOneShot shows whether the next hit plays; this one comes at once and falls
        // inside the cooldown.
        src.lastOneShot = null;
        ingot.SendMessage("OnCollisionEnter", new Collision(new Vector3(0f, -6f, 0f)));
        Assert.Null(src.lastOneShot);
        Run.Frames(0.2f);
        // After 0.2 s the cooldown is over; speed 24 gives 24 / 12 = 2, and the expected 0.5 shows
        // the factor is capped at 1 before SoundVolume applies.
        ingot.SendMessage("OnCollisionEnter", new Collision(new Vector3(0f, -24f, 0f)));
        Assert.Equal(0.5f, src.lastOneShotVolume, 4);
        Object.Destroy(ingot);
    });

    [Fact]
    public void PartsSpinOnlyWhileHeldAndGlowsPulseOnTheirOwnMaterial()
    {
        var drill = Run.Spawn("mining_drill", new Vector3(0f, 0f, 5f));
        var rotor = drill.GetComponentsInChildren<Spinner>().Single().transform;
        var cell = Run.Spawn("thorium_cell", new Vector3(1f, 0f, 5f));
        var own = cell.GetComponentsInChildren<Glow>().First().GetComponent<Renderer>().material;
        // Rod0's sharedMaterial on the prefab, compared with the spawned cell's own material,
        // shows the pulse never writes to the shared one.
        var shared = Run.Prefab("thorium_cell").GetComponentsInChildren<Renderer>(true).Single(r => r.name == "Rod0").sharedMaterial;
        var sharedBefore = shared.GetColor("_EmissionColor");
        Run.Frames(0.5f);
        var still = rotor.localRotation;
        var before = own.GetColor("_EmissionColor");
        Run.Frames(0.5f);
        // Unheld, the rotor keeps its rotation while the cell's glow still changes.
        Assert.Equal(still, rotor.localRotation);
        Assert.NotEqual(before, own.GetColor("_EmissionColor"));
        Assert.Equal(sharedBefore, shared.GetColor("_EmissionColor"));

        // A non-local holder is enough to start the rotor.
        Holding(drill, false);
        Run.Frames(0.5f);
        Assert.NotEqual(still, rotor.localRotation);
        Object.Destroy(drill);
        Object.Destroy(cell);
    }

    [Fact]
    public void TheLampWhitensTheScreenOnlyWhileTheLocalPlayerHoldsIt()
    {
        _ = Run.Prefabs;
        // Twelve seconds pass before the lamp spawns, so any earlier flash or whitening is over
        // before Drawn is checked.
        Run.Frames(12f, 0.1f);
        var lamp = Run.Spawn("overdrive_lamp", new Vector3(0f, 0f, 3f));
        Holding(lamp, false);
        Run.Frames(0.5f);
        // A remote holder alone draws nothing.
        Assert.False(Drawn);

        Holding(lamp, false, true);
        Run.Frames(0.5f);
        // With a local holder there is exactly one full-screen quad tinted (1, 0.97, 0.85) at
        // alpha between 0.85 and 1.
        var white = GUI.Drawn.Single();
        Assert.Equal((0f, 0f, (float)Screen.width, (float)Screen.height), (white.position.x, white.position.y, white.position.width, white.position.height));
        Assert.Equal((1f, 0.97f, 0.85f), (white.color.r, white.color.g, white.color.b));
        Assert.InRange(white.color.a, 0.85f, 1f);

        // Once let go, the alpha is between 0.05 and 0.8 after 0.3 s and gone after another 0.6 s.
        Holding(lamp);
        Run.Frames(0.3f);
        Assert.InRange(GUI.Drawn.Single().color.a, 0.05f, 0.8f);
        Run.Frames(0.6f);
        Assert.False(Drawn);
        Object.Destroy(lamp);
    }

    [Fact]
    public void ABreakingLampFlashesTheScreenOnlyWhereThePlayerSeesIt()
    {
        _ = Run.Prefabs;
        // A 4 × 4 × 0.2 box at z = 2, which when active lies between the origin and a lamp at z =
        // 4.
        var wall = new GameObject("Wall").AddComponent<BoxCollider>();
        wall.size = new Vector3(4f, 4f, 0.2f);
        wall.transform.position = new Vector3(0f, 0f, 2f);
        wall.gameObject.SetActive(false);
        // Cases: lamp at z = 4 in the open flashes; at z = 4 behind the wall it does not; at z =
        // -4 it does not.
        foreach (var (z, walled, flash) in new[] { (4f, false, true), (4f, true, false), (-4f, false, false) })
        {
            Run.Frames(12f, 0.1f);
            wall.gameObject.SetActive(walled);
            // Cleared so only this round's ring is seen.
            Ring.lastOneShot = null;
            var lamp = Run.Spawn("overdrive_lamp", new Vector3(0f, -0.2f, z));
            Run.Frames(0.1f);

            // Breaking the lamp destroys it within a frame, so the Unity object compares as false.
            lamp.GetComponent<PhysGrabObjectImpactDetector>().DestroyObjectRPC();
            Run.Frames(0.1f);
            Assert.False(lamp);
            // The MV_LampFlash light appears at the break point in every case, flash or not.
            var light = Resources.FindObjectsOfTypeAll<Light>().Single(l => l.name == "MV_LampFlash");
            Run.Near(new Vector3(0f, 0f, z), light.transform.position);
            Assert.Equal(flash, Drawn);
            Assert.Equal(flash ? "mv_ring" : null, Ring.lastOneShot?.name);

            // After 1.3 s more the light is gone, while the screen flash is still drawn in the
            // flashing case.
            Run.Frames(1.3f, 0.1f);
            Assert.False(light);
            Assert.Equal(flash, Drawn);
        }
        Object.Destroy(wall.gameObject);
    }

    [Fact]
    public void ThePlugInsSoundsGoToTheSoundEffectsGroup()
    {
        var reactor = Run.Spawn("reactor_core", new Vector3(0f, 0f, 5f));
        // The overlay's Ring source is checked along with the reactor's own sources.
        Assert.All(reactor.GetComponents<AudioSource>().Append(Ring), s => Assert.Equal("Sound Effects", s.outputAudioMixerGroup.name));
        Object.Destroy(reactor);
    }

    [Fact]
    public void EveryLoopAndHitHasItsClip()
    {
        _ = Run.Prefabs;
        // Hiss is noise, kept quieter than the tonal loops.
        foreach (Loop l in Enum.GetValues(typeof(Loop)))
            if (l != Loop.None) Assert.Equal((1f, l == Loop.Hiss ? 0.35f : 0.5f), (SoundKit.GetLoop(l).length, Peak(SoundKit.GetLoop(l))));
        foreach (Hit h in Enum.GetValues(typeof(Hit)))
            if (h != Hit.None) Assert.Equal(0.8f, Peak(SoundKit.GetHit(h)), 4);
    }

    /// <summary>
    /// Reads clip.samples values, takes the largest absolute value and rounds it to four places so
    /// exact comparisons hold; an empty clip makes Max throw.
    /// </summary>
    private static float Peak(AudioClip clip)
    {
        var data = new float[clip.samples];
        clip.GetData(data, 0);
        return (float)Math.Round(data.Max(Math.Abs), 4);
    }
}
