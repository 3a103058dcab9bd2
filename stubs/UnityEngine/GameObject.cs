// Stand-in for the Unity engine (UnityEngine): GameObject, Component, Behaviour, MonoBehaviour and their messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public sealed class GameObject : Object
{
    internal static readonly List<GameObject> Live = new();
    internal readonly List<Component> components = new();
    internal bool active = true;

    public GameObject(string name = "New Game Object", params Type[] components)
    {
        this.name = name;
        Live.Add(this);
        this.components.Add(new Transform { gameObject = this });
        foreach (var type in components) AddComponent(type);
    }

    public Transform transform => (Transform)components[0];
    /// <summary>
    /// This stub accepts any layer number and any tag string; Unity takes only layers 0 to 31 and
    /// throws for a tag that is not defined.
    /// </summary>
    public int layer { get; set; }
    public string tag { get; set; } = "Untagged";
    public bool activeSelf => active;
    public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

    public void SetActive(bool value)
    {
        if (active == value) return;
        active = value;
        Refresh();
    }

    /// <summary>
    /// Compares the whole name only; Unity also takes a path such as "Parent/Child".
    /// </summary>
    public static GameObject Find(string name) => Live.FirstOrDefault(g => !g.destroyed && g.activeInHierarchy && g.name == name);

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type type)
    {
        foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            foreach (var required in r.Types)
                if (required != null && !required.IsAbstract && GetComponent(required) == null) AddComponent(required);
        var c = Attach(type);
        c.Refresh();
        return c;
    }

    // Adds with no message; a RectTransform replaces the Transform.
    internal Component Attach(Type type)
    {
        if (type == typeof(RectTransform) && !(transform is RectTransform))
            components[0] = new RectTransform { gameObject = this }.TakeOver(transform);
        if (typeof(Transform).IsAssignableFrom(type)) return transform;
        var c = (Component)Activator.CreateInstance(type, true);
        c.gameObject = this;
        components.Add(c);
        return c;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
    public T[] GetComponents<T>() => components.OfType<T>().ToArray();
    public T GetComponentInChildren<T>(bool includeInactive = false) => InChildren<T>(includeInactive).FirstOrDefault();
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => InChildren<T>(includeInactive).ToArray();
    public T GetComponentInParent<T>(bool includeInactive = false) =>
        (includeInactive || activeInHierarchy) && GetComponent<T>() is T c ? c : transform.parent is null ? default : transform.parent.gameObject.GetComponentInParent<T>(includeInactive);

    private IEnumerable<T> InChildren<T>(bool includeInactive) => !includeInactive && !activeInHierarchy ? Enumerable.Empty<T>()
        : components.OfType<T>().Concat(transform.children.ToList().SelectMany(c => c.gameObject.InChildren<T>(includeInactive)));

    // Brings Awake/OnEnable/OnDisable up to date, children too.
    internal void Refresh()
    {
        foreach (var c in components.ToArray()) c.Refresh();
        foreach (var child in transform.children.ToArray()) child.gameObject.Refresh();
    }

    internal void Send(string message, object arg = null)
    {
        if (!destroyed && activeInHierarchy)
            foreach (var c in components.OfType<MonoBehaviour>().Where(c => c.isOn).ToArray()) c.Call(message, arg);
    }

    internal void Kill()
    {
        if (destroyed) return;
        foreach (var c in components.ToArray()) c.Kill();
        foreach (var child in transform.children.ToArray()) child.gameObject.Kill();
        destroyed = true;
        transform.parent?.children.Remove(transform);
    }
}

public class Component : Object
{
    internal bool awoken, isOn, started;

    protected Component()
    {
    }

    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public T[] GetComponents<T>() => gameObject.GetComponents<T>();
    public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
    public T GetComponentInParent<T>(bool includeInactive = false) => gameObject.GetComponentInParent<T>(includeInactive);

    internal virtual void Refresh()
    {
    }

    internal virtual void Kill() => destroyed = true;
}

public class Behaviour : Component
{
    private bool _enabled = true;

    public bool isActiveAndEnabled => _enabled && gameObject.activeInHierarchy;

    public bool enabled
    {
        get => _enabled;
        set
        {
            if (_enabled == value) return;
            _enabled = value;
            Refresh();
        }
    }
}

public class MonoBehaviour : Behaviour
{
    private static readonly Dictionary<(Type, string), MethodInfo> Methods = new();

    // Awake once the object is first active; OnEnable/OnDisable as "active and enabled" changes.
    internal override void Refresh()
    {
        if (gameObject is null || destroyed) return;
        if (!awoken && gameObject.activeInHierarchy)
        {
            awoken = true;
            Call("Awake");
        }
        var on = !destroyed && enabled && gameObject.activeInHierarchy;
        if (on == isOn) return;
        isOn = on;
        Call(on ? "OnEnable" : "OnDisable");
    }

    internal override void Kill()
    {
        if (destroyed) return;
        if (isOn) Call("OnDisable");
        if (awoken) Call("OnDestroy");
        isOn = false;
        destroyed = true;
    }

    // Calls the script's message method (private too, most derived first); an exception is logged, as the engine does.
    internal void Call(string message, object arg = null)
    {
        var type = GetType();
        if (!Methods.TryGetValue((type, message), out var method))
        {
            for (var t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == message && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition);
            Methods[(type, message)] = method;
        }
        try
        {
            method?.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { arg });
        }
        catch (TargetInvocationException e)
        {
            Debug.LogException(e.InnerException);
        }
    }
}

[AttributeUsage(AttributeTargets.Field)]
public class SerializeField : Attribute
{
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
public class RequireComponent : Attribute
{
    internal readonly Type[] Types;

    public RequireComponent(Type type, Type type2 = null, Type type3 = null) => Types = new[] { type, type2, type3 };
}
