// Stand-in for UnityEngine math: Mathf, Color, Color32.
using System.Globalization;
using M = System.MathF;

namespace UnityEngine;

public static class Mathf
{
    public const float PI = M.PI;
    public const float Deg2Rad = PI / 180f;
    public const float Rad2Deg = 180f / PI;
    public const float Infinity = float.PositiveInfinity;

    public static float Sin(float f) => M.Sin(f);
    public static float Cos(float f) => M.Cos(f);
    public static float Tan(float f) => M.Tan(f);
    public static float Asin(float f) => M.Asin(f);
    public static float Acos(float f) => M.Acos(f);
    public static float Atan2(float y, float x) => M.Atan2(y, x);
    public static float Sqrt(float f) => M.Sqrt(f);
    public static float Pow(float f, float p) => M.Pow(f, p);
    public static float Abs(float f) => M.Abs(f);
    public static float Min(float a, float b) => a < b ? a : b;
    public static int Min(int a, int b) => a < b ? a : b;
    public static float Max(float a, float b) => a > b ? a : b;
    public static float Sign(float f) => f >= 0 ? 1 : -1;
    public static float Floor(float f) => M.Floor(f);
    public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
    public static float Clamp01(float v) => Clamp(v, 0, 1);
    public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    public static float InverseLerp(float a, float b, float v) => a == b ? 0 : Clamp01((v - a) / (b - a));
    public static float Repeat(float t, float length) => Clamp(t - Floor(t / length) * length, 0, length);
}

public struct Color
{
    public float r, g, b, a;

    public Color(float r, float g, float b, float a = 1)
    {
        this.r = r;
        this.g = g;
        this.b = b;
        this.a = a;
    }

    public static Color white => new Color(1, 1, 1);
    public static Color black => new Color(0, 0, 0);
    public static Color red => new Color(1, 0, 0);

    /// <summary>
    /// Compares exactly through Equals, unlike Unity, whose Color == treats colours within a small
    /// tolerance as equal.
    /// </summary>
    public static bool operator ==(Color x, Color y) => x.Equals(y);
    public static bool operator !=(Color x, Color y) => !x.Equals(y);

    public override bool Equals(object o) => o is Color c && r == c.r && g == c.g && b == c.b && a == c.a;
    public override int GetHashCode() => System.HashCode.Combine(r, g, b, a);
    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
}

public struct Color32
{
    public byte r, g, b, a;

    public Color32(byte r, byte g, byte b, byte a)
    {
        this.r = r;
        this.g = g;
        this.b = b;
        this.a = a;
    }
    public override string ToString() => $"RGBA({r}, {g}, {b}, {a})";
}
