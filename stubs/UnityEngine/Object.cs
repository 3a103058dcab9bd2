// Stand-in for the Unity engine (UnityEngine): Object with its destroyed-equals-null rule, Destroy, Find and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    private static int _ids;
    private readonly int _id = ++_ids;
    private string _name;
    internal bool destroyed;

    public string name
    {
        get => this is Component c ? c.gameObject.name : _name;
        set
        {
            if (this is Component c) c.gameObject.name = value;
            else _name = value;
        }
    }

    /// <summary>
    /// Uses the short type name, giving "Player (Camera)", where Unity prints the full type name,
    /// as in "Player (UnityEngine.Camera)".
    /// </summary>
    public override string ToString() => $"{name} ({GetType().Name})";
    public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
    public override int GetHashCode() => _id;
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => o != null;

    public static bool operator ==(Object a, Object b)
    {
        bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
        return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
    }

    public static void Destroy(Object obj)
    {
        if (!(obj is null)) EngineLoop.Doomed.Add(obj);
    }

    internal static void Kill(Object obj)
    {
        if (obj is GameObject go) go.Kill();
        else if (obj is Component c && !(c is Transform))
        {
            c.Kill();
            c.gameObject.components.Remove(c);
        }
        else if (!(obj is Component)) obj.destroyed = true;
    }

    public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
    public static T[] FindObjectsOfType<T>() where T : Object =>
        GameObject.Live.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

    public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent);

    // Copies the tree and the serialized fields, remapping references into the tree, then parents (and awakes) the copy.
    private static Object Clone(Object original, Transform parent)
    {
        var source = original as GameObject ?? (original as Component)?.gameObject;
        // An object that is neither a GameObject nor a Component is copied field by field and
        // keeps its name, while Unity appends "(Clone)" to every instantiated object.
        if (source == null) return (Object)original.MemberwiseClone();
        var map = new Dictionary<Object, Object>();
        var root = CloneTree(source, map);
        root.name = source.name + "(Clone)";
        foreach (var pair in map)
            if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
        root.transform.SetParent(parent, false);
        return map[original];
    }

    private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
    {
        var copy = new GameObject(source.name) { layer = source.layer, tag = source.tag, active = source.active };
        if (source.transform is RectTransform) copy.Attach(typeof(RectTransform));
        copy.transform.CopyLocal(source.transform);
        map[source] = copy;
        map[source.transform] = copy.transform;
        foreach (var c in source.components.Skip(1)) map[c] = copy.Attach(c.GetType());
        foreach (var child in source.transform.children) CloneTree(child.gameObject, map).transform.Attach(copy.transform);
        return copy;
    }

    // The fields of o's classes below Component that are neither readonly nor [NonSerialized]; of a script's, the engine
    // serializes those that are public or [SerializeField].
    internal static IEnumerable<FieldInfo> Fields(object o)
    {
        for (var t = o.GetType(); t != typeof(Component) && t != typeof(object); t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)))
                    yield return f;
    }

    internal static bool Serialized(FieldInfo f) => f.IsPublic || f.IsDefined(typeof(SerializeField));

    // As the engine serializes, and all of the stand-ins' fields.
    private static void CopyFields(object source, object target, Dictionary<Object, Object> map)
    {
        foreach (var f in Fields(source))
            if ((f.DeclaringType.Assembly == typeof(Object).Assembly || Serialized(f)) && Copy(f.GetValue(source), map, out var value))
                f.SetValue(target, value);
    }

    // Other values than these are not copied (the new component keeps what its constructor gave).
    private static bool Copy(object value, Dictionary<Object, Object> map, out object result)
    {
        result = value;
        var type = value?.GetType();
        if (value is null || value is string || type.IsValueType) return true;
        if (value is Object o)
            result = map.TryGetValue(o, out var m) ? m : o;
        else if (value is Array a)
        {
            var array = (Array)a.Clone();
            // An array of more than one dimension keeps only the shallow clone from the line
            // above, while Unity does not serialize such arrays and leaves the copy with its own
            // initial value.
            for (var i = 0; i < (a.Rank == 1 ? a.Length : 0); i++) array.SetValue(Copy(a.GetValue(i), map, out var e) ? e : a.GetValue(i), i);
            result = array;
        }
        else if (value is IList list && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
        {
            var copy = (IList)Activator.CreateInstance(type);
            foreach (var e in list) copy.Add(Copy(e, map, out var x) ? x : e);
            result = copy;
        }
        else if (value is Delegate || !type.IsDefined(typeof(SerializableAttribute), false) || type.Assembly == typeof(object).Assembly || type.Assembly == typeof(Object).Assembly)
            return false;
        else
            CopyFields(value, result = Activator.CreateInstance(type, true), map);
        return true;
    }
}
