using BepInEx.Logging;
using UnityEngine;
using Object = UnityEngine.Object;

namespace MindustryValuables;

// Turns a vanilla valuable into one of ours: the sample's game components stay, its looks are
// replaced by the def's model, and its stats are scaled by the def's.
internal static class ValuableFactory
{
    // Inactive and kept across scene loads, so no Awake runs on a template; the game's own
    // Instantiate of the registered prefab wakes each copy.
    private static GameObject holder;

    // A live vanilla valuable with everything a copy needs, and not one this plug-in built: once
    // registered, ours can stand in the same presets, and their renderers use MeshKit's MV_ materials.
    public static bool IsCleanSource(GameObject g)
    {
        if (!g || !g.GetComponent<ValuableObject>() || !g.GetComponent<PhysGrabObject>()
            || !g.GetComponent<PhysGrabObjectImpactDetector>() || !g.GetComponent<Rigidbody>()
            || !g.GetComponentInChildren<Collider>(true) || !g.GetComponentInChildren<Renderer>(true)) return false;
        foreach (var r in g.GetComponentsInChildren<Renderer>(true))
            if (r.sharedMaterial && r.sharedMaterial.name.StartsWith("MV_")) return false;
        return true;
    }

    public static GameObject Build(Def d, GameObject src, ManualLogSource log)
    {
        if (d.Build == null)
        {
            log.LogWarning("[" + d.Id + "] нет модели, ценность пропущена.");
            return null;
        }
        if (!holder)
        {
            holder = new GameObject("MV_Templates");
            holder.SetActive(false);
            Object.DontDestroyOnLoad(holder);
        }

        // The sample's visual bounds, in its root's space, give the size and centre to fill.
        MeshKit.GetModelBounds(src.transform, out var sample);
        if (!MeshKit.BaseMaterial) MeshKit.BaseMaterial = src.GetComponentInChildren<Renderer>(true).sharedMaterial;

        var go = Object.Instantiate(src, holder.transform);
        go.name = d.Name;
        foreach (var c in go.GetComponentsInChildren<Renderer>(true)) Object.DestroyImmediate(c);
        foreach (var c in go.GetComponentsInChildren<MeshFilter>(true)) Object.DestroyImmediate(c);
        foreach (var c in go.GetComponentsInChildren<Collider>(true)) Object.DestroyImmediate(c);

        var model = MeshKit.Group(go.transform, "Model", Vector3.zero);
        d.Build(model);
        if (!MeshKit.GetModelBounds(model, out var built))
        {
            log.LogWarning("[" + d.Id + "] у модели нет мешей, ценность пропущена.");
            Object.DestroyImmediate(go);
            return null;
        }

        // Uniform scale to the def's longest side, or the sample's where the def leaves it 0,
        // centred where the sample's visual centre was.
        float k = (d.Longest > 0f ? d.Longest : Longest(sample.size)) / Longest(built.size);
        model.localScale = Vector3.one * k;
        model.localPosition = sample.center - built.center * k;
        var box = go.AddComponent<BoxCollider>();
        box.center = sample.center;
        box.size = built.size * k;

        var vo = go.GetComponent<ValuableObject>();
        vo.valueMin *= d.Value * Plugin.ValueMultiplier.Value;
        vo.valueMax *= d.Value * Plugin.ValueMultiplier.Value;
        vo.fragility *= d.Fragility * Plugin.FragilityMultiplier.Value;
        vo.durability *= d.Durability;
        go.GetComponent<Rigidbody>().mass *= d.Mass;

        if (d.Loop != Loop.None)
        {
            var held = go.AddComponent<HeldLoop>();
            held.clip = SoundKit.GetLoop(d.Loop);
            held.volume = d.LoopVolume;
        }
        if (d.Hit != Hit.None) go.AddComponent<ImpactSound>().clip = SoundKit.GetHit(d.Hit);
        if (d.Blind == Blind.White)
        {
            go.AddComponent<BlindOnHold>().kind = d.Blind;
            go.AddComponent<LampBurst>();
        }
        return go;
    }

    private static float Longest(Vector3 v) => Mathf.Max(v.x, Mathf.Max(v.y, v.z));
}
