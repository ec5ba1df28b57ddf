/*
 * Registers the mod's valuables with REPOLib, using prefabs already in the game as templates.
 * Awake sets up the log and config, including one enable switch per definition from Models.All. It
 * then initialises SoundKit and BlindOverlay, applies the attribute-driven Harmony patches and
 * starts RegisterRoutine. The coroutine polls each frame until bundles look ready and
 * CollectSources yields at least one template. For each enabled definition it then picks a
 * template by size with neighbour fallback, builds a prefab through ValuableFactory.Build and
 * registers it, one per frame. Log and the static config entries are valid only after Awake has
 * run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using REPOLib;
using REPOLib.Modules;
using UnityEngine;

namespace MindustryValuables
{
    [BepInPlugin(PluginGuid, PluginName, PluginVersion)]
    [BepInDependency("REPOLib", BepInDependency.DependencyFlags.SoftDependency)]
    public class Plugin : BaseUnityPlugin
    {
        public const string PluginGuid    = "mindustry.valuables";
        public const string PluginName    = "MindustryValuables";
        public const string PluginVersion = "0.1.2";

        /// <summary>
        /// Set first in Awake, before PatchAll, because DestroyObjectRpcPatch logs through it.
        /// </summary>
        internal static ManualLogSource Log;
        internal static ConfigEntry<float> ValueMultiplier;
        internal static ConfigEntry<float> SoundVolume;
        internal static ConfigEntry<float> FragilityMultiplier;

        /// <summary>
        /// Keyed by Def.Id; filled in Awake from the same defs list that RegisterRoutine walks, so
        /// every lookup there finds an entry.
        /// </summary>
        private readonly Dictionary<string, ConfigEntry<bool>> enabledMap = new Dictionary<string, ConfigEntry<bool>>();

        // Запасные образцы: если в выбранном размере нет образца — берём соседний размер.
        private static readonly string[] Sizes = { "tiny", "small", "medium", "big", "wide", "tall", "veryTall" };
        /// <summary>
        /// Lookup order per size, the size itself first. Example: a "wide" definition with no wide
        /// or big template takes the medium one.
        /// </summary>
        private static readonly Dictionary<string, string[]> Fallback = new Dictionary<string, string[]>
        {
            { "tiny",     new[] { "tiny", "small" } },
            { "small",    new[] { "small", "medium", "tiny" } },
            { "medium",   new[] { "medium", "small", "big" } },
            { "big",      new[] { "big", "medium" } },
            { "wide",     new[] { "wide", "big", "medium" } },
            { "tall",     new[] { "tall", "medium" } },
            { "veryTall", new[] { "veryTall", "tall", "big" } },
        };

        /// <summary>
        /// Holds every definition; the final log counts disabled ones in its total too.
        /// </summary>
        private List<Def> defs;

        private void Awake()
        {
            Log = Logger;

            ValueMultiplier = Config.Bind("General", "ValueMultiplier", 1.0f,
                "Общий множитель цены всех ценностей мода (1 = как рассчитано, 2 = в два раза дороже).");
            SoundVolume = Config.Bind("General", "SoundVolume", 1.0f,
                new ConfigDescription("Громкость звуков мода (в руках и при ударе).", new AcceptableValueRange<float>(0f, 2f)));
            // Unlike ValueMultiplier, this is clamped to 0.2–5 by its AcceptableValueRange.
            FragilityMultiplier = Config.Bind("General", "FragilityMultiplier", 1.6f,
                new ConfigDescription(
                    "Насколько легко ценности ломаются при ударах " +
                    "(1 = как раньше, 2 = в два раза хрупче). Применяется при запуске игры.",
                    new AcceptableValueRange<float>(0.2f, 5f)));

            defs = Models.All();
            foreach (var d in defs)
            {
                // One bool per definition in section "Valuables", default true; turning it off
                // only skips registration in RegisterRoutine.
                enabledMap[d.Id] = Config.Bind("Valuables", d.Id, true, "Включить: " + d.Name);
            }

            SoundKit.Init();
            BlindOverlay.Create();

            // Патчим поведение при разрушении: PatchAll по атрибутам.
            try
            {
                // PatchAll finds classes marked with HarmonyPatch, including
                // DestroyObjectRpcPatch; if it fails, startup continues and valuables are still
                // registered.
                new Harmony(PluginGuid).PatchAll(typeof(Plugin).Assembly);
            }
            catch (Exception ex)
            {
                Log.LogError("Harmony-патчи не применились (Overdrive Lamp не будет слепить при разрушении): " + ex);
            }

            // Awake returns at once; the template search and registration happen over later
            // frames.
            StartCoroutine(RegisterRoutine());
            Log.LogInfo(PluginName + " v" + PluginVersion + " загружен, жду готовности игры и REPOLib...");
        }

        private IEnumerator RegisterRoutine()
        {
            // Ждём, пока загрузятся все бандлы REPOLib и появятся уровни (образцы берём из игры).
            Dictionary<string, GameObject> sources = null;
            float waited = 0f;
            // Gives up after 180 seconds. waited uses unscaled time, so a paused or slowed time
            // scale does not stretch the timeout.
            while (waited < 180f)
            {
                if (BundlesReady(waited))
                {
                    sources = CollectSources();
                    // An empty result keeps polling, since levels may appear on a later frame.
                    if (sources.Count > 0) break;
                }
                waited += Time.unscaledDeltaTime;
                yield return null;
            }

            // sources is null when bundles never looked ready within the timeout, and empty when
            // they did but no template passed.
            if (sources == null || sources.Count == 0)
            {
                Log.LogError("Не нашёл ни одной ванильной ценности для образца. Регистрация отменена.");
                yield break;
            }

            Log.LogInfo("Образцы найдены: " + string.Join(", ", sources.Keys));

            int ok = 0;
            foreach (var d in defs)
            {
                if (!enabledMap[d.Id].Value) continue;

                GameObject src = Pick(sources, d.Size);
                if (src == null)
                {
                    Log.LogWarning("[" + d.Id + "] нет подходящего образца размера " + d.Size + ".");
                    continue;
                }

                try
                {
                    // A null result is skipped silently: it is neither counted nor logged as an
                    // error here.
                    GameObject prefab = ValuableFactory.Build(d, src, Log);
                    if (prefab != null)
                    {
                        Valuables.RegisterValuable(prefab);
                        ok++;
                        Log.LogInfo("Зарегистрирована ценность: " + d.Name + " (" + d.Size + ", образец " + src.name + ")");
                    }
                }
                catch (Exception ex)
                {
                    // An exception for one definition is logged and the loop moves on to the next.
                    Log.LogError($"[{d.Id}] ошибка: {ex}");
                }

                // Регистрируем по одной ценности за кадр.
                yield return null;
            }

            Log.LogInfo($"Готово: зарегистрировано ценностей {ok} из {defs.Count}.");
        }

        /// <summary>
        /// Reads REPOLib's BundleLoader.AllBundlesLoaded by reflection, public or not. If the
        /// property is absent or reading it throws, it falls back to time. Example: with no
        /// property, this returns false until more than 15 seconds have passed.
        /// </summary>
        private static bool BundlesReady(float waited)
        {
            try
            {
                var prop = typeof(BundleLoader).GetProperty("AllBundlesLoaded",
                    System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
                if (prop != null)
                {
                    return (bool)prop.GetValue(null, null);
                }
            }
            catch (Exception) { }
            return waited > 15f; // запасной вариант: просто подождать
        }

        /// <summary>
        /// Returns the first template found along the Fallback order. A size with no Fallback entry
        /// tries only itself. Returns null if nothing matches.
        /// </summary>
        private static GameObject Pick(Dictionary<string, GameObject> map, string size)
        {
            string[] order;
            if (!Fallback.TryGetValue(size, out order)) order = new[] { size };
            foreach (var s in order)
            {
                GameObject g;
                // The g != null test uses Unity's null comparison, so a template destroyed since
                // collection is passed over.
                if (map.TryGetValue(s, out g) && g != null) return g;
            }
            return null;
        }

        /// <summary>
        /// Собирает по одному РАБОТАЮЩЕМУ ОРИГИНАЛУ на каждый размер из данных уровней
        /// (LevelValuables → tiny/small/medium/big/wide/tall/veryTall, по несколько PrefabRef).
        /// Берём префаб из первого ref'а, который разрешается и проходит ValuableFactory.IsCleanSource.
        /// </summary>
        private static Dictionary<string, GameObject> CollectSources()
        {
            var map = new Dictionary<string, GameObject>();
            var rm = RunManager.instance;
            // An empty map here makes RegisterRoutine keep waiting.
            if (rm == null || rm.levels == null) return map;

            // The first level and preset that supply a size win, because TryAdd ignores sizes
            // already filled.
            foreach (var lvl in rm.levels)
            {
                if (lvl == null || lvl.ValuablePresets == null) continue;
                foreach (var set in lvl.ValuablePresets)
                {
                    if (set == null) continue;
                    TryAdd(map, "tiny",     set.tiny);
                    TryAdd(map, "small",    set.small);
                    TryAdd(map, "medium",   set.medium);
                    TryAdd(map, "big",      set.big);
                    TryAdd(map, "wide",     set.wide);
                    TryAdd(map, "tall",     set.tall);
                    TryAdd(map, "veryTall", set.veryTall);
                }
            }
            return map;
        }

        private static void TryAdd(Dictionary<string, GameObject> map, string size, IEnumerable<PrefabRef> list)
        {
            if (list == null || map.ContainsKey(size)) return;
            foreach (var r in list)
            {
                GameObject g = null;
                // A failed cast or prefab resolution leaves g null, and IsCleanSource decides what
                // that means.
                try { g = r != null ? ((PrefabRef<GameObject>)r).Prefab : null; } catch (Exception) { }
                if (ValuableFactory.IsCleanSource(g))
                {
                    map[size] = g;   // работающий оригинал игры
                    return;
                }
            }
            // Если ни один ref не разрешился — просто пропускаем этот размер (ниже сработает Fallback/Pick).
        }
    }
}
