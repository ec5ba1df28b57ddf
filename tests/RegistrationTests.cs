/*
 * Checks how the plugin turns its model definitions into valuable prefabs by copying vanilla
 * samples found in the level. Each prefab takes the sample's stats scaled by the def and config
 * multipliers, while the sample itself is left unchanged. The model is sized and centred to fit
 * the sample, and effect components are attached as the def asks. World.Level and Run.Load rebuild
 * the level and config, showing how missing sample sizes and switched-off valuables are skipped.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace MindustryValuables.Tests;

public class RegistrationTests
{
    [Fact]
    public void RegistersAllFifteenFromTheLevelSamples()
    {
        // Prefab names must equal the def names in the same order, and the log must hold no error
        // entries.
        Assert.Equal(Models.All().Select(d => d.Name), Run.Prefabs.Select(p => p.name));
        Assert.Contains("Готово: зарегистрировано ценностей 15 из 15.", Run.Log);
        Assert.DoesNotContain("[Error", Run.Log);
    }

    [Fact]
    public void StatsAreTheSamplesTimesTheDefsAndTheSampleStaysAsItWas()
    {
        // Reactor Core: Value 3, Mass 1.5, Fragility 1 on the big sample (2500-5000, mass 3, fragility 50, durability 100).
        var vo = Run.Prefab("reactor_core").GetComponent<ValuableObject>();
        // 2500 × 3 = 7500 and 5000 × 3 = 15000 before ValueMultiplier; fragility is 50 × 1 before
        // FragilityMultiplier; durability stays 100; mass is 3 × 1.5 = 4.5.
        Assert.Equal(7500f * Plugin.ValueMultiplier.Value, vo.valueMin, 3);
        Assert.Equal(15000f * Plugin.ValueMultiplier.Value, vo.valueMax, 3);
        Assert.Equal(50f * Plugin.FragilityMultiplier.Value, vo.fragility, 3);
        Assert.Equal(100f, vo.durability, 3);
        Assert.Equal(4.5f, Run.Prefab("reactor_core").GetComponent<Rigidbody>().mass, 3);

        // The big sample keeps its original values, its "Valuable" material and its BoxCollider.
        var sample = Run.Samples["big"];
        var svo = sample.GetComponent<ValuableObject>();
        Assert.Equal((2500f, 5000f, 50f, 3f), (svo.valueMin, svo.valueMax, svo.fragility, sample.GetComponent<Rigidbody>().mass));
        Assert.Equal("Valuable", sample.GetComponent<MeshRenderer>().sharedMaterial.name);
        Assert.True(sample.GetComponent<BoxCollider>());
    }

    [Fact]
    public void ModelIsScaledToTheDefsLongestOrTheSamplesAndCentredOnTheSample()
    {
        foreach (var (id, longest) in new[] { ("copper_ingot", 0.26f), ("walker_mech", 0.6f), ("beam_tower", 1.2f) })
        {
            var p = Run.Prefab(id);
            var box = p.GetComponents<BoxCollider>().Single();
            Assert.True(MeshKit.GetModelBounds(p.transform, out var model));
            // The model's longest side matches the listed length, and the single box collider
            // matches the model's size.
            Assert.Equal(longest, Mathf.Max(model.size.x, Mathf.Max(model.size.y, model.size.z)), 3);
            Run.Near(model.size, box.size);
            // The samples stand on their pivots, so their centre is half their height up.
            var sampleCentre = Run.Samples[Models.All().Single(d => d.Id == id).Size].GetComponent<BoxCollider>().center;
            Run.Near(sampleCentre, model.center);
            Run.Near(sampleCentre, box.center);
        }
    }

    [Fact]
    public void OnlyALiveCompleteVanillaValuableIsACleanSource()
    {
        Assert.True(ValuableFactory.IsCleanSource(Run.Samples["medium"]));
        Assert.False(ValuableFactory.IsCleanSource(Run.Prefab("walker_mech")));
        Assert.False(ValuableFactory.IsCleanSource(null));

        // A copy without a Rigidbody is rejected; after DestroyImmediate the same reference
        // compares as null in Unity and is rejected too.
        var noBody = Object.Instantiate(Run.Samples["medium"]);
        Object.DestroyImmediate(noBody.GetComponent<Rigidbody>());
        Assert.False(ValuableFactory.IsCleanSource(noBody));
        Object.DestroyImmediate(noBody);
        Assert.False(ValuableFactory.IsCleanSource(noBody));
    }

    [Fact]
    public void ADefWithoutAModelOrMeshesBuildsNothing()
    {
        _ = Run.Prefabs;
        // A def with no Build, or one whose Build makes only an empty group, gives null and leaves
        // no "Empty" object behind.
        Assert.Null(ValuableFactory.Build(new Def { Id = "none", Name = "None" }, Run.Samples["small"], Plugin.Log));
        Assert.Null(ValuableFactory.Build(new Def { Id = "empty", Name = "Empty", Build = t => MeshKit.Group(t, "Bare", Vector3.zero) }, Run.Samples["small"], Plugin.Log));
        Assert.DoesNotContain(Resources.FindObjectsOfTypeAll<GameObject>(), g => g.name == "Empty");
    }

    [Fact]
    public void EachValuableCarriesTheEffectsItsDefNames()
    {
        foreach (var d in Models.All())
        {
            var p = Run.Prefab(d.Id);
            var held = p.GetComponent<HeldLoop>();
            // HeldLoop exists exactly when Loop is not None and carries that loop's clip and the
            // def's volume; ImpactSound follows Hit, and both lamp behaviours appear only on
            // overdrive_lamp.
            Assert.Equal(d.Loop != Loop.None, held != null);
            if (held) Assert.Equal((SoundKit.GetLoop(d.Loop).name, d.LoopVolume), (held.clip.name, held.volume));
            Assert.Equal(d.Hit != Hit.None, p.GetComponent<ImpactSound>() != null);
            Assert.Equal(d.Id == "overdrive_lamp", p.GetComponent<BlindOnHold>() != null);
            Assert.Equal(d.Id == "overdrive_lamp", p.GetComponent<LampBurst>() != null);
        }
    }

    [Fact]
    public void ASizeWithNoSampleInItsFallbackIsSkippedWithAWarning()
    {
        _ = Run.Prefabs;
        // Without tiny and small samples, tiny defs find no sample and are skipped, while small
        // defs fall back to a medium sample, leaving 13 of 15.
        World.Level(World.Sizes.Where(s => s != "tiny" && s != "small"));
        var prefabs = Run.Load(null, out var log);

        Assert.Contains("[Warning:MindustryValuables] [copper_ingot] нет подходящего образца размера tiny.", log);
        Assert.Contains("Зарегистрирована ценность: Titanium Shard (small, образец Valuable medium)", log);
        Assert.Contains("Готово: зарегистрировано ценностей 13 из 15.", log);
        Assert.DoesNotContain(prefabs, p => p.name == "Copper Ingot" || p.name == "Silicon Chip");
    }

    [Fact]
    public void AValuableSwitchedOffInTheConfigIsSkipped()
    {
        _ = Run.Prefabs;
        World.Level(World.Sizes);
        // Config text turning copper_ingot off leaves 14 prefabs.
        var prefabs = Run.Load("[Valuables]\ncopper_ingot = false\n", out var log);

        Assert.Equal(14, prefabs.Count);
        Assert.DoesNotContain(prefabs, p => p.name == "Copper Ingot");
        Assert.Contains("Готово: зарегистрировано ценностей 14 из 15.", log);
    }
}
