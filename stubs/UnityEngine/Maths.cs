// Stand-in for the Unity engine: vectors, rotations, colours, time and random numbers.
using System;

namespace UnityEngine {
    /// <summary>
    /// Equality here is exact field by field, whereas Unity's == on Vector3 treats vectors closer
    /// than about 1e-5 as equal.
    /// </summary>
    public record struct Vector3(float x, float y, float z) {
        public static Vector3 zero => new(0, 0, 0);
        public static Vector3 one => new(1, 1, 1);
        public static Vector3 up => new(0, 1, 0);
        public static Vector3 right => new(1, 0, 0);
        public static Vector3 forward => new(0, 0, 1);
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 1e-5f ? this * (1 / magnitude) : zero;
        internal float this[int i] => i == 0 ? x : i == 1 ? y : z;
        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float f) => new(a.x * f, a.y * f, a.z * f);
        public static Vector3 Scale(Vector3 a, Vector3 b) => new(a.x * b.x, a.y * b.y, a.z * b.z);
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
    }

    public record struct Quaternion(float x, float y, float z, float w) {
        public static Quaternion identity => new(0, 0, 0, 1);

        public static Quaternion operator *(Quaternion a, Quaternion b) => new(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v) {
            Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
            return new Vector3(r.x, r.y, r.z);
        }

        public static Quaternion Inverse(Quaternion q) => new(-q.x, -q.y, -q.z, q.w);

        public static Quaternion AngleAxis(float degrees, Vector3 axis) {
            float half = degrees * Mathf.Deg2Rad / 2;
            axis = axis.normalized * MathF.Sin(half);
            return new Quaternion(axis.x, axis.y, axis.z, MathF.Cos(half));
        }

        // As Unity turns them: z, then x, then y, about the world's axes.
        public static Quaternion Euler(Vector3 e) =>
            AngleAxis(e.y, Vector3.up) * AngleAxis(e.x, Vector3.right) * AngleAxis(e.z, Vector3.forward);

        public Vector3 eulerAngles {
            get {
                Vector3 f = this * Vector3.forward, r = this * Vector3.right, u = this * Vector3.up;
                return Wrap(new Vector3(MathF.Asin(Math.Clamp(-f.y, -1, 1)), MathF.Atan2(f.x, f.z), MathF.Atan2(r.y, u.y)));
            }
        }

        static Vector3 Wrap(Vector3 radians) {
            static float Degrees(float r) => (r * Mathf.Rad2Deg % 360 + 360) % 360;
            return new Vector3(Degrees(radians.x), Degrees(radians.y), Degrees(radians.z));
        }

        public static Quaternion LookRotation(Vector3 forward) {
            Vector3 f = forward.normalized;
            return Euler(new Vector3(MathF.Asin(-f.y), MathF.Atan2(f.x, f.z), 0) * Mathf.Rad2Deg);
        }

        /// <summary>
        /// t is not clamped here, whereas Unity's Slerp clamps it to 0..1.
        /// </summary>
        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) {
            float dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
            if (dot < 0) {
                b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
                dot = -dot;
            }
            float angle = MathF.Acos(Math.Min(dot, 1)), sin = MathF.Sin(angle);
            float wa = sin < 1e-5f ? 1 - t : MathF.Sin((1 - t) * angle) / sin;
            float wb = sin < 1e-5f ? t : MathF.Sin(t * angle) / sin;
            return new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb);
        }
    }

    public static class Mathf {
        public const float Infinity = float.PositiveInfinity;
        public const float Deg2Rad = MathF.PI / 180;
        public const float Rad2Deg = 180 / MathF.PI;
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
        public static float Max(float a, float b) => Math.Max(a, b);
        public static float Floor(float f) => MathF.Floor(f);
        public static float Abs(float f) => Math.Abs(f);
    }

    public record struct Color(float r, float g, float b, float a) {
        public static Color green => new(0, 1, 0, 1);
        public static Color yellow => new(1, 0.92f, 0.016f, 1);
        public static Color red => new(1, 0, 0, 1);
    }

    public static class Random {
        static readonly System.Random random = new();
        public static float value => (float) random.NextDouble();
        public static float Range(float min, float max) => min + (max - min) * value;
    }

    public static class Time {
        internal static int frame;
        /// <summary>
        /// This is always 0.02 here, whereas Unity's deltaTime is the measured frame time outside
        /// FixedUpdate.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float time => frame * deltaTime;
    }
}
