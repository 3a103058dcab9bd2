// Stand-in for UnityEngine.Quaternion (left-handed, Euler order Z then X then Y).
using System.Globalization;

namespace UnityEngine;

public struct Quaternion
{
    public float x, y, z, w;

    public Quaternion(float x, float y, float z, float w)
    {
        this.x = x;
        this.y = y;
        this.z = z;
        this.w = w;
    }

    public static Quaternion identity => new Quaternion(0, 0, 0, 1);

    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
        a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        var u = new Vector3(q.x, q.y, q.z);
        var t = Vector3.Cross(u, v) * 2;
        return v + t * q.w + Vector3.Cross(u, t);
    }

    public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
    public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

    public Quaternion normalized
    {
        get
        {
            var m = Mathf.Sqrt(Dot(this, this));
            return m < 1e-12f ? identity : new Quaternion(x / m, y / m, z / m, w / m);
        }
    }

    public static Quaternion AngleAxis(float angle, Vector3 axis)
    {
        axis = axis.normalized;
        var h = angle * Mathf.Deg2Rad * 0.5f;
        var s = Mathf.Sin(h);
        return new Quaternion(axis.x * s, axis.y * s, axis.z * s, Mathf.Cos(h));
    }

    public static Quaternion Euler(float x, float y, float z) =>
        AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);

    public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);

    public Vector3 eulerAngles
    {
        get
        {
            float xx = x * x, yy = y * y, zz = z * z;
            var m12 = 2 * (y * z - w * x);
            float ex, ey, ez;
            if (Mathf.Abs(m12) < 0.99999f)
            {
                ex = Mathf.Asin(-m12);
                ey = Mathf.Atan2(2 * (x * z + w * y), 1 - 2 * (xx + yy));
                ez = Mathf.Atan2(2 * (x * y + w * z), 1 - 2 * (xx + zz));
            }
            else
            {
                ex = -Mathf.Sign(m12) * Mathf.PI / 2;
                ey = Mathf.Atan2(-2 * (x * z - w * y), 1 - 2 * (yy + zz));
                ez = 0;
            }
            return new Vector3(Wrap(ex), Wrap(ey), Wrap(ez));
        }
        set => this = Euler(value);
    }

    static float Wrap(float radians)
    {
        var d = Mathf.Repeat(radians * Mathf.Rad2Deg, 360);
        return d >= 359.9999f ? 0 : d;
    }

    public static Quaternion LookRotation(Vector3 forward, Vector3 up)
    {
        var f = forward.normalized;
        // A zero forward gives identity silently here, where Unity also logs that the look
        // rotation viewing vector is zero.
        if (f.sqrMagnitude < 1e-12f)
            return identity;
        var r = Vector3.Cross(up, f);
        if (r.sqrMagnitude < 1e-12f)
            return FromToRotation(Vector3.forward, f);
        r.Normalize();
        var u = Vector3.Cross(f, r);
        // Rotation matrix with columns r, u, f to quaternion.
        float m00 = r.x, m11 = u.y, m22 = f.z, tr = m00 + m11 + m22;
        if (tr > 0)
        {
            var s = Mathf.Sqrt(tr + 1) * 2;
            return new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, s / 4);
        }
        if (m00 > m11 && m00 > m22)
        {
            var s = Mathf.Sqrt(1 + m00 - m11 - m22) * 2;
            return new Quaternion(s / 4, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
        }
        if (m11 > m22)
        {
            var s = Mathf.Sqrt(1 + m11 - m00 - m22) * 2;
            return new Quaternion((u.x + r.y) / s, s / 4, (f.y + u.z) / s, (f.x - r.z) / s);
        }
        var s2 = Mathf.Sqrt(1 + m22 - m00 - m11) * 2;
        return new Quaternion((f.x + r.z) / s2, (f.y + u.z) / s2, s2 / 4, (r.y - u.x) / s2);
    }

    public static Quaternion FromToRotation(Vector3 from, Vector3 to)
    {
        var axis = Vector3.Cross(from, to);
        var angle = Vector3.Angle(from, to);
        if (axis.sqrMagnitude > 1e-12f)
            return AngleAxis(angle, axis);
        if (angle < 90)
            return identity;
        axis = Vector3.Cross(from, Vector3.right);
        return AngleAxis(180, axis.sqrMagnitude > 1e-12f ? axis : Vector3.up);
    }

    public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
    {
        t = Mathf.Clamp01(t);
        var d = Dot(a, b);
        if (d < 0)
        {
            b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
            d = -d;
        }
        float th = Mathf.Acos(Mathf.Min(d, 1)), sa = 1 - t, sb = t;
        if (th > 1e-3f)
        {
            sa = Mathf.Sin(sa * th) / Mathf.Sin(th);
            sb = Mathf.Sin(t * th) / Mathf.Sin(th);
        }
        return new Quaternion(a.x * sa + b.x * sb, a.y * sa + b.y * sb, a.z * sa + b.z * sb, a.w * sa + b.w * sb).normalized;
    }

    public override bool Equals(object o) => o is Quaternion q && x == q.x && y == q.y && z == q.z && w == q.w;
    public override int GetHashCode() => System.HashCode.Combine(x, y, z, w);
    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F5}, {1:F5}, {2:F5}, {3:F5})", x, y, z, w);
}
