// Stand-in for the Unity engine's vectors, rotations and math, which the scripts in src/ call;
// System.Numerics does the rotation arithmetic.
using System;

namespace UnityEngine
{
    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(float d, Vector3 a) => new Vector3(d * a.x, d * a.y, d * a.z);

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + Math.Clamp(t, 0, 1) * (b - a);

        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion
    {
        System.Numerics.Quaternion q;

        Quaternion(System.Numerics.Quaternion q) => this.q = q;

        internal static Quaternion identity => new Quaternion(System.Numerics.Quaternion.Identity);

        /// <summary>Degrees, applied about z, then x, then y.</summary>
        public static Quaternion Euler(float x, float y, float z) =>
            new Quaternion(System.Numerics.Quaternion.CreateFromYawPitchRoll(y * Mathf.Deg2Rad, x * Mathf.Deg2Rad, z * Mathf.Deg2Rad));

        public static Quaternion Lerp(Quaternion a, Quaternion b, float t) =>
            new Quaternion(System.Numerics.Quaternion.Lerp(a.q, b.q, Math.Clamp(t, 0, 1)));

        /// <summary>The angles that Euler takes back, each from 0 to 360.</summary>
        public Vector3 eulerAngles
        {
            get
            {
                Vector3 forward = Rotate(new Vector3(0, 0, 1)), right = Rotate(new Vector3(1, 0, 0)), up = Rotate(new Vector3(0, 1, 0));
                return new Vector3(Degrees(MathF.Asin(Math.Clamp(-forward.y, -1, 1))), Degrees(MathF.Atan2(forward.x, forward.z)), Degrees(MathF.Atan2(right.y, up.y)));
            }
        }

        static float Degrees(float radians) => (radians / Mathf.Deg2Rad % 360 + 360) % 360;

        internal Vector3 Rotate(Vector3 v)
        {
            System.Numerics.Vector3 r = System.Numerics.Vector3.Transform(new System.Numerics.Vector3(v.x, v.y, v.z), q);
            return new Vector3(r.X, r.Y, r.Z);
        }

        internal Quaternion Inverse() => new Quaternion(System.Numerics.Quaternion.Inverse(q));

        /// <summary>As the engine's product: the other rotation first, then this one.</summary>
        internal Quaternion Multiply(Quaternion other) => new Quaternion(q * other.q);
    }

    public static class Mathf
    {
        public const float PI = MathF.PI, Deg2Rad = PI / 180;

        public static float Sin(float f) => MathF.Sin(f);
        public static float Abs(float f) => MathF.Abs(f);
        public static float Min(float a, float b) => MathF.Min(a, b);
        public static float Sign(float f) => f >= 0 ? 1 : -1;
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static int Range(int min, int max) => random.Next(min, max);
        /// <summary>
        /// Gives values from min up to but never reaching max, unlike Unity's float Range, which
        /// can also return max.
        /// </summary>
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    /// <summary>
    /// Equality here, as for Vector3, compares every component exactly, unlike Unity, whose == on
    /// Color and Vector3 allows a tiny tolerance.
    /// </summary>
    public record struct Color(float r, float g, float b, float a)
    {
        public static Color green => new Color(0, 1, 0, 1);
        public static Color white => new Color(1, 1, 1, 1);
    }
}
