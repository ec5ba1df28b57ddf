/*
 * Builds the catalogue of valuables as Def records, each carrying stats, sounds and a Build
 * delegate that points at one of the builder methods below. A builder takes the parent Transform
 * it is given and stacks primitive parts under it through the Bx, Cy and Cr wrappers, which pass
 * generated meshes to MeshKit.Part. Parts that must move or turn together are first placed in a
 * MeshKit.Group, so offsets and rotations inside the group are relative to the group's pivot. Glow
 * and Spinner components are then attached to the Transforms the wrappers return. The only shared
 * state is the read-only colour palette, so builders can run in any order and any number of times.
 */
using System;
using System.Collections.Generic;
using BepInEx;
using UnityEngine;

namespace MindustryValuables
{
    // Valuable definitions, each built as a multi-part mesh from primitives.
    internal static class Models
    {
        /// <summary>
        /// Expression-bodied, so each call allocates a new list with new Def objects; changing one
        /// returned entry never affects what a later call returns. Longest is set only on the two
        /// tiny entries, and Loop, LoopVolume, Blind and AllowTilt only where listed.
        /// </summary>
        public static List<Def> All() => new List<Def>
        {
            // tiny
            new Def { Id = "copper_ingot", Name = "Copper Ingot", Size = "tiny", Value = 0.8f, Mass = 1.4f, Longest = 0.26f, Fragility = 0.5f, Hit = Hit.Clank, Build = CopperIngot },
            new Def { Id = "silicon_chip", Name = "Silicon Chip", Size = "tiny", Value = 1.3f, Mass = 0.8f, Fragility = 1.3f, Longest = 0.26f, Hit = Hit.StoneTink, Build = SiliconChip },
            // small
            new Def { Id = "titanium_shard", Name = "Titanium Shard", Size = "small", Value = 1.5f, Mass = 1.2f, Fragility = 0.8f, Hit = Hit.Clank, Build = TitaniumShard },
            new Def { Id = "thorium_cell", Name = "Thorium Cell", Size = "small", Value = 2.4f, Mass = 1.5f, Fragility = 1.1f, Hit = Hit.ThudHard, Loop = Loop.BlockAmbienceHum, LoopVolume = 0.35f, Build = ThoriumCell },
            new Def { Id = "twin_turret", Name = "Twin Turret", Size = "small", Value = 1.3f, Mass = 1.3f, Fragility = 0.9f, Hit = Hit.Clank, Build = TwinTurret },
            new Def { Id = "scout_drone", Name = "Scout Drone", Size = "small", Value = 1.5f, Mass = 0.6f, Fragility = 1.4f, Hit = Hit.StoneTink, Loop = Loop.BlockAmbienceWhirr, LoopVolume = 0.35f, Build = ScoutDrone },
            new Def { Id = "crawler_bot", Name = "Crawler Bot", Size = "small", Value = 1f, Mass = 0.8f, Fragility = 1.2f, Hit = Hit.ThudHard, Build = CrawlerBot },
            // medium
            new Def { Id = "walker_mech", Name = "Walker Mech", Size = "medium", Value = 1.7f, Mass = 1.3f, Fragility = 1.0f, Hit = Hit.Clank, Loop = Loop.MechAmbience, LoopVolume = 0.5f, Build = WalkerMech },
            new Def { Id = "mining_drill", Name = "Mining Drill", Size = "medium", Value = 1.4f, Mass = 1.5f, Fragility = 0.8f, Hit = Hit.Clank, Loop = Loop.DrillActive, LoopVolume = 0.45f, Build = MiningDrill },
            new Def { Id = "overdrive_lamp", Name = "Overdrive Lamp", Size = "medium", Value = 1.8f, Mass = 0.8f, Fragility = 1.4f, Hit = Hit.StoneTink, Loop = Loop.BlockAmbienceHum, LoopVolume = 0.3f, Blind = Blind.White, Build = OverdriveLamp },
            // tall
            new Def { Id = "beam_tower", Name = "Beam Tower", Size = "tall", Value = 2f, Mass = 1.2f, Fragility = 1.2f, Hit = Hit.Clank, Loop = Loop.LaserBeam, LoopVolume = 0.4f, Build = BeamTower },
            // wide
            new Def { Id = "solar_array", Name = "Solar Array", Size = "wide", Value = 1.2f, Mass = 0.9f, Fragility = 1.5f, Hit = Hit.StoneTink, AllowTilt = true, Build = SolarArray },
            new Def { Id = "conveyor_segment", Name = "Conveyor Segment", Size = "wide", Value = 1f, Mass = 1.2f, Fragility = 0.7f, Hit = Hit.Clank, Loop = Loop.BeltRumble, LoopVolume = 0.4f, Build = ConveyorSegment },
            // big
            new Def { Id = "storage_vault", Name = "Storage Vault", Size = "big", Value = 1.8f, Mass = 1.6f, Fragility = 0.6f, Hit = Hit.ThudHard, Build = StorageVault },
            new Def { Id = "reactor_core", Name = "Reactor Core", Size = "big", Value = 3f, Mass = 1.5f, Fragility = 1.0f, Hit = Hit.ThudHard, Loop = Loop.BlockAmbienceHum, LoopVolume = 0.55f, Build = ReactorCore },
        };

        // ---------- palette ----------
        static readonly Color Steel = new Color(0.55f, 0.58f, 0.62f);
        static readonly Color DarkSteel = new Color(0.28f, 0.30f, 0.34f);
        static readonly Color Dark = new Color(0.15f, 0.16f, 0.19f);
        static readonly Color Copper = new Color(0.86f, 0.50f, 0.27f);
        static readonly Color CopperLight = new Color(0.95f, 0.68f, 0.45f);
        static readonly Color Yellow = new Color(1.00f, 0.83f, 0.40f);
        static readonly Color Gold = new Color(0.95f, 0.78f, 0.30f);
        static readonly Color Titan = new Color(0.62f, 0.74f, 0.95f);
        static readonly Color Pink = new Color(0.95f, 0.45f, 0.85f);
        static readonly Color Cyan = new Color(0.40f, 0.90f, 1.00f);
        static readonly Color Red = new Color(1.00f, 0.25f, 0.20f);
        static readonly Color Blue = new Color(0.20f, 0.35f, 0.70f);
        static readonly Color Orange = new Color(1.00f, 0.60f, 0.20f);
        /// <summary>
        /// Used only by the silicon chip's board.
        /// </summary>
        static readonly Color Chip = new Color(0.16f, 0.18f, 0.28f);

        /// <summary>
        /// Box wrapper with emission (em) off and top at 1 by default. Here top comes before rot,
        /// but Cy takes rot before top, so callers pass both by name to avoid mixing them up.
        /// </summary>
        static Transform Bx(Transform p, string n, float w, float h, float d, Vector3 pos, Color c, float em = 0f, float top = 1f, Vector3 rot = default)
            => MeshKit.Part(p, n, MeshKit.Box(w, h, d, top), pos, rot, c, em);
        /// <summary>
        /// Cylinder wrapper. A positional argument after seg is em, then rot, then top; ScoutDrone
        /// relies on this order when it passes 1f and a rotation without names.
        /// </summary>
        static Transform Cy(Transform p, string n, float r, float h, Vector3 pos, Color c, int seg = 8, float em = 0f, Vector3 rot = default, float top = 1f)
            => MeshKit.Part(p, n, MeshKit.Cyl(r, h, seg, top), pos, rot, c, em);
        /// <summary>
        /// Crystal wrapper. Unlike Bx and Cy, rot has no default and must be given positionally
        /// before the colour.
        /// </summary>
        static Transform Cr(Transform p, string n, float r, float body, float tip, Vector3 pos, Vector3 rot, Color c, int seg = 6, float em = 0f)
            => MeshKit.Part(p, n, MeshKit.Crystal(r, body, tip, seg), pos, rot, c, em);

        /// <summary>
        /// Copies all settings onto the new Glow as soon as it is added. lightMax only matters
        /// together with a Light; OverdriveLamp is the only builder that passes one, so every other
        /// glow keeps the 1.5 default and a null light.
        /// </summary>
        static void AddGlow(Transform t, Color c, float min, float max, float speed, Light l = null, float lightMax = 1.5f)
        {
            var g = t.gameObject.AddComponent<Glow>();
            g.color = c; g.minIntensity = min; g.maxIntensity = max; g.speed = speed;
            g.lightSource = l; g.lightMax = lightMax;
        }
        /// <summary>
        /// onlyHeld defaults to true, and every builder in this class uses that default.
        /// </summary>
        static void AddSpin(Transform t, Vector3 axis, float speed, bool onlyHeld = true)
        {
            var s = t.gameObject.AddComponent<Spinner>(); s.axis = axis; s.speed = speed; s.onlyWhenHeld = onlyHeld;
        }

        // ======================= tiny =======================
        static void CopperIngot(Transform t)
        {
            // The lambda captures t, so every ingot group is parented to the same root. Each ingot
            // is a slightly tapered body (top 0.78) with a thin lighter strip on top.
            Action<Vector3, float, string> ing = (pos, yaw, name) =>
            {
                var g = MeshKit.Group(t, name, pos, new Vector3(0, yaw, 0));
                Bx(g, "Body", 0.30f, 0.09f, 0.14f, Vector3.zero, Copper, top: 0.78f);
                Bx(g, "Shine", 0.20f, 0.012f, 0.07f, new Vector3(0, 0.046f, 0), CopperLight);
            };
            // The heights are multiples of half the 0.09 body height: A and B lie side by side at
            // 0.045, and C at 0.135 is turned 90 degrees to lie across both.
            ing(new Vector3(-0.17f, 0.045f, 0f), 0f, "IngotA");
            ing(new Vector3(0.17f, 0.045f, 0f), 0f, "IngotB");
            ing(new Vector3(0f, 0.135f, 0f), 90f, "IngotC");
        }

        static void SiliconChip(Transform t)
        {
            Bx(t, "Board", 0.26f, 0.035f, 0.26f, Vector3.zero, Chip);
            Bx(t, "Die", 0.14f, 0.02f, 0.14f, new Vector3(0, 0.0275f, 0), new Color(0.32f, 0.35f, 0.50f), 0.10f);
            // o runs -0.08, -0.04, 0, 0.04, 0.08, so each of the four edges gets five gold pins,
            // twenty in total, centred on the board.
            for (int i = 0; i < 5; i++)
            {
                float o = -0.08f + i * 0.04f;
                Bx(t, "PinN" + i, 0.018f, 0.008f, 0.04f, new Vector3(o, 0f, 0.15f), Gold);
                Bx(t, "PinS" + i, 0.018f, 0.008f, 0.04f, new Vector3(o, 0f, -0.15f), Gold);
                Bx(t, "PinE" + i, 0.04f, 0.008f, 0.018f, new Vector3(0.15f, 0f, o), Gold);
                Bx(t, "PinW" + i, 0.04f, 0.008f, 0.018f, new Vector3(-0.15f, 0f, o), Gold);
            }
        }

        // ======================= small =======================
        static void TitaniumShard(Transform t)
        {
            Cy(t, "Base", 0.13f, 0.03f, new Vector3(0, -0.10f, 0), DarkSteel, 7, top: 1f);
            Cr(t, "CrystalMain", 0.05f, 0.16f, 0.07f, new Vector3(0, 0.02f, 0), Vector3.zero, Titan, 6, 0.15f);
            Cr(t, "CrystalL", 0.04f, 0.11f, 0.055f, new Vector3(-0.07f, -0.02f, 0.02f), new Vector3(8f, 0f, 16f), Titan, 6, 0.12f);
            Cr(t, "CrystalR", 0.04f, 0.10f, 0.05f, new Vector3(0.07f, -0.03f, -0.02f), new Vector3(-8f, 0f, -18f), Titan, 6, 0.12f);
        }

        static void ThoriumCell(Transform t)
        {
            // The caps sit at ±0.12, just past half the 0.22 canister height, so they cover both
            // ends.
            Cy(t, "Canister", 0.08f, 0.22f, Vector3.zero, DarkSteel, 8);
            Cy(t, "CapTop", 0.095f, 0.025f, new Vector3(0, 0.12f, 0), Yellow, 8);
            Cy(t, "CapBottom", 0.095f, 0.025f, new Vector3(0, -0.12f, 0), Yellow, 8);
            for (int i = 0; i < 4; i++)
            {
                // Adding 45 degrees puts the four rods at 45, 135, 225 and 315 degrees. At radius
                // 0.068 that gives x and z of about ±0.048, on the diagonals.
                float a = i * 90f * Mathf.Deg2Rad + 45f * Mathf.Deg2Rad;
                var rod = Cy(t, "Rod" + i, 0.018f, 0.20f, new Vector3(Mathf.Cos(a) * 0.068f, 0f, Mathf.Sin(a) * 0.068f), Pink, 6, 1f);
                // Each rod gets its own Glow with the same settings, so all four pulse alike.
                AddGlow(rod, Pink, 0.6f, 2.2f, 2.5f);
            }
        }

        static void TwinTurret(Transform t)
        {
            Cy(t, "Base", 0.13f, 0.05f, new Vector3(0, -0.06f, 0), DarkSteel, 8);
            Cy(t, "Pedestal", 0.08f, 0.06f, new Vector3(0, -0.005f, 0), Dark, 8);
            // Barrels and armour are children of Head, so the spin added at the end turns the
            // whole upper assembly while Base and Pedestal stay still.
            var head = MeshKit.Group(t, "Head", new Vector3(0, 0.07f, 0));
            Bx(head, "Body", 0.15f, 0.08f, 0.13f, Vector3.zero, Steel);
            Bx(head, "Armor", 0.12f, 0.03f, 0.10f, new Vector3(0, 0.05f, -0.005f), Yellow);
            // i takes only -1 and 1, placing the two barrels mirrored at x = ±0.04; the same i is
            // used in the part names.
            for (int i = -1; i <= 1; i += 2)
            {
                // A 90 degree turn about x lays each cylinder along z, so the barrels point
                // forward.
                Cy(head, "Barrel" + i, 0.018f, 0.16f, new Vector3(i * 0.04f, 0.005f, 0.12f), Copper, 6, rot: new Vector3(90f, 0, 0));
                Cy(head, "Muzzle" + i, 0.024f, 0.02f, new Vector3(i * 0.04f, 0.005f, 0.205f), Dark, 6, rot: new Vector3(90f, 0, 0));
            }
            AddSpin(head, Vector3.up, 25f);
        }

        static void ScoutDrone(Transform t)
        {
            Bx(t, "Body", 0.10f, 0.045f, 0.20f, Vector3.zero, Steel);
            MeshKit.Part(t, "Nose", MeshKit.Cone(0.05f, 0.10f, 4), new Vector3(0, 0f, 0.14f), new Vector3(90f, 45f, 0f), Steel);
            for (int i = -1; i <= 1; i += 2)
            {
                // The yaw of i * -30 gives the left wing +30 and the right wing -30 degrees, a
                // mirrored sweep.
                Bx(t, "Wing" + i, 0.20f, 0.012f, 0.10f, new Vector3(i * 0.13f, 0f, -0.03f), Yellow, rot: new Vector3(0f, i * -30f, 0f));
                Cy(t, "Thruster" + i, 0.02f, 0.05f, new Vector3(i * 0.04f, 0f, -0.115f), Dark, 6, rot: new Vector3(90f, 0, 0));
                // Positional 1f here is em and the vector is rot; see the Cy signature.
                var fl = Cy(t, "Flame" + i, 0.014f, 0.02f, new Vector3(i * 0.04f, 0f, -0.145f), Orange, 6, 1f, new Vector3(90f, 0, 0));
                // A speed of 14 is far higher than the other glows in this class, which gives the
                // thruster flames a fast flicker.
                AddGlow(fl, Orange, 0.8f, 2.5f, 14f);
            }
            var eye = Bx(t, "Eye", 0.05f, 0.015f, 0.03f, new Vector3(0, 0.03f, 0.05f), Cyan, 1f);
            AddGlow(eye, Cyan, 0.8f, 1.8f, 3f);
        }

        static void CrawlerBot(Transform t)
        {
            Cy(t, "Body", 0.09f, 0.07f, Vector3.zero, new Color(0.35f, 0.38f, 0.42f), 6, top: 0.8f);
            for (int i = 0; i < 6; i++)
            {
                // The yaws come out as 30, 90, 150, 210, 270 and 330 degrees, so no leg points
                // straight ahead at 0 degrees, where the eye sits at +z.
                var leg = MeshKit.Group(t, "Leg" + i, new Vector3(0, -0.01f, 0), new Vector3(0, i * 60f + 30f, 0));
                // The segment is offset 0.11 along the group's local z and pitched 35 degrees, so
                // each leg reaches outward along its own yaw.
                Bx(leg, "Seg", 0.016f, 0.016f, 0.10f, new Vector3(0, -0.01f, 0.11f), DarkSteel, rot: new Vector3(35f, 0, 0));
            }
            var eye = Bx(t, "Eye", 0.05f, 0.02f, 0.02f, new Vector3(0, 0.01f, 0.085f), Red, 1f);
            AddGlow(eye, Red, 0.5f, 2.5f, 8f);
            Bx(t, "Stripe", 0.09f, 0.012f, 0.03f, new Vector3(0, 0.04f, -0.02f), Yellow);
        }

        // ======================= medium =======================
        static void WalkerMech(Transform t)
        {
            // s takes only -1 and 1 for the two legs at x = ±0.10; foot, shin and thigh go upward
            // at y -0.30, -0.19 and -0.06.
            for (int s = -1; s <= 1; s += 2)
            {
                Bx(t, "Foot" + s, 0.09f, 0.04f, 0.14f, new Vector3(s * 0.10f, -0.30f, 0.02f), DarkSteel);
                Bx(t, "Shin" + s, 0.05f, 0.18f, 0.05f, new Vector3(s * 0.10f, -0.19f, 0f), Steel);
                Bx(t, "Thigh" + s, 0.06f, 0.10f, 0.07f, new Vector3(s * 0.10f, -0.06f, 0f), DarkSteel);
            }
            Bx(t, "Hip", 0.28f, 0.07f, 0.12f, new Vector3(0, 0.03f, 0), Dark);
            Bx(t, "Torso", 0.26f, 0.20f, 0.18f, new Vector3(0, 0.16f, 0), Steel, top: 0.9f);
            Bx(t, "Stripe", 0.27f, 0.035f, 0.185f, new Vector3(0, 0.19f, 0), Yellow, top: 0.9f);
            Bx(t, "Head", 0.12f, 0.08f, 0.10f, new Vector3(0, 0.31f, 0.01f), DarkSteel);
            var visor = Bx(t, "Visor", 0.09f, 0.025f, 0.01f, new Vector3(0, 0.315f, 0.065f), Cyan, 1f);
            AddGlow(visor, Cyan, 0.8f, 1.6f, 2f);
            // The cannon and its mount are on the +x side only, and the single arm is on -x, so
            // the mech is deliberately asymmetric.
            Cy(t, "Cannon", 0.03f, 0.22f, new Vector3(0.18f, 0.22f, 0.10f), Copper, 6, rot: new Vector3(90f, 0, 0));
            Bx(t, "CannonMount", 0.06f, 0.08f, 0.08f, new Vector3(0.17f, 0.20f, 0), DarkSteel);
            Bx(t, "ArmL", 0.05f, 0.16f, 0.05f, new Vector3(-0.17f, 0.15f, 0.02f), Steel);
        }

        static void MiningDrill(Transform t)
        {
            Bx(t, "Base", 0.40f, 0.10f, 0.40f, new Vector3(0, -0.10f, 0), DarkSteel);
            Bx(t, "Housing", 0.30f, 0.22f, 0.30f, new Vector3(0, 0.06f, 0), Steel, top: 0.92f);
            Cy(t, "Ring", 0.12f, 0.04f, new Vector3(0, 0.19f, 0), Dark, 10);
            for (int i = 0; i < 4; i++)
            {
                // Here a stays in degrees and is converted where it is used. A radius of 0.25 at
                // 45 degree corners gives x and z of about ±0.177: on the base, outside the housing.
                float a = i * 90f + 45f;
                Bx(t, "Bolt" + i, 0.04f, 0.04f, 0.04f, new Vector3(Mathf.Cos(a * Mathf.Deg2Rad) * 0.25f, -0.03f, Mathf.Sin(a * Mathf.Deg2Rad) * 0.25f), Yellow);
            }
            // Hub and blades are children of Rotor, so the 360 speed spin turns them together
            // above the housing.
            var rotor = MeshKit.Group(t, "Rotor", new Vector3(0, 0.22f, 0));
            Cy(rotor, "Hub", 0.04f, 0.06f, Vector3.zero, Copper, 8);
            // The blades are yawed 0, 45, 90 and 135 degrees; all are centred at the group origin,
            // so they cross at the hub.
            for (int i = 0; i < 4; i++)
                Bx(rotor, "Blade" + i, 0.14f, 0.02f, 0.04f, Vector3.zero, CopperLight, rot: new Vector3(0f, i * 45f, 0f));
            AddSpin(rotor, Vector3.up, 360f);
        }

        static void OverdriveLamp(Transform t)
        {
            Cy(t, "Base", 0.16f, 0.06f, new Vector3(0, -0.15f, 0), DarkSteel, 8);
            Cy(t, "Stem", 0.04f, 0.14f, new Vector3(0, -0.06f, 0), Steel, 6);
            Cy(t, "Collar", 0.075f, 0.025f, new Vector3(0, 0.015f, 0), Yellow, 8);
            var orb = MeshKit.Part(t, "Orb", MeshKit.Sphere(0.13f, 10), new Vector3(0, 0.15f, 0), Vector3.zero, new Color(1f, 0.95f, 0.70f), 1f);
            // With worldPositionStays false, the light keeps a zero local offset and so sits at
            // the orb's centre.
            var lgo = new GameObject("LampLight"); lgo.transform.SetParent(orb, false);
            var l = lgo.AddComponent<Light>(); l.type = LightType.Point; l.range = 6f; l.intensity = 1.2f; l.color = new Color(1f, 0.95f, 0.75f); l.shadows = LightShadows.None;
            // The Light is passed as the lightSource, which makes this the only glow with a real
            // light attached; the Light's own settings above are the starting values.
            AddGlow(orb, new Color(1f, 0.95f, 0.7f), 1f, 3f, 5f, l);
            for (int i = 0; i < 4; i++)
            {
                // Angles 0, 90, 180 and 270 degrees put the four cage bars at x or z = ±0.15
                // around the orb. Their 0.15 centre height matches the orb's.
                float a = i * 90f * Mathf.Deg2Rad;
                Bx(t, "Cage" + i, 0.014f, 0.30f, 0.014f, new Vector3(Mathf.Cos(a) * 0.15f, 0.15f, Mathf.Sin(a) * 0.15f), Yellow);
            }
            Cy(t, "Cap", 0.11f, 0.03f, new Vector3(0, 0.31f, 0), Yellow, 8);
        }

        // ======================= tall =======================
        static void BeamTower(Transform t)
        {
            Bx(t, "Base", 0.30f, 0.08f, 0.30f, new Vector3(0, -0.36f, 0), DarkSteel);
            Bx(t, "Shaft", 0.22f, 0.40f, 0.22f, new Vector3(0, -0.12f, 0), Steel, top: 0.6f);
            Cy(t, "Neck", 0.05f, 0.12f, new Vector3(0, 0.14f, 0), Dark, 8);
            Cy(t, "Ring", 0.12f, 0.03f, new Vector3(0, 0.22f, 0), Yellow, 8);
            var cry = Cr(t, "Crystal", 0.06f, 0.14f, 0.07f, new Vector3(0, 0.34f, 0), Vector3.zero, Cyan, 6, 1f);
            // Only the crystal at the tip glows; the shaft and base are plain.
            AddGlow(cry, Cyan, 0.6f, 2.4f, 3.5f);
            for (int i = 0; i < 4; i++)
            {
                // a is in radians for both the position and the tilt below.
                float a = i * 90f * Mathf.Deg2Rad;
                Bx(t, "Prong" + i, 0.02f, 0.18f, 0.02f, new Vector3(Mathf.Cos(a) * 0.10f, 0.32f, Mathf.Sin(a) * 0.10f), Steel,
                    rot: new Vector3(Mathf.Sin(a) * 12f, 0f, -Mathf.Cos(a) * 12f));
            }
        }

        // ======================= wide =======================
        static void SolarArray(Transform t)
        {
            Bx(t, "Frame", 0.80f, 0.03f, 0.50f, Vector3.zero, DarkSteel);
            Bx(t, "Panel", 0.76f, 0.012f, 0.46f, new Vector3(0, 0.02f, 0), Blue, 0.15f);
            // For i = 1 to 3, x = -0.19, 0 and 0.19, which splits the 0.76 panel into four
            // 0.19-wide columns.
            for (int i = 1; i < 4; i++) Bx(t, "GridX" + i, 0.006f, 0.004f, 0.46f, new Vector3(-0.38f + i * 0.19f, 0.028f, 0), Titan);
            // For i = 1 and 2, z is about -0.077 and 0.076, which splits the 0.46 depth into three
            // rows of about 0.153.
            for (int i = 1; i < 3; i++) Bx(t, "GridZ" + i, 0.76f, 0.004f, 0.006f, new Vector3(0, 0.028f, -0.23f + i * 0.153f), Titan);
            Bx(t, "FootL", 0.06f, 0.05f, 0.40f, new Vector3(-0.30f, -0.04f, 0), Dark);
            Bx(t, "FootR", 0.06f, 0.05f, 0.40f, new Vector3(0.30f, -0.04f, 0), Dark);
        }

        static void ConveyorSegment(Transform t)
        {
            Bx(t, "Bed", 0.70f, 0.05f, 0.22f, Vector3.zero, DarkSteel);
            // Rails at z = ±0.125, each 0.03 thick, sit just outside the 0.22-deep bed, whose
            // edges are at ±0.11.
            for (int i = -1; i <= 1; i += 2) Bx(t, "Rail" + i, 0.70f, 0.07f, 0.03f, new Vector3(0, 0.03f, i * 0.125f), Steel);
            // Roller x runs from -0.30 to 0.30 in 0.10 steps, seven rollers inside the 0.70 bed.
            // Each roller gets its own Spinner.
            for (int i = 0; i < 7; i++)
            {
                // The 90 degree x-rotation lays each roller across the belt along z.
                var roller = Cy(t, "Roller" + i, 0.025f, 0.20f, new Vector3(-0.30f + i * 0.10f, 0.035f, 0), Dark, 6, rot: new Vector3(90f, 0, 0));
                AddSpin(roller, Vector3.up, 400f);
            }
            Bx(t, "Stripe", 0.60f, 0.004f, 0.035f, new Vector3(0, 0.062f, 0), Yellow);
        }

        // ======================= big =======================
        static void StorageVault(Transform t)
        {
            Bx(t, "Body", 0.60f, 0.50f, 0.60f, Vector3.zero, Steel);
            // x and z each take -1 and 1, giving four corner posts at ±0.30 on the body's edges.
            // The interpolated names come out as Post-1-1, Post-11, Post1-1 and Post11.
            for (int x = -1; x <= 1; x += 2)
                for (int z = -1; z <= 1; z += 2)
                    Bx(t, $"Post{x}{z}", 0.08f, 0.52f, 0.08f, new Vector3(x * 0.30f, 0f, z * 0.30f), DarkSteel);
            Bx(t, "TopPlate", 0.64f, 0.04f, 0.64f, new Vector3(0, 0.27f, 0), Dark);
            // At 0.61, the stripe is slightly larger than the 0.60 body, so it shows around all
            // four sides.
            Bx(t, "Stripe", 0.61f, 0.05f, 0.61f, new Vector3(0, -0.10f, 0), Yellow);
            // The door's 0.02 depth centred at z 0.31 spans 0.30 to 0.32, flush on the front face;
            // the lock wheel sits just in front at 0.335.
            Bx(t, "Door", 0.30f, 0.34f, 0.02f, new Vector3(0, 0.02f, 0.31f), DarkSteel);
            var wheel = Cy(t, "LockWheel", 0.06f, 0.03f, new Vector3(0, 0.02f, 0.335f), Yellow, 10, rot: new Vector3(90f, 0, 0));
            AddSpin(wheel, Vector3.up, 60f);
        }

        static void ReactorCore(Transform t)
        {
            Cy(t, "Base", 0.32f, 0.12f, new Vector3(0, -0.18f, 0), Dark, 6);
            Cy(t, "Rim", 0.335f, 0.025f, new Vector3(0, -0.11f, 0), Yellow, 6);
            Cy(t, "Column", 0.15f, 0.30f, new Vector3(0, 0.04f, 0), Steel, 8);
            for (int x = -1; x <= 1; x += 2)
                for (int z = -1; z <= 1; z += 2)
                {
                    // The four pylons stand at x and z = ±0.22, the same corner pattern as the
                    // vault posts. Each one gets a glowing crystal tip at y 0.17.
                    Bx(t, $"Pylon{x}{z}", 0.06f, 0.30f, 0.06f, new Vector3(x * 0.22f, -0.03f, z * 0.22f), DarkSteel);
                    var tip = Cr(t, $"Tip{x}{z}", 0.025f, 0.03f, 0.04f, new Vector3(x * 0.22f, 0.17f, z * 0.22f), Vector3.zero, Yellow, 4, 1f);
                    AddGlow(tip, Yellow, 0.6f, 2f, 3f);
                }
            var core = MeshKit.Part(t, "Orb", MeshKit.Sphere(0.11f, 10), new Vector3(0, 0.28f, 0), Vector3.zero, new Color(1f, 0.85f, 0.45f), 1f);
            AddGlow(core, new Color(1f, 0.85f, 0.45f), 0.8f, 3f, 2f);
            // The halo group is placed at the orb's height of 0.28, so spinning it carries the six
            // bits around the orb.
            var halo = MeshKit.Group(t, "Halo", new Vector3(0, 0.28f, 0));
            for (int i = 0; i < 6; i++)
            {
                // Steps of 60 degrees at radius 0.19 space the six bits evenly in a ring.
                float a = i * 60f * Mathf.Deg2Rad;
                Bx(halo, "HaloBit" + i, 0.04f, 0.015f, 0.04f, new Vector3(Mathf.Cos(a) * 0.19f, 0f, Mathf.Sin(a) * 0.19f), Gold, 0.5f);
            }
            AddSpin(halo, Vector3.up, 120f);
        }
    }
}
