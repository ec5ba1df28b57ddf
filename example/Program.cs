using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

// Starts the plug-in as the game and BepInEx would, then prints each registered valuable as the game holds it.
CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
World.Game();
World.Level(World.Sizes);
foreach (var p in World.Load())
{
    var vo = p.GetComponent<ValuableObject>();
    var effects = p.GetComponents<MonoBehaviour>().Where(c => c.GetType().Namespace == "MindustryValuables").Select(c => c.GetType().Name);
    Console.WriteLine($"{p.name}: value {vo.valueMin:F0}-{vo.valueMax:F0}, mass {p.GetComponent<Rigidbody>().mass:F2}, fragility {vo.fragility:F1}, " +
        $"durability {vo.durability:F0}, collider {p.GetComponent<BoxCollider>().size}, effects: {string.Join(", ", effects.DefaultIfEmpty("none"))}");
}
