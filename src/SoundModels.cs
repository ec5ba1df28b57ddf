/*
 * Builds cached low-poly meshes and tinted materials for valuable models, plus the per-object
 * behaviours attached to them: held and impact sounds, spinning, emissive pulsing and a lamp's
 * screen-whitening effects. Box, Cyl, Cone, Crystal and Sphere all build their meshes through
 * Lathe, which caches meshes by string key, and Part attaches a mesh with a material cached by
 * colour and emission. Several behaviours find the PhysGrabObject in themselves or their parents
 * at Awake and react to its grab state every frame. BlindOnHold and LampBurst feed the single
 * BlindOverlay instance, which must first be made by Create, otherwise their requests are ignored.
 */
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace MindustryValuables;

// Procedural mesh helpers + a shared overlay for stylized low-poly models.

internal static class MeshKit
{
    /// <summary>
    /// Keyed by the string each shape helper builds, so equal parameters share one Mesh; nothing in
    /// this code removes entries.
    /// </summary>
    private static readonly Dictionary<string, Mesh> MeshCache = new();
    /// <summary>
    /// Keyed by colour and emission rounded to two decimals, so colours that round to the same
    /// value share one material.
    /// </summary>
    private static readonly Dictionary<string, Material> MatCache = new();

    /// <summary>
    /// When set, CreateBase copies this material instead of searching for a shader.
    /// </summary>
    public static Material BaseMaterial;

    // Lathe: rotate a polyline of (r, y) around Y with segments. This is how the low-poly
    // look works, straight lines and a small number of facets that read as flat at distance.
    public static Mesh Lathe(string key, float[] r, float[] y, int seg, float angOffsetDeg, Vector3 scale)
    {
        // A cache hit returns the mesh first built for this key and ignores the arrays passed now.
        if (MeshCache.TryGetValue(key, out var cached)) return cached;
        var verts = new List<Vector3>();
        var tris = new List<int>();
        // Each of the seg columns spans 2π/seg radians. With seg 4 and a 45° offset the corners
        // fall on the diagonals, which Box relies on.
        float step = 2f * Mathf.PI / seg;
        float a0 = angOffsetDeg * Mathf.Deg2Rad;
        // Each pair of consecutive profile points forms a band of seg quads, each split into two
        // triangles; y needs at least as many entries as r.
        for (int i = 0; i < r.Length - 1; i++)
        {
            for (int j = 0; j < seg; j++)
            {
                float a1 = a0 + j * step, a2 = a1 + step;
                Vector3 p00 = P(r[i], y[i], a1, scale), p10 = P(r[i + 1], y[i + 1], a1, scale);
                Vector3 p11 = P(r[i + 1], y[i + 1], a2, scale), p01 = P(r[i], y[i], a2, scale);
                // Triangles that touch a zero-radius cap point collapse, and AddTri drops them.
                AddTri(verts, tris, p00, p10, p11);
                AddTri(verts, tris, p00, p11, p01);
            }
        }
        var mesh = new Mesh { name = key };
        mesh.SetVertices(verts);
        mesh.SetTriangles(tris, 0);
        // UVs are a flat projection onto x and z, so height has no effect on them.
        var uv = new Vector2[verts.Count];
        for (int i = 0; i < uv.Length; i++) uv[i] = new Vector2(verts[i].x, verts[i].z);
        mesh.uv = uv;
        // No vertex is shared between triangles, so the recalculated normals are per face and the
        // surface looks flat-shaded.
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        MeshCache[key] = mesh;
        return mesh;
    }

    private static Vector3 P(float r, float y, float a, Vector3 scale)
        => new Vector3(r * Mathf.Cos(a) * scale.x, y * scale.y, r * Mathf.Sin(a) * scale.z);

    private static void AddTri(List<Vector3> verts, List<int> tris, Vector3 a, Vector3 b, Vector3 c)
    {
        // Skips triangles with near-zero area: where r is 0, two corners coincide and the cross
        // product vanishes.
        if (Vector3.Cross(b - a, c - a).sqrMagnitude < 1e-12f) return;
        int i = verts.Count;
        verts.Add(a); verts.Add(b); verts.Add(c);
        tris.Add(i); tris.Add(i + 1); tris.Add(i + 2);
    }

    private const float BoxR = 0.70710677f; // circumradius of a unit square in the XZ plane

    /// <summary>
    /// The profile starts and ends at radius 0 to close the bottom and top. With 4 segments at 45°,
    /// a radius of BoxR puts the corners at (±0.5, ±0.5) before scaling by w, h and d. A topScale
    /// below 1 tapers the top.
    /// </summary>
    public static Mesh Box(float w, float h, float d, float topScale = 1f)
        => Lathe($"box_{w:F3}_{h:F3}_{d:F3}_{topScale:F2}",
            new[] { 0f, BoxR, BoxR * topScale, 0f }, new[] { -0.5f, -0.5f, 0.5f, 0.5f }, 4, 45f, new Vector3(w, h, d));

    /// <summary>
    /// Uses the same closed profile as Box, but the radius is applied directly with no scaling; the
    /// height is centred on the origin.
    /// </summary>
    public static Mesh Cyl(float radius, float height, int seg = 8, float topScale = 1f)
        => Lathe($"cyl_{radius:F3}_{height:F3}_{seg}_{topScale:F2}",
            new[] { 0f, radius, radius * topScale, 0f }, new[] { -height / 2, -height / 2, height / 2, height / 2 }, seg, 0f, Vector3.one);

    /// <summary>
    /// A three-point profile: the bottom disc of the given radius rises to an apex on the axis at
    /// height/2.
    /// </summary>
    public static Mesh Cone(float radius, float height, int seg = 8)
        => Lathe($"cone_{radius:F3}_{height:F3}_{seg}",
            new[] { 0f, radius, 0f }, new[] { -height / 2, -height / 2, height / 2 }, seg, 0f, Vector3.one);

    // Faceted crystal (needle), hexagonal points above/below the axis
    public static Mesh Crystal(float radius, float body, float tip, int seg = 6)
        => Lathe($"crystal_{radius:F3}_{body:F3}_{tip:F3}_{seg}",
            new[] { 0f, radius, radius, 0f },
            new[] { -body / 2 - tip, -body / 2, body / 2, body / 2 + tip }, seg, 0f, Vector3.one);

    // Coarse low-poly ball: 6 rings in (r, y)
    public static Mesh Sphere(float radius, int seg = 10)
    {
        var key = $"sphere_{radius:F3}_{seg}";
        var r = new float[7];
        var y = new float[7];
        for (int i = 0; i < 7; i++)
        {
            // Seven rings run from -90° to +90° in 30° steps. For example, i = 3 is the equator,
            // with r = radius and y = 0.
            float lat = (-90f + i * 30f) * Mathf.Deg2Rad;
            // Max clamps the tiny negative value that cos can return near ±90°.
            r[i] = Mathf.Max(0f, radius * Mathf.Cos(lat));
            y[i] = radius * Mathf.Sin(lat);
        }
        r[0] = 0f; r[6] = 0f; // so the poles close
        return Lathe(key, r, y, seg, 0f, Vector3.one);
    }

    /// <summary>
    /// Makes an empty child at a local position and rotation, so several parts can be placed under
    /// one transform.
    /// </summary>
    public static Transform Group(Transform parent, string name, Vector3 pos, Vector3 euler = default)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = pos;
        go.transform.localEulerAngles = euler;
        return go.transform;
    }

    /// <summary>
    /// SetParent with false keeps the given values as local coordinates. The material is the shared
    /// cached one, so changing it would affect every part with the same colour; Glow instead takes
    /// renderer.material, which gives it its own copy.
    /// </summary>
    public static Transform Part(Transform parent, string name, Mesh mesh, Vector3 pos, Vector3 euler,
        Color color, float emission = 0f)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = pos;
        go.transform.localEulerAngles = euler;
        var mf = go.AddComponent<MeshFilter>();
        mf.sharedMesh = mesh;
        var mr = go.AddComponent<MeshRenderer>();
        mr.sharedMaterial = GetMaterial(color, emission);
        mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
        mr.receiveShadows = true;
        return go.transform;
    }

    public static Transform Part(Transform parent, string name, Mesh mesh, Vector3 pos,
        Color color, float emission = 0f)
        => Part(parent, name, mesh, pos, Vector3.zero, color, emission);

    /// <summary>
    /// Unity's bool check on cached treats a destroyed material as missing, so a destroyed entry is
    /// rebuilt and overwritten.
    /// </summary>
    public static Material GetMaterial(Color color, float emission)
    {
        var key = $"{color.r:F2}_{color.g:F2}_{color.b:F2}_{emission:F2}";
        if (MatCache.TryGetValue(key, out var cached) && cached) return cached;
        var mat = CreateBase();
        mat.name = "MV_" + key;
        if (mat.HasProperty("_BaseColor")) mat.SetColor("_BaseColor", color);
        if (mat.HasProperty("_Color")) mat.SetColor("_Color", color);
        // Clearing these texture slots leaves a copied base showing only the flat tint.
        foreach (var p in new[] { "_MainTex", "_BaseMap", "_BumpMap", "_NormalMap", "_MetallicGlossMap",
                     "_OcclusionMap", "_EmissionMap" })
            if (mat.HasProperty(p)) mat.SetTexture(p, null);
        if (mat.HasProperty("_Metallic")) mat.SetFloat("_Metallic", 0.15f);
        if (mat.HasProperty("_Glossiness")) mat.SetFloat("_Glossiness", 0.25f);
        if (mat.HasProperty("_Smoothness")) mat.SetFloat("_Smoothness", 0.25f);
        // Emission colour is the colour multiplied by emission; at 0 the keyword is left as the
        // base material had it.
        if (emission > 0f)
        {
            mat.EnableKeyword("_EMISSION");
            mat.globalIlluminationFlags = UnityEngine.MaterialGlobalIlluminationFlags.RealtimeEmissive;
            if (mat.HasProperty("_EmissionColor")) mat.SetColor("_EmissionColor", color * emission);
        }
        MatCache[key] = mat;
        return mat;
    }

    private static Material CreateBase()
    {
        if (BaseMaterial)
        {
            var m = new Material(BaseMaterial);
            // A copy without a colour property cannot be tinted, so the shader search is used
            // instead, and the copy is destroyed.
            if (m.HasProperty("_Color") || m.HasProperty("_BaseColor")) return m;
            Object.Destroy(m);
        }
        // For proper rendering pipeline take Built-in Standard first
        var shader = Shader.Find("Standard")
            ?? Shader.Find("Universal Render Pipeline/Lit")
            ?? Shader.Find("HDRP/Lit")
            ?? Shader.Find("Unlit/Color")
            ?? Shader.Find("Sprites/Default");
        // Falls back to a copy of BaseMaterial when none of the named shaders is found.
        return shader ? new Material(shader) : new Material(BaseMaterial);
    }

    // Local-space bounding box of the meshes
    public static bool GetModelBounds(Transform root, out Bounds bounds)
    {
        // Starts as a zero box, so a model with no meshes returns false with an empty bounds.
        bounds = new Bounds(Vector3.zero, Vector3.zero);
        bool any = false;
        foreach (var mf in root.GetComponentsInChildren<MeshFilter>(true))
        {
            if (!mf.sharedMesh) continue;
            var b = mf.sharedMesh.bounds;
            // Bits 0 to 2 of i pick each of the 8 corners of the mesh bounds; for example, i = 5
            // gives (+x, -y, +z). Each corner is carried through the part's transform into root
            // space, so rotated and scaled parts are measured by their real extent.
            for (int i = 0; i < 8; i++)
            {
                Vector3 c = b.center + Vector3.Scale(b.extents,
                    new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                Vector3 lp = root.InverseTransformPoint(mf.transform.TransformPoint(c));
                // The first corner seeds the box, so the origin is included only if a corner lies
                // there.
                if (!any) { bounds = new Bounds(lp, Vector3.zero); any = true; }
                else bounds.Encapsulate(lp);
            }
        }
        return any;
    }
}

/// <summary>
/// Loops a clip while the object is grabbed and fades it in and out instead of cutting it.
/// </summary>
internal class HeldLoop : MonoBehaviour
{
    public AudioClip clip;
    public float volume = 0.5f;
    public float maxDistance = 18f;
    private AudioSource src;
    private PhysGrabObject pgo;
    private float current;

    private void Awake()
    {
        // The lookup includes parents, so this behaviour can sit on a child part of the grabbable
        // object.
        pgo = GetComponentInParent<PhysGrabObject>();
        src = GameAudio.MakeSource(gameObject, true, maxDistance);
        src.clip = clip;
    }

    private void Update()
    {
        if (src == null || clip == null) return;
        bool held = pgo != null && pgo.grabbed;
        // current moves toward 1 while held and toward 0 otherwise at 4 per second, so a full fade
        // takes 0.25 s. The final volume is also scaled by the mod's sound setting.
        current = Mathf.MoveTowards(current, held ? 1f : 0f, Time.deltaTime * 4f);
        src.volume = current * volume * Plugin.SoundVolume.Value;
        // The source stops only once current is near zero, so the fade-out finishes first;
        // grabbing again mid-fade keeps the clip playing.
        if (held && !src.isPlaying) src.Play();
        else if (!held && current <= 0.001f && src.isPlaying) src.Stop();
    }
}

// Bounce bump above a certain impact speed
internal class ImpactSound : MonoBehaviour
{
    public AudioClip clip;
    public float minSpeed = 2.5f;
    public float maxDistance = 25f;
    private AudioSource src;
    /// <summary>
    /// Seconds left before another impact may sound, which stops one bump's burst of contacts from
    /// playing many times.
    /// </summary>
    private float cooldown;

    private void Awake()
    {
        src = GameAudio.MakeSource(gameObject, false, maxDistance);
    }

    private void Update()
    {
        if (cooldown > 0f) cooldown -= Time.deltaTime;
    }

    private void OnCollisionEnter(Collision c)
    {
        if (src == null || clip == null || cooldown > 0f) return;
        float speed = c.relativeVelocity.magnitude;
        if (speed < minSpeed) return;
        // Volume rises linearly with speed and is full at 12. For example, a hit at 6 plays at 0.5
        // times the sound setting, and the minimum 2.5 plays at about 0.21.
        cooldown = 0.12f;
        float vol = Mathf.Clamp01(speed / 12f) * Plugin.SoundVolume.Value;
        // Each hit gets a random pitch so repeated bumps do not sound identical; PlayOneShot lets
        // hits overlap.
        src.pitch = UnityEngine.Random.Range(0.92f, 1.08f);
        src.PlayOneShot(clip, vol);
    }
}

internal class Spinner : MonoBehaviour
{
    public Vector3 axis = Vector3.up;
    public float speed = 90f; // degrees per second
    public bool onlyWhenHeld = true;
    private PhysGrabObject pgo;
    private float current;

    private void Awake() { pgo = GetComponentInParent<PhysGrabObject>(); }

    private void Update()
    {
        // With onlyWhenHeld false, the object always spins.
        bool active = !onlyWhenHeld || (pgo != null && pgo.grabbed);
        // ease in/out rather than a hard stop
        current = Mathf.MoveTowards(current, active ? speed : 0f, Mathf.Abs(speed) * Time.deltaTime * 2f);
        // current changes by 2×|speed| per second, so it reaches full speed from rest in 0.5 s
        // (for example, 90°/s after half a second). A negative speed spins the other way.
        if (Mathf.Abs(current) > 0.01f)
            transform.Rotate(axis, current * Time.deltaTime, Space.Self);
    }
}

// Emissive pulsing, optionally driving a real Light as well
internal class Glow : MonoBehaviour
{
    public Color color = Color.white;
    public float minIntensity = 0.5f;
    public float maxIntensity = 2f;
    public float speed = 3f;
    public Light lightSource;
    public float lightMax = 1.5f;
    private Material mat;

    private void Awake()
    {
        // renderer.material gives this renderer its own copy, so pulsing it leaves other parts
        // that share the cached material unchanged.
        var r = GetComponent<Renderer>();
        if (r) mat = r.material;
        if (mat)
        {
            mat.EnableKeyword("_EMISSION");
            mat.globalIlluminationFlags = UnityEngine.MaterialGlobalIlluminationFlags.RealtimeEmissive;
        }
    }

    private void Update()
    {
        // t swings between 0 and 1, and the instance ID shifts the phase so several glows do not
        // pulse in step.
        float t = (Mathf.Sin(Time.time * speed + GetInstanceID() * 0.37f) + 1f) * 0.5f;
        float k = Mathf.Lerp(minIntensity, maxIntensity, t);
        if (mat && mat.HasProperty("_EmissionColor")) mat.SetColor("_EmissionColor", color * k);
        // The light moves between half and full lightMax, which is 0.75 to 1.5 by default.
        if (lightSource) lightSource.intensity = Mathf.Lerp(lightMax * 0.5f, lightMax, t);
    }
}

// While the local player is holding it, a flickering white light fills the screen (lamp)
internal class BlindOnHold : MonoBehaviour
{
    public Blind kind = Blind.White;
    private PhysGrabObject pgo;

    private void Awake() { pgo = GetComponentInParent<PhysGrabObject>(); }

    private void Update()
    {
        // The overlay is requested only when one of the grabbers is local, so another player
        // holding the lamp does not whiten this screen.
        if (pgo == null || pgo.playerGrabbing == null) return;
        bool localHolds = false;
        foreach (var g in pgo.playerGrabbing)
            if (g && g.isLocal) { localHolds = true; break; }
        if (!localHolds) return;
        // light flickering
        float flick = 0.88f + 0.12f * Mathf.PerlinNoise(Time.time * 9f, 0.5f);
        // Strength flickers between about 0.88 and 1.0. It must be requested every frame because
        // BlindOverlay clears requests in each LateUpdate, so letting go fades the overlay out.
        BlindOverlay.Request(new Color(1f, 0.97f, 0.85f), 1.0f * flick);
    }
}

// White screen overlay: sustained (holding the lamp) and brief flashes (impact)
internal class BlindOverlay : MonoBehaviour
{
    /// <summary>
    /// Set by Create; Request and Flash do nothing until it exists.
    /// </summary>
    private static BlindOverlay inst;
    private Color heldColor = Color.white;
    private float heldAlpha;
    /// <summary>
    /// The strongest strength asked for since the last LateUpdate, which resets it to 0.
    /// </summary>
    private float requested;

    private float flashFade = 1f; // how many seconds it takes from peak to zero
    private Color flashColor = Color.white;
    private float flashAlpha;
    private float flashPeak;
    private float flashHold;
    private AudioSource ringSrc;

    /// <summary>
    /// The object survives scene loads, and later calls return early while the instance lives.
    /// </summary>
    public static void Create()
    {
        if (inst) return;
        var go = new GameObject("MV_BlindOverlay");
        UnityEngine.Object.DontDestroyOnLoad(go);
        inst = go.AddComponent<BlindOverlay>();
        inst.ringSrc = go.AddComponent<AudioSource>();
        inst.ringSrc.playOnAwake = false;
        inst.ringSrc.spatialBlend = 0f; // flat so it is heard clearly around the player
        var g = GameAudio.Group;
        if (g) inst.ringSrc.outputAudioMixerGroup = g;
    }

    public static void Request(Color c, float strength)
    {
        if (!inst) return;
        inst.heldColor = c;
        inst.requested = Mathf.Max(inst.requested, strength); // strongest request for this frame
    }

    public static void Flash(Color c, float strength, float hold, float fade)
    {
        if (!inst) return;
        inst.flashColor = c;
        // A new flash replaces any current one and restarts from its own peak; fade is at least
        // 0.1 s.
        inst.flashPeak = Mathf.Clamp01(strength);
        inst.flashAlpha = inst.flashPeak;
        inst.flashHold = hold;
        inst.flashFade = Mathf.Max(0.1f, fade);

        // Ringing sound, played flat in the player's ears
        if (inst.ringSrc && SoundKit.Ring)
            inst.ringSrc.PlayOneShot(SoundKit.Ring, Mathf.Clamp01(strength) * Plugin.SoundVolume.Value);
    }

    private void LateUpdate()
    {
        float dt = Time.unscaledDeltaTime;
        // heldAlpha rises at 3 per second and falls at 1.5 per second, in unscaled time so a
        // paused game does not freeze it. For example, going from 0 to 1 takes about 0.33 s, and
        // back takes about 0.67 s.
        float speed = requested > heldAlpha ? 3f : 1.5f;
        heldAlpha = Mathf.MoveTowards(heldAlpha, requested, dt * speed);
        requested = 0f;

        // While the hold lasts the flash stays at its peak. After that it falls linearly and
        // reaches zero flashFade seconds later.
        if (flashHold > 0f) { flashHold -= dt; return; }
        if (flashAlpha > 0f)
            flashAlpha = Mathf.MoveTowards(flashAlpha, 0f, (flashPeak / flashFade) * dt);
    }

    private void OnGUI()
    {
        // The stronger layer is drawn in its own colour, and ties go to the flash.
        float a = Mathf.Max(heldAlpha, flashAlpha);
        if (a <= 0.002f) return;
        Color c = flashAlpha >= heldAlpha ? flashColor : heldColor;
        GUI.depth = -10000; // on top of the ordinary HUD
        var prev = GUI.color;
        GUI.color = new Color(c.r, c.g, c.b, Mathf.Clamp01(a));
        // Texture2D.whiteTexture tinted by GUI.color fills the whole screen with a flat colour.
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Texture2D.whiteTexture);
        GUI.color = prev;
    }
}

// Lights up when it breaks, and flashes the screen if the player is looking at it
internal class LampBurst : MonoBehaviour
{
    public float maxDistance = 45f;
    public float coneDegrees = 80f;
    public bool requireLineOfSight = true;
    /// <summary>
    /// Set on the first Fire, so later calls without force do nothing.
    /// </summary>
    private bool fired;
    private PhysGrabObject pgo;

    private void Awake() { pgo = GetComponentInParent<PhysGrabObject>(); }

    // Call this before the object is removed.
    public static void OnDestroying(Component source)
    {
        // Finds a lamp on the source or its parents; a source with no lamp does nothing.
        if (!source) return;
        var lamp = source.GetComponentInParent<LampBurst>();
        if (lamp) lamp.Fire(false);
    }

    public void Fire(bool force)
    {
        if (fired && !force) return;
        fired = true;

        Vector3 pos = transform.position + Vector3.up * 0.2f;
        // The world light spawns even when no camera sees the lamp.
        SpawnWorldFlash(pos);

        var cam = FindPlayerCamera();
        // With no camera found, only the world light is shown.
        if (cam == null) return;

        Vector3 toLamp = pos - cam.transform.position;
        float dist = toLamp.magnitude;
        // There is no screen flash when the lamp is out of range or the camera is practically on
        // it. The 0.01 floor also keeps the division by dist below safe from near-zero values.
        if (dist > maxDistance || dist < 0.01f) return;
        float angle = Vector3.Angle(cam.transform.forward, toLamp);
        if (angle > coneDegrees) return;
        if (requireLineOfSight && IsBlocked(cam.transform.position, toLamp / dist, dist)) return;

        // fClose stays 1 up to 13.5 m at the default range and falls to 0.3 at maxDistance. For
        // example, an angle of 40 at 9 m gives fCentre 0.5, fClose 1, strength 0.8, hold 2.15 s
        // and fade 4 s.
        float fCentre = 1f - angle / coneDegrees;       // nearer the centre of view is stronger
        float fClose = Mathf.Clamp01(1.3f - dist / maxDistance); // closer is stronger
        float strength = Mathf.Clamp01((0.6f + 0.4f * fCentre) * (0.5f + 0.5f * fClose));

        // screen is white shortly with slow fading
        float hold = Mathf.Lerp(0.8f, 3.5f, fCentre) * Mathf.Lerp(0.6f, 1f, fClose);
        float fade = Mathf.Lerp(2f, 6f, fCentre);
        BlindOverlay.Flash(new Color(1f, 0.97f, 0.85f), strength, hold, fade);
    }

    private bool IsBlocked(Vector3 from, Vector3 dir, float dist)
    {
        // The ray stops 0.3 short of the lamp but is at least 0.1 long; ~0 hits all layers, and
        // triggers are ignored.
        foreach (var hit in Physics.RaycastAll(from, dir, Mathf.Max(0.1f, dist - 0.3f), ~0,
                     QueryTriggerInteraction.Ignore))
        {
            if (hit.distance < 1f) continue; // skips the player's own colliders
            if (hit.collider.transform.IsChildOf(transform)) continue; // ignore the lamp itself
            return true;
        }
        return false;
    }

    private static Camera FindPlayerCamera()
    {
        var main = Camera.main;
        // Camera.main is used only when it is enabled and active; otherwise the result may be
        // null.
        if (main && main.enabled && main.gameObject.activeInHierarchy) return main;
        // otherwise the enabled on-screen camera with the highest depth
        main = null;
        foreach (var c in Camera.allCameras)
        {
            if (!c || !c.enabled || c.targetTexture != null) continue;
            if (!main || c.depth > main.depth) main = c;
        }
        return main;
    }

    // Short-lived point light at the lamp's position
    private static void SpawnWorldFlash(Vector3 pos)
    {
        // Intensity 12 over a range of 30; LightFade then dims it and destroys the object.
        var go = new GameObject("MV_LampFlash") { transform = { position = pos } };
        var l = go.AddComponent<Light>();
        l.type = LightType.Point;
        l.range = 30f;
        l.intensity = 12f;
        l.color = new Color(1f, 0.95f, 0.8f);
        l.shadows = LightShadows.None;
        go.AddComponent<LightFade>();
    }
}

// Fades a light out and then destroys its object
internal class LightFade : MonoBehaviour
{
    private Light l;
    private float start;
    /// <summary>
    /// The intensity is read in Start, after SpawnWorldFlash has set it, and becomes the fade's
    /// starting point.
    /// </summary>
    private void Start() { l = GetComponent<Light>(); start = l ? l.intensity : 0f; }
    private void Update()
    {
        if (l == null) { Destroy(gameObject); return; }
        // Intensity drops by start/1.2 per second, so any starting value reaches zero in 1.2 s;
        // for example, 12 falls by 10 per second.
        l.intensity = Mathf.MoveTowards(l.intensity, 0f, start * Time.deltaTime / 1.2f);
        if (l.intensity <= 0.01f) Destroy(gameObject);
    }
}
