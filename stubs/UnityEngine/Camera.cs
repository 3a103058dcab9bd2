// Stand-in for UnityEngine.Camera: a perspective camera (looks along +Z, y up) over the whole Screen.
using System.Linq;

namespace UnityEngine;

public class Camera : Behaviour
{
    public float fieldOfView { get; set; } = 60;
    public float nearClipPlane { get; set; } = 0.3f;
    public float aspect => (float)Screen.width / Screen.height;
    public int pixelWidth => Screen.width;
    public int pixelHeight => Screen.height;

    public static Camera[] allCameras => FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();

    public static Camera main
    {
        get
        {
            var all = allCameras;
            return all.FirstOrDefault(c => c.gameObject.tag == "MainCamera" || c.gameObject.name == "MainCamera") ?? all.FirstOrDefault();
        }
    }

    // Half the view's height at depth 1.
    private float HalfHeight => Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);

    public Vector3 ViewportToWorldPoint(Vector3 v)
    {
        var h = HalfHeight * v.z;
        return transform.position + transform.rotation * new Vector3((2 * v.x - 1) * h * aspect, (2 * v.y - 1) * h, v.z);
    }

    // z is the distance along the camera's forward axis.
    public Vector3 WorldToViewportPoint(Vector3 p)
    {
        var c = Quaternion.Inverse(transform.rotation) * (p - transform.position);
        var h = HalfHeight * c.z;
        return new Vector3((c.x / (h * aspect) + 1) / 2, (c.y / h + 1) / 2, c.z);
    }

    // From the near plane, away from the camera's position.
    public Ray ViewportPointToRay(Vector3 v)
    {
        var origin = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
        return new Ray(origin, origin - transform.position);
    }

    public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z);
    public Vector3 ViewportToScreenPoint(Vector3 v) => new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
    public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));
    public Ray ScreenPointToRay(Vector3 p) => ViewportPointToRay(ScreenToViewportPoint(p));
}
