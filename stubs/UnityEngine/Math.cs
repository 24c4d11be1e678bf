// Stand-in for Unity's maths types (UnityEngine.Vector2, Vector3, Color, Rect, Mathf): plain structs with
// public mutable fields and Unity's rules (Lerp clamps t, Sign(0) is 1, RoundToInt rounds half to even).
using System;

namespace UnityEngine
{
    /// <summary>A 2D vector with public mutable fields.</summary>
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public float magnitude => (float)Math.Sqrt(x * x + y * y);

        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
    }

    /// <summary>A 3D vector with public mutable fields.</summary>
    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);

        public static float Magnitude(Vector3 vector) => vector.magnitude;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
    }

    /// <summary>An RGBA colour with components from 0 to 1.</summary>
    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new Color(1f, 1f, 1f, 1f);
        public static Color black => new Color(0f, 0f, 0f, 1f);
        public static Color cyan => new Color(0f, 1f, 1f, 1f);
        public static Color grey => new Color(0.5f, 0.5f, 0.5f, 1f);

        /// <summary>Blends every component, alpha too; t is clamped to [0, 1].</summary>
        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }
    }

    /// <summary>A rectangle given by its corner and size.</summary>
    public struct Rect
    {
        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public float x { get; set; }
        public float y { get; set; }
        public float width { get; set; }
        public float height { get; set; }
    }

    /// <summary>Float maths as Unity defines it.</summary>
    public static class Mathf
    {
        public const float PI = (float)Math.PI;

        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);

        public static float Abs(float f) => Math.Abs(f);

        /// <summary>1 for zero and positive values, -1 for negative ones.</summary>
        public static float Sign(float f) => f >= 0f ? 1f : -1f;

        public static float Sqrt(float f) => (float)Math.Sqrt(f);

        public static float Atan(float f) => (float)Math.Atan(f);

        public static float Ceil(float f) => (float)Math.Ceiling(f);

        public static float Floor(float f) => (float)Math.Floor(f);

        public static int CeilToInt(float f) => (int)Math.Ceiling(f);

        /// <summary>Rounds half to even: 2.5 gives 2, 3.5 gives 4.</summary>
        public static int RoundToInt(float f) => (int)Math.Round(f);

        public static float Max(float a, float b) => a > b ? a : b;

        public static float Min(float a, float b) => a < b ? a : b;

        /// <summary>The shortest signed turn from current to target, in degrees (-180 to 180).</summary>
        public static float DeltaAngle(float current, float target)
        {
            float delta = (float)((target - current) % 360.0 + 360.0) % 360f;
            return delta > 180f ? delta - 360f : delta;
        }

        internal static float Clamp01(float value) => value < 0f ? 0f : value > 1f ? 1f : value;
    }
}
