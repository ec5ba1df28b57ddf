/*
 * Harmony prefix that runs before PhysGrabObjectImpactDetector.DestroyObjectRPC and passes the
 * detector to LampBurst.OnDestroying, logging any exception so the original method still runs.
 */
using System;
using HarmonyLib;

namespace MindustryValuables
{
    /// <summary>
    /// Перед разрушением ценности передаёт объект в LampBurst.
    /// </summary>
    [HarmonyPatch(typeof(PhysGrabObjectImpactDetector), "DestroyObjectRPC")]
    internal static class DestroyObjectRpcPatch
    {
        [HarmonyPrefix]
        private static void Prefix(PhysGrabObjectImpactDetector __instance)
        {
            try { LampBurst.OnDestroying(__instance); }
            catch (System.Exception ex) { Plugin.Log.LogError("LampBurst: " + ex); }
        }
    }
}
