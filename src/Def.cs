using System;
using UnityEngine;

namespace MindustryValuables;

// Describes one type of valuable item.
internal class Def
{
    public string Id, Name;
    public string Size;

    /// <summary>
    /// These stats default to 1 when a definition leaves them unset.
    /// </summary>
    public float Value = 1f;
    public float Mass = 1f;
    public float Fragility = 1f;
    public float Durability = 1f;

    public Loop Loop;  // held
    public Hit Hit;    // impact
    public float LoopVolume = 0.5f;

    public Blind Blind;     // what visually it gives when dropped or hit
    public float Longest;   // longest dimension, after scale
    public int Compound = 1;
    public bool AllowTilt = false;

    public Action<Transform> Build;
}

// What a valuable does to the screen of the player holding it; None for a def that leaves it unset.
public enum Blind
{
    None,
    White,
}
