// Stand-in for the game's own types that the plug-in reads: grabbable valuables, the grabbers
// holding them, the impact detector that breaks them, and the levels whose valuable presets hold
// the vanilla prefabs. Written from the callers in src/, not from the game's code.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class PhysGrabber : MonoBehaviour
{
    public bool isLocal;
}

public class PhysGrabObject : MonoBehaviour
{
    public bool grabbed;
    public List<PhysGrabber> playerGrabbing = new List<PhysGrabber>();
}

public class PhysGrabObjectImpactDetector : MonoBehaviour
{
    // Breaks the valuable. Never inlined, so a patch on it holds.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void DestroyObjectRPC() => Destroy(gameObject);
}

public class ValuableObject : MonoBehaviour
{
    public float valueMin, valueMax;
    public float fragility = 1f, durability = 1f;
}

public class PrefabRef { }

public class PrefabRef<T> : PrefabRef where T : Object
{
    public PrefabRef(T prefab) => Prefab = prefab;
    public T Prefab { get; }
}

public class LevelValuables
{
    public List<PrefabRef> tiny = new List<PrefabRef>(), small = new List<PrefabRef>(), medium = new List<PrefabRef>(),
        big = new List<PrefabRef>(), wide = new List<PrefabRef>(), tall = new List<PrefabRef>(), veryTall = new List<PrefabRef>();
}

public class Level
{
    public List<LevelValuables> ValuablePresets = new List<LevelValuables>();
}

public class RunManager : MonoBehaviour
{
    public static RunManager instance;
    public List<Level> levels = new List<Level>();
}
