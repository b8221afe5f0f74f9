// Stand-in for UnityEngine's math types: not the engine; only what this game calls.
using System;
using static System.MathF;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new(0, 0);
        public static Vector2 one => new(1, 1);
        public static Vector2 up => new(0, 1);
        public static Vector2 down => new(0, -1);
        public static Vector2 left => new(-1, 0);
        public static Vector2 right => new(1, 0);
        public float magnitude => Sqrt(x * x + y * y);
        public Vector2 normalized => magnitude > 1e-5f ? this / magnitude : zero;
        public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
        public static Vector2 operator *(float d, Vector2 a) => a * d;
        public static Vector2 operator /(Vector2 a, float d) => new(a.x / d, a.y / d);
        /// <summary>
        /// Exact comparison here, while Unity's Vector2 == counts vectors whose squared difference
        /// is under 1e-10 as equal.
        /// </summary>
        public static bool operator ==(Vector2 a, Vector2 b) => a.x == b.x && a.y == b.y;
        public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
        public override bool Equals(object o) => o is Vector2 v && this == v;
        public override int GetHashCode() => HashCode.Combine(x, y);
        public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
        public static float SignedAngle(Vector2 a, Vector2 b) => Atan2(a.x * b.y - a.y * b.x, a.x * b.x + a.y * b.y) * 180 / PI;
        public static Vector2 ClampMagnitude(Vector2 v, float max) => v.magnitude > max ? v.normalized * max : v;
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new(0, 0, 0);
        public static Vector3 one => new(1, 1, 1);
        public static Vector3 up => new(0, 1, 0);
        public static Vector3 down => new(0, -1, 0);
        public static Vector3 left => new(-1, 0, 0);
        public static Vector3 right => new(1, 0, 0);
        public float magnitude => Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;
        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, float d) => new(a.x / d, a.y / d, a.z / d);
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new(0, 0, 0, 1);
        // Degrees; Unity's order: z, then x, then y (q = qy * qx * qz).
        public static Quaternion Euler(float x, float y, float z)
        {
            float k = PI / 360, sx = Sin(x * k), cx = Cos(x * k), sy = Sin(y * k), cy = Cos(y * k), sz = Sin(z * k), cz = Cos(z * k);
            return new(cy * sx * cz + sy * cx * sz, sy * cx * cz - cy * sx * sz, cy * cx * sz - sy * sx * cz, cy * cx * cz + sy * sx * sz);
        }
        public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);
        public Vector3 eulerAngles
        {
            get
            {
                float s = Math.Clamp(2 * (w * x - y * z), -1, 1);
                return Abs(s) < 0.99999f
                    ? new(Deg(Asin(s)), Deg(Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y))), Deg(Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z))))
                    : new(Deg(Asin(s)), Deg(Atan2(2 * (w * y - x * z), 1 - 2 * (y * y + z * z))), 0);
            }
        }
        static float Deg(float r) => (r * 180 / PI + 360) % 360;
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new(1, 1, 1);
        public static Color black => new(0, 0, 0);
        public static Color clear => new(0, 0, 0, 0);
        public static Color Lerp(Color p, Color q, float t)
        {
            t = Mathf.Clamp01(t);
            return new(p.r + (q.r - p.r) * t, p.g + (q.g - p.g) * t, p.b + (q.b - p.b) * t, p.a + (q.a - p.a) * t);
        }
        public static Color operator *(Color c, float d) => new(c.r * d, c.g * d, c.b * d, c.a * d);
    }

    public static class Mathf
    {
        public const float PI = MathF.PI;
        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
        public static float Clamp01(float v) => Clamp(v, 0, 1);
        public static float Max(float a, float b) => MathF.Max(a, b);
        public static float Min(float a, float b) => MathF.Min(a, b);
        public static int Min(int a, int b) => Math.Min(a, b);
        public static float Pow(float f, float p) => MathF.Pow(f, p);
        public static float Log10(float f) => MathF.Log10(f);
        public static float Sin(float f) => MathF.Sin(f);
        public static float Cos(float f) => MathF.Cos(f);
        public static float Abs(float f) => MathF.Abs(f);
        public static int CeilToInt(float f) => (int)Ceiling(f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);

        static readonly int[] perm = new int[512];
        static Mathf()
        {
            for (int i = 0; i < 256; i++) perm[i] = i;
            for (uint i = 255, s = 12345; i > 0; i--)
            {
                s = s * 1664525 + 1013904223;
                uint j = (s >> 8) % (i + 1);
                (perm[i], perm[j]) = (perm[j], perm[i]);
            }
            Array.Copy(perm, 0, perm, 256, 256);
        }
        static float G(int h, float x, float y) => ((perm[h] & 1) == 0 ? x : -x) + ((perm[h] & 2) == 0 ? y : -y);
        static float Fade(float t) => t * t * t * (t * (t * 6 - 15) + 10);
        // 2D gradient (Perlin) noise mapped to 0..1; 0.5 on the integer lattice.
        public static float PerlinNoise(float x, float y)
        {
            float fx = Floor(x), fy = Floor(y), u = Fade(x -= fx), v = Fade(y -= fy);
            int a = perm[(int)fx & 255] + ((int)fy & 255), b = perm[((int)fx & 255) + 1] + ((int)fy & 255);
            float n0 = G(a, x, y) + u * (G(b, x - 1, y) - G(a, x, y));
            float n1 = G(a + 1, x, y - 1) + u * (G(b + 1, x - 1, y - 1) - G(a + 1, x, y - 1));
            // Clamped to 0..1 here; Unity's PerlinNoise can return values slightly outside that
            // range.
            return Clamp01((n0 + v * (n1 - n0) + 1) / 2);
        }
    }

    public static class Random
    {
        static readonly System.Random rng = new();
        /// <summary>
        /// max is never returned here, while Unity's float Range can return it.
        /// </summary>
        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
        public static int Range(int min, int max) => max > min ? rng.Next(min, max) : min;
    }

    public struct Bounds
    {
        public Vector3 min, max;
        public void SetMinMax(Vector3 min, Vector3 max) { this.min = min; this.max = max; }
        public bool Contains(Vector3 p) => p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z;
    }

    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        /// <summary>
        /// Linear interpolation between neighbouring keys, with the end values held outside them;
        /// Unity's AnimationCurve interpolates with each key's tangents.
        /// </summary>
        public float Evaluate(float t)
        {
            if (keys.Length == 0) return 0;
            int i = 0;
            while (i < keys.Length && t >= keys[i].time) i++;
            if (i == 0 || i == keys.Length) return keys[i == 0 ? 0 : i - 1].value;
            Keyframe p = keys[i - 1], q = keys[i];
            return p.value + (q.value - p.value) * (t - p.time) / (q.time - p.time);
        }
    }

    /// <summary>
    /// An empty body: Unity's Gradient has color and alpha keys and Evaluate, none of which exist
    /// here.
    /// </summary>
    [Serializable]
    public class Gradient { }
}
