// Stand-in for the Unity engine (UnityEngine): Transform hierarchy (local and world space) and RectTransform.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Transform : Component, IEnumerable
{
    internal Vector3 lp, ls = Vector3.one;
    internal Quaternion lr = Quaternion.identity;
    internal Transform p;
    internal List<Transform> children = new();

    internal Transform()
    {
    }

    public Vector3 localPosition { get => lp; set => lp = value; }
    public Quaternion localRotation { get => lr; set => lr = value; }
    public Transform parent { get => p; set => SetParent(value, true); }
    public int childCount => children.Count;
    public Transform GetChild(int index) => children[index];
    public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

    public Vector3 position
    {
        get => p is null ? lp : p.TransformPoint(lp);
        set => lp = p is null ? value : p.InverseTransformPoint(value);
    }

    public Quaternion rotation
    {
        get => p is null ? lr : p.rotation * lr;
        set => lr = p is null ? value : Quaternion.Inverse(p.rotation) * value;
    }

    /// <summary>
    /// Multiplies the parent scales axis by axis and ignores rotation, whereas Unity derives
    /// lossyScale from the world matrix, so under a rotated parent the two can differ.
    /// </summary>
    public Vector3 lossyScale => p is null ? ls : Vector3.Scale(p.lossyScale, ls);
    public Vector3 up => rotation * Vector3.up;

    public Vector3 TransformPoint(Vector3 point)
    {
        point = lp + lr * Vector3.Scale(ls, point);
        return p is null ? point : p.TransformPoint(point);
    }

    public Vector3 InverseTransformPoint(Vector3 point) =>
        Divide(Quaternion.Inverse(lr) * ((p is null ? point : p.InverseTransformPoint(point)) - lp), ls);

    private static Vector3 Divide(Vector3 a, Vector3 b) =>
        new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

    public void SetParent(Transform parent, bool worldPositionStays)
    {
        var (pos, rot, scale) = (position, rotation, lossyScale);
        p?.children.Remove(this);
        p = null;
        if (!(parent is null)) Attach(parent);
        if (worldPositionStays)
        {
            position = pos;
            rotation = rot;
            ls = Divide(scale, p is null ? Vector3.one : p.lossyScale);
        }
        gameObject.Refresh();
    }

    internal void Attach(Transform parent)
    {
        p = parent;
        parent.children.Add(this);
    }

    // A direct child by name, or a path of names ("a/b").
    public Transform Find(string path)
    {
        var t = this;
        foreach (var part in path.Split('/'))
            if ((t = t.children.FirstOrDefault(c => c.name == part)) is null) return null;
        return t;
    }

    public void LookAt(Vector3 worldPosition, Vector3 worldUp) => rotation = Quaternion.LookRotation(worldPosition - position, worldUp);

    internal virtual void CopyLocal(Transform source) => (lp, lr, ls) = (source.lp, source.lr, source.ls);

    internal Transform TakeOver(Transform old)
    {
        CopyLocal(old);
        p = old.p;
        if (!(p is null)) p.children[p.children.IndexOf(old)] = this;
        children = old.children;
        children.ForEach(c => c.p = this);
        old.destroyed = true;
        return this;
    }
}

// anchoredPosition: offset from the anchors' point (weighted by the pivot) in the parent's rect.
public class RectTransform : Transform
{
    private Vector2 _sizeDelta = new Vector2(100, 100);

    internal RectTransform()
    {
    }

    public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
    public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
    public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

    // A root canvas is as large as the screen.
    public Vector2 sizeDelta
    {
        get => !(p is RectTransform) && GetComponent<Canvas>() != null ? new Vector2(Screen.width, Screen.height) : _sizeDelta;
        set => _sizeDelta = value;
    }

    public Rect rect
    {
        get
        {
            var parentSize = p is RectTransform r ? r.rect.size : Vector2.zero;
            var size = new Vector2(parentSize.x * (anchorMax.x - anchorMin.x), parentSize.y * (anchorMax.y - anchorMin.y)) + sizeDelta;
            return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
        }
    }

    private Vector2 AnchorPoint => !(p is RectTransform r) ? Vector2.zero : new Vector2(
        r.rect.x + r.rect.width * Mathf.Lerp(anchorMin.x, anchorMax.x, pivot.x), r.rect.y + r.rect.height * Mathf.Lerp(anchorMin.y, anchorMax.y, pivot.y));

    public Vector2 anchoredPosition
    {
        get => new Vector2(lp.x, lp.y) - AnchorPoint;
        set => lp = new Vector3(AnchorPoint.x + value.x, AnchorPoint.y + value.y, lp.z);
    }

    public void GetWorldCorners(Vector3[] corners)
    {
        var r = rect;
        // An array with fewer than four elements throws here, where Unity logs an error and leaves
        // the array unfilled.
        corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0));
        corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0));
        corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0));
        corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0));
    }

    internal override void CopyLocal(Transform source)
    {
        base.CopyLocal(source);
        if (source is RectTransform r) (_sizeDelta, pivot, anchorMin, anchorMax) = (r._sizeDelta, r.pivot, r.anchorMin, r.anchorMax);
    }
}
