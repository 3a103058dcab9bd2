// Stand-in for the engine's prefabs (UnityEngine): a component whose serialized fields get blank placeholder children.
using System;
using System.Collections;

namespace UnityEngine;

public static class Placeholders
{
    private const int MaxDepth = 3;

    public static Component Create(Type componentType, string name = null, Transform parent = null) => Create(componentType, name, parent, 0);

    public static void Fill(Component c) => Fill(c, c.transform, 0, 0);

    // Filled while inactive, then activated: Awake/OnEnable see the placeholders, as with a prefab.
    private static Component Create(Type type, string name, Transform parent, int depth)
    {
        var go = Blank(name ?? type.Name, parent, type == typeof(RectTransform) || type == typeof(Canvas) || type.Namespace == "UnityEngine.UI" || type.Name.EndsWith("UGUI"));
        var c = go.AddComponent(type);
        if (depth < MaxDepth) Fill(c, c.transform, depth, 0);
        go.SetActive(true);
        return c;
    }

    private static GameObject Blank(string name, Transform parent, bool ui)
    {
        var go = new GameObject(name) { active = false };
        if (ui || parent is RectTransform) go.Attach(typeof(RectTransform));
        if (!(parent is null)) go.transform.SetParent(parent, false);
        return go;
    }

    // Null serialized fields (not of engine types): components and GameObjects get placeholders, unset colours are
    // white, arrays and lists are made empty, [Serializable] classes of the scripts are made and filled in turn.
    private static void Fill(object o, Transform owner, int depth, int nesting)
    {
        foreach (var f in Object.Fields(o))
        {
            var (type, value, ns) = (f.FieldType, f.GetValue(o), f.DeclaringType.Namespace);
            if (ns?.StartsWith("UnityEngine") == true || ns?.StartsWith("TMPro") == true || !Object.Serialized(f) || value != null && !type.IsValueType)
                continue;
            if (type == typeof(GameObject))
                value = Create(typeof(Transform), f.Name, owner, depth + 1).gameObject;
            else if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.ContainsGenericParameters)
                value = Create(type, f.Name, owner, depth + 1);
            else if (type == typeof(Color) && (Color)value == default(Color))
                value = Color.white; // a colour the prefab would set: visible, as a blank Graphic's
            else if (type.IsArray)
                value = Array.CreateInstance(type.GetElementType(), 0);
            else if (typeof(IList).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
                value = Activator.CreateInstance(type);
            else if (type.IsDefined(typeof(SerializableAttribute), false) && (type.Assembly != typeof(Object).Assembly || !type.IsValueType)
                && type.Assembly != typeof(object).Assembly && nesting < 2 && (type.IsValueType || type.GetConstructor(Type.EmptyTypes) != null))
                Fill(value = value ?? Activator.CreateInstance(type), owner, depth, nesting + 1);
            else
                continue;
            f.SetValue(o, value);
        }
    }
}
