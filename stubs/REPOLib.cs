// Stand-in for the REPOLib modding library: the flag that says its bundles are loaded, and the
// valuables registry that keeps the registered prefabs for the game. Written from the callers in src/.
using System.Collections.Generic;
using UnityEngine;

namespace REPOLib
{
    public static class BundleLoader
    {
        // Set by the host once every bundle has loaded; read as a static property.
        public static bool AllBundlesLoaded { get; set; }
    }
}

namespace REPOLib.Modules
{
    public static class Valuables
    {
        public static readonly List<GameObject> RegisteredValuables = new List<GameObject>();

        public static void RegisterValuable(GameObject prefab) => RegisteredValuables.Add(prefab);
    }
}
