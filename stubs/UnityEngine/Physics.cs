// Stand-in for UnityEngine physics queries: Physics.Raycast against sphere and box colliders.
namespace UnityEngine;

/// <summary>
/// Raycast tests every enabled collider in the scene one by one (a sphere through a quadratic, a
/// box in its local frame) and keeps the nearest hit in range; unlike Unity's, this stub gives hits
/// no normal and has no triggers.
/// </summary>
public abstract class Collider : Component
{
    public bool enabled { get; set; } = true;

    // A hit where the ray enters the collider; none when the ray starts inside it.
    internal abstract bool Hit(Ray ray, out RaycastHit hit);
}

public class SphereCollider : Collider
{
    public Vector3 center { get; set; }
    public float radius { get; set; } = 0.5f;

    private Vector3 WorldCenter => transform.TransformPoint(center);

    private float WorldRadius
    {
        get
        {
            var s = transform.lossyScale;
            return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
        }
    }

    internal override bool Hit(Ray ray, out RaycastHit hit)
    {
        hit = default;
        var r = WorldRadius;
        var oc = ray.origin - WorldCenter;
        var b = Vector3.Dot(oc, ray.direction);
        var c = oc.sqrMagnitude - r * r;
        var disc = b * b - c;
        if (c <= 0 || disc < 0 || b > 0)
            return false;
        hit = new RaycastHit(this, ray, -b - Mathf.Sqrt(disc));
        return true;
    }
}

public class BoxCollider : Collider
{
    public Vector3 center { get; set; }
    public Vector3 size { get; set; } = Vector3.one;

    // In the transform's local frame, where the box is axis-aligned.
    internal override bool Hit(Ray ray, out RaycastHit hit)
    {
        hit = default;
        var origin = transform.InverseTransformPoint(ray.origin);
        var local = new Ray(origin, transform.InverseTransformPoint(ray.origin + ray.direction) - origin);
        var box = new Bounds(center, size);
        if (box.Contains(origin) || !box.IntersectRay(local, out var t))
            return false;
        hit = new RaycastHit(this, ray, Vector3.Distance(ray.origin, transform.TransformPoint(local.GetPoint(t))));
        return true;
    }
}

public struct RaycastHit
{
    public RaycastHit(Collider collider, Ray ray, float distance)
    {
        this.collider = collider;
        this.distance = distance;
        point = ray.GetPoint(distance);
    }

    public Collider collider { get; }
    public Vector3 point { get; }
    public float distance { get; }
    public Transform transform => collider?.transform;
}

public static class Physics
{
    // Every layer but "Ignore Raycast" (2).
    public const int DefaultRaycastLayers = ~4;

    // Enabled colliders of active objects on the mask's layers; the nearest hit wins.
    public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
    {
        hit = default;
        var found = false;
        foreach (var c in Object.FindObjectsOfType<Collider>())
            if (c.enabled && (layerMask & 1 << c.gameObject.layer) != 0 && c.Hit(ray, out var h)
                && h.distance <= maxDistance && (!found || h.distance < hit.distance))
                (hit, found) = (h, true);
        return found;
    }
}
