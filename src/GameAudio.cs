/*
 * Creates 3D audio sources for the mod and sends them to a mixer group picked from all loaded
 * groups by a score based on the group's name. The search runs at most once, on the first read of
 * Group. Its result, which may be null, is then reused by MakeSource and by any other caller.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace MindustryValuables;

// Audio sources for the mod's sounds, routed through the game's sound-effects mixer group when one is found.
internal static class GameAudio
{
    private static AudioMixerGroup group;
    private static bool searched;

    // Picks the mixer group whose name looks most like sound effects; searched once.
    public static AudioMixerGroup Group
    {
        get
        {
            if (!searched)
            {
                // This is set before the scan, so a search that finds no groups is not repeated
                // and Group stays null.
                searched = true;
                // Starting at -1 means the first group scanned always wins. A later group replaces
                // it only with a strictly higher score, so ties keep the earlier group. For
                // example, Master and SFX score 0 and 3, so SFX is chosen.
                int bestScore = -1;
                foreach (var candidate in Resources.FindObjectsOfTypeAll<AudioMixerGroup>())
                {
                    string name = candidate.name.ToLowerInvariant();
                    int score = 0;
                    if (name.Contains("effect") || name.Contains("sfx")) score = 3;
                    else if (name.Contains("sound")) score = 2;
                    else if (!name.Contains("music") && !name.Contains("voice") && !name.Contains("master")) score = 1;
                    if (score > bestScore)
                    {
                        bestScore = score;
                        group = candidate;
                    }
                }
            }
            return group;
        }
    }

    public static AudioSource MakeSource(GameObject go, bool loop, float maxDistance)
    {
        var src = go.AddComponent<AudioSource>();
        src.playOnAwake = false;
        src.loop = loop;
        src.spatialBlend = 1f;
        src.rolloffMode = AudioRolloffMode.Linear;
        src.minDistance = 1.5f;
        src.maxDistance = maxDistance;
        src.dopplerLevel = 0f;
        var group = Group;
        // When no group was found, the source keeps the default output.
        if (group) src.outputAudioMixerGroup = group;
        return src;
    }
}
