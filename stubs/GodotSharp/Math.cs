// Stand-in for Godot 3's C# API: the math types (Vector2, Vector3, Color, Mathf, Rect2, Curve2D, RandomNumberGenerator).
using System.Collections.Generic;

namespace Godot
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 Zero => new Vector2(0, 0);
        public static Vector2 One => new Vector2(1, 1);
        public static Vector2 Up => new Vector2(0, -1);

        public float Length() => System.MathF.Sqrt(x * x + y * y);
        private float LengthSquared() => x * x + y * y;
        public Vector2 Normalized() { float l = Length(); return l == 0 ? Zero : this / l; }
        public float Angle() => System.MathF.Atan2(y, x);
        public float Dot(Vector2 b) => x * b.x + y * b.y;
        public float Cross(Vector2 b) => x * b.y - y * b.x;
        public Vector2 Rotated(float phi)
        {
            float c = System.MathF.Cos(phi), s = System.MathF.Sin(phi);
            return new Vector2(x * c - y * s, x * s + y * c);
        }
        public Vector2 Project(Vector2 onNormal) => onNormal * (Dot(onNormal) / onNormal.LengthSquared());
        public Vector2 MoveToward(Vector2 to, float delta)
        {
            Vector2 d = to - this;
            float l = d.Length();
            return l <= delta || l < Mathf.Epsilon ? to : this + d / l * delta;
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator -(Vector2 a) => new Vector2(-a.x, -a.y);
        public static Vector2 operator *(Vector2 a, Vector2 b) => new Vector2(a.x * b.x, a.y * b.y);
        public static Vector2 operator *(Vector2 a, float s) => new Vector2(a.x * s, a.y * s);
        public static Vector2 operator *(float s, Vector2 a) => a * s;
        public static Vector2 operator /(Vector2 a, float s) => new Vector2(a.x / s, a.y / s);
        public static bool operator ==(Vector2 a, Vector2 b) => a.x == b.x && a.y == b.y;
        public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
        public override bool Equals(object o) => o is Vector2 v && v == this;
        public override int GetHashCode() => (x, y).GetHashCode();
        /// <summary>
        /// Prints one decimal with a dot, as in (1.0, -2.5); Godot 3 prints each component in full,
        /// in the current culture.
        /// </summary>
        public override string ToString() => string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:0.0}, {1:0.0})", x, y);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 One => new Vector3(1, 1, 1);
        public static Vector3 Up => new Vector3(0, 1, 0);
        public static Vector3 Down => new Vector3(0, -1, 0);
        public static Vector3 Left => new Vector3(-1, 0, 0);
        public static Vector3 Right => new Vector3(1, 0, 0);
        public static Vector3 Forward => new Vector3(0, 0, -1);
        public static Vector3 Back => new Vector3(0, 0, 1);

        public float Length() => System.MathF.Sqrt(x * x + y * y + z * z);
        // Rodrigues' rotation about a normalized axis.
        public Vector3 Rotated(Vector3 axis, float phi)
        {
            float c = System.MathF.Cos(phi), s = System.MathF.Sin(phi), dot = axis.x * x + axis.y * y + axis.z * z;
            var cross = new Vector3(axis.y * z - axis.z * y, axis.z * x - axis.x * z, axis.x * y - axis.y * x);
            return this * c + cross * s + axis * (dot * (1 - c));
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float s) => new Vector3(a.x * s, a.y * s, a.z * s);
        public static Vector3 operator /(Vector3 a, float s) => new Vector3(a.x / s, a.y / s, a.z / s);
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color operator *(Color c, float s) => new Color(c.r * s, c.g * s, c.b * s, c.a * s);

        public static Color FromHsv(float hue, float saturation, float value, float alpha = 1)
        {
            float h = (hue - Mathf.Floor(hue)) * 6, f = h - Mathf.Floor(h);
            float p = value * (1 - saturation), q = value * (1 - saturation * f), t = value * (1 - saturation * (1 - f));
            switch ((int)h)
            {
                case 0: return new Color(value, t, p, alpha);
                case 1: return new Color(q, value, p, alpha);
                case 2: return new Color(p, value, t, alpha);
                case 3: return new Color(p, q, value, alpha);
                case 4: return new Color(t, p, value, alpha);
                default: return new Color(value, p, q, alpha);
            }
        }
    }

    public static class Colors
    {
        public static Color White => new Color(1, 1, 1);
        public static Color Black => new Color(0, 0, 0);
        public static Color Red => new Color(1, 0, 0);
        public static Color Transparent => new Color(1, 1, 1, 0);
    }

    public static class Mathf
    {
        public const float Pi = 3.14159274f;
        public const float Epsilon = 1e-06f;
        public static float Abs(float s) => System.MathF.Abs(s);
        public static float Ceil(float s) => System.MathF.Ceiling(s);
        public static float Floor(float s) => System.MathF.Floor(s);
        public static int FloorToInt(float s) => (int)System.MathF.Floor(s);
        public static int RoundToInt(float s) => (int)System.MathF.Round(s);
        public static float Min(float a, float b) => a < b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;
        public static int Sign(float s) => s > 0 ? 1 : s < 0 ? -1 : 0;
        public static float Lerp(float from, float to, float weight) => from + (to - from) * weight;
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static float Deg2Rad(float deg) => deg * Pi / 180;
    }

    public struct Rect2
    {
        public Vector2 Position, Size;
        public Rect2(Vector2 position, Vector2 size) { Position = position; Size = size; }
        public Rect2(float x, float y, float width, float height) : this(new Vector2(x, y), new Vector2(width, height)) { }
    }

    public class Curve2D : Resource
    {
        private readonly List<Vector2> points = new List<Vector2>();
        public void AddPoint(Vector2 position) => points.Add(position);
        // Points are added without handles, so every piece of the curve is straight: its ends are the tessellation.
        public Vector2[] Tessellate(int maxStages = 5, float toleranceDegrees = 4) => points.ToArray();
    }

    public class RandomNumberGenerator
    {
        private System.Random random = new System.Random();
        /// <summary>
        /// The seed starts a System.Random here, so the same seed gives other numbers than Godot's
        /// generator does, and it cannot be read back as in Godot.
        /// </summary>
        public ulong Seed { set => random = new System.Random((int)(value ^ (value >> 32))); }
        public float Randf() => (float)random.NextDouble();
        public float RandfRange(float from, float to) => from + (to - from) * Randf();
        public int RandiRange(int from, int to) => random.Next(from, to + 1);
    }
}
