/*
 * Synthesises every mod sound in code at startup, so no audio asset is loaded. Init sizes two
 * arrays by enum member count and fills them by enum value, which lets GetLoop and GetHit index
 * directly. Each clip samples a time-in-seconds function at 44100 Hz mono, normalises the peak and
 * copies the samples into an AudioClip. Loops are one second long; the noise loop crossfades its
 * tail into its head so it wraps smoothly. Ring is exposed as a separate one-shot.
 */
using System;
using UnityEngine;

namespace MindustryValuables
{
    // ====================================================================
    // Процедурная генерация звуков в стиле Mindustry.
    // В бандл они не входят: AudioClip создаётся кодом при запуске и хранится
    // в памяти.
    // ====================================================================

    public enum Loop
    {
        /// <summary>
        /// Value 0; Init never fills this slot, so GetLoop(Loop.None) returns null.
        /// </summary>
        None,
        MechAmbience,
        BlockAmbienceHum,
        LaserBeam,
        BlockAmbienceWhirr,
        Hiss,
        DrillActive,
        BeltRumble,
    }

    public enum Hit
    {
        /// <summary>
        /// Value 0; its slot stays null, so GetHit(Hit.None) returns null.
        /// </summary>
        None,
        Clank,
        ThudHard,
        StoneTink,
    }

    internal static class SoundKit
    {
        private const int SR = 44100;   // частота дискретизации
        /// <summary>
        /// 2π as a float.
        /// </summary>
        private const float Tau = 6.2831855f;

        /// <summary>
        /// Indexed by (int) enum value. A new enum member without a Make call in Init leaves a null
        /// slot.
        /// </summary>
        private static AudioClip[] loops;
        private static AudioClip[] hits;

        public static AudioClip Ring;

        /// <summary>Создаёт звуки. Вызывается из Awake плагина.</summary>
        public static void Init()
        {
            int nLoop = Enum.GetValues(typeof(Loop)).Length;
            int nHit  = Enum.GetValues(typeof(Hit)).Length;
            loops = new AudioClip[nLoop];
            hits  = new AudioClip[nHit];

            loops[(int)Loop.MechAmbience]       = MakeLoop("mv_servo",  Servo);
            loops[(int)Loop.BlockAmbienceHum]    = MakeLoop("mv_hum",    HumWave);
            loops[(int)Loop.LaserBeam]           = MakeLoop("mv_beam",   BeamWave);
            loops[(int)Loop.BlockAmbienceWhirr]  = MakeLoop("mv_whirr",  WhirrWave);
            loops[(int)Loop.Hiss]                = MakeNoiseLoop("mv_hiss");
            loops[(int)Loop.DrillActive]         = MakeLoop("mv_drill",  DrillWave);
            loops[(int)Loop.BeltRumble]           = MakeLoop("mv_belt",   BeltWave);

            hits[(int)Hit.Clank]      = MakeOneShot("mv_clang", 0.7f, Clang);
            hits[(int)Hit.ThudHard]   = MakeOneShot("mv_thud",  0.5f, Thud);
            hits[(int)Hit.StoneTink]  = MakeOneShot("mv_plink", 0.4f, Plink);

            Ring = MakeOneShot("mv_ring", 3.5f, RingWave);
        }

        /// <summary>
        /// Returns null before Init runs.
        /// </summary>
        public static AudioClip GetLoop(Loop l) => loops != null ? loops[(int)l] : null;
        public static AudioClip GetHit(Hit h) => hits != null ? hits[(int)h] : null;

        // ----------------- создание AudioClip -----------------

        private static AudioClip MakeLoop(string name, Func<float, float> f)
        {
            // Exactly one second of samples, so the loop is seamless only where f(1) matches f(0),
            // as it does for whole-hertz components.
            const float seconds = 1f;
            int n = (int)(SR * seconds);
            float[] d = new float[n];
            for (int i = 0; i < n; i++) d[i] = f(i / (float)SR);
            // Loops are scaled to peak 0.5, one-shots to 0.8.
            Normalize(d, 0.5f);
            var clip = AudioClip.Create(name, n, 1, SR, false);
            clip.SetData(d, 0);
            return clip;
        }

        private static AudioClip MakeOneShot(string name, float seconds, Func<float, float> f)
        {
            // Length follows seconds. Example: Clank at 0.7 s gives 30870 samples.
            int n = (int)(SR * seconds);
            float[] d = new float[n];
            for (int i = 0; i < n; i++) d[i] = f(i / (float)SR);
            Normalize(d, 0.8f);
            var clip = AudioClip.Create(name, n, 1, SR, false);
            clip.SetData(d, 0);
            return clip;
        }

        private static AudioClip MakeNoiseLoop(string name)
        {
            const float seconds = 1f;
            int n = (int)(SR * seconds);
            // Extra 4000 samples (about 0.09 s at 44100 Hz) are generated past the end to feed the
            // crossfade.
            const int fade = 4000;
            int total = n + fade;
            float[] re = new float[total];

            // Случайный шум с лёгкими низкочастотными провалами (имитация струи).
            var rnd = new System.Random(1337);
            float lp = 0f;
            for (int i = 0; i < total; i++)
            {
                float w = (float)(rnd.NextDouble() * 2.0 - 1.0);
                lp += (w - lp) * 0.35f;                 // простейший НЧ-фильтр
                // Gain swings between 0.3 and 1.0 three times per second.
                float gate = 0.65f + 0.35f * Mathf.Sin(Tau * 3f * (i / (float)SR));
                re[i] = lp * gate;
            }

            float[] d = new float[n];
            for (int i = 0; i < n; i++)
            {
                d[i] = re[i];
                if (i < fade)
                {
                    float t = i / (float)fade;
                    // At i = 0 this gives re[n], the sample that directly follows the clip's last
                    // sample re[n-1], so the wrap point is continuous.
                    d[i] = Mathf.Lerp(re[n + i], re[i], t);   // кроссфейд хвоста и начала
                }
            }
            // Peak 0.35, quieter than the other loops.
            Normalize(d, 0.35f);
            var clip = AudioClip.Create(name, n, 1, SR, false);
            clip.SetData(d, 0);
            return clip;
        }

        /// <summary>
        /// Scales so the largest absolute sample equals peak. Example: max 2.0 and peak 0.5 give k
        /// = 0.25. Near-silent input below 1e-5 is left unscaled to avoid a huge gain.
        /// </summary>
        private static void Normalize(float[] d, float peak)
        {
            float m = 0f;
            for (int i = 0; i < d.Length; i++) m = Mathf.Max(m, Mathf.Abs(d[i]));
            if (m < 1e-5f) return;
            float k = peak / m;
            for (int i = 0; i < d.Length; i++) d[i] *= k;
        }

        // ----------------- синтез -----------------

        private static float Sin(float hz, float t) => Mathf.Sin(Tau * hz * t);

        // ровное рабочее «wwwww» с лёгким дрожанием скорости
        private static float Servo(float t)
        {
            // Amplitude factor between 0.5 and 1.0 at 7 Hz.
            float speed = 0.75f + 0.25f * Sin(7f, t);
            float body = 0.55f * Sin(110f, t) + 0.30f * Sin(220f, t) + 0.15f * Sin(330f, t);
            return body * speed + 0.10f * Sin(880f + 40f * Sin(3f, t), t) * (0.5f + 0.5f * Sin(3f, t));
        }

        // низкий гул: несколько низких тонов с медленной пульсацией
        private static float HumWave(float t)
        {
            return (0.8f + 0.2f * Sin(2f, t))
                 * (0.6f * Sin(55f, t) + 0.3f * Sin(110f, t) + 0.15f * Sin(165f, t)
                    + 0.05f * Sin(331f, t));
        }

        // лазерный луч: два близких тона с биением + обертон, модуляция
        private static float BeamWave(float t)
        {
            // The sign of a 120 Hz sine flips the 7 Hz modulation each half-cycle, keeping mod
            // between 0.3 and 1.0. The 440 and 441 Hz tones beat once per second.
            float mod = 0.65f + 0.35f * Mathf.Sign(Sin(120f, t)) * Sin(7f, t);
            return (0.5f * Sin(440f, t) + 0.5f * Sin(441f, t) + 0.25f * Sin(880f, t)) * mod;
        }

        // две высокие ноты с вибрато и тремором
        private static float WhirrWave(float t)
        {
            // 6 Hz phase modulation gives the vibrato, and the 12 Hz factor gives the tremolo
            // between 0.6 and 1.0.
            return (Mathf.Sin(Tau * 300f * t + 2.5f * Sin(6f, t))
                    + 0.35f * Mathf.Sin(Tau * 600f * t + 1.5f * Sin(6f, t)))
                 * (0.8f + 0.2f * Sin(12f, t));
        }

        // быстрый импульс дрели с общим гулом
        private static float DrillWave(float t)
        {
            const float period = 0.0625f;          // 16 ударов в секунду
            float z = t % period;
            // z restarts every period. By its end the envelope is exp(-5.625), about 0.004, so
            // each click has died before the next.
            float env = Mathf.Exp(-z * 90f);
            float click = Sin(1700f, z) * 0.5f + Sin(2310f, z) * 0.35f + Sin(930f, z) * 0.4f;
            return env * click + 0.25f * Sin(96f, t);
        }

        // частые тугие щелчки + глухой гул
        private static float BeltWave(float t)
        {
            const float period = 0.25f;            // 4 щелчка в секунду
            float z = t % period;
            // Decays to about exp(-13.75) by the period's end, leaving the hum between ticks.
            float tick = Mathf.Exp(-z * 55f) * (Sin(180f, z) * 0.8f + Sin(540f, z) * 0.3f);
            float hum = 0.15f * Sin(60f, t) * (0.6f + 0.4f * Sin(4f, t));
            return tick + hum;
        }

        // металлический удар: несколько затухающих частот + короткий щелчок атаки
        private static float Clang(float t)
        {
            // Higher partials decay faster. The last term, decaying at 400 per second, is below 2%
            // after 10 ms and acts as the attack click.
            return 0.55f * Sin(520f, t) * Mathf.Exp(-t * 9f)
                 + 0.40f * Sin(1180f, t) * Mathf.Exp(-t * 14f)
                 + 0.30f * Sin(1960f, t) * Mathf.Exp(-t * 22f)
                 + 0.20f * Sin(3150f, t) * Mathf.Exp(-t * 30f)
                 + 0.60f * (Sin(2200f, t) + Sin(3700f, t)) * Mathf.Exp(-t * 400f);
        }

        // глухой удар: медленно «падающая» по тону низкая нота
        private static float Thud(float t)
        {
            // Pitch term starts at 135 Hz (90 + 45) and settles toward 45 Hz.
            float f = 90f * Mathf.Exp(-t * 6f) + 45f;
            return Mathf.Sin(Tau * f * t) * Mathf.Exp(-t * 11f)
                 + 0.25f * Sin(210f, t) * Mathf.Exp(-t * 35f);
        }

        // короткий удар и долгий звенящий хвост
        private static float RingWave(float t)
        {
            float body = Mathf.Exp(-t * 40f) * (Sin(90f, t) + 0.6f * Sin(1400f, t));
            // Decays slowly. At the 3.5 s clip end it is still about exp(-3.15), near 4% of its
            // start, while body has long gone.
            float ring = (0.55f * Sin(3400f, t) + 0.35f * Sin(5100f, t)) * Mathf.Exp(-t * 0.9f);
            return body + 0.5f * ring;
        }

        // короткий каменный цок
        private static float Plink(float t)
        {
            // Three partials, the highest decaying fastest, so the tone darkens as it fades.
            return 0.6f * Sin(1800f, t) * Mathf.Exp(-t * 18f)
                 + 0.4f * Sin(2650f, t) * Mathf.Exp(-t * 24f)
                 + 0.2f * Sin(4100f, t) * Mathf.Exp(-t * 40f);
        }
    }
}
