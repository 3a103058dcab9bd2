// Stand-in for the Unity engine (UnityEngine): assets, Resources, and rendering components as plain state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine;

// Files under the output's Resources/ folder: images as Texture2D or Sprite, any other file as TextAsset.
public static class Resources
{
    public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

    /// <summary>
    /// Reads files from disk under a Resources folder beside the program, trying image extensions
    /// before text ones; Unity instead loads assets that were built into the player from Resources
    /// folders.
    /// </summary>
    public static Object Load(string path, Type type)
    {
        var file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
        if (type == typeof(Object) || type == typeof(Sprite) || typeof(Texture).IsAssignableFrom(type))
            foreach (var ext in new[] { ".png", ".jpg", ".jpeg" })
                if (File.Exists(file + ext))
                {
                    var texture = new Texture2D(2, 2) { name = Path.GetFileName(path) };
                    texture.LoadImage(File.ReadAllBytes(file + ext));
                    return type == typeof(Sprite) ? Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)) : texture;
                }
        if (type == typeof(Object) || type == typeof(TextAsset))
            foreach (var ext in new[] { ".txt", ".html", ".json", ".bytes", "" })
                if (File.Exists(file + ext)) return new TextAsset(File.ReadAllBytes(file + ext)) { name = Path.GetFileName(path) };
        return null;
    }
}

public class Texture : Object
{
    public int width { get; protected set; }
    public int height { get; protected set; }
}

public class Texture2D : Texture
{
    public Texture2D(int width, int height) => (this.width, this.height) = (width, height);

    // Reads the size from the PNG or JPEG header only.
    public bool LoadImage(byte[] data)
    {
        // Unity decodes the pixel data as well and replaces the texture's contents with it.
        if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P')
        {
            (width, height) = (data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19], data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23]);
            return true;
        }
        for (var i = 2; data.Length > 3 && data[0] == 0xFF && data[1] == 0xD8 && i + 8 < data.Length && data[i] == 0xFF; i += 2 + (data[i + 2] << 8 | data[i + 3]))
            if (data[i + 1] >= 0xC0 && data[i + 1] <= 0xCF && data[i + 1] != 0xC4 && data[i + 1] != 0xC8 && data[i + 1] != 0xCC)
            {
                (height, width) = (data[i + 5] << 8 | data[i + 6], data[i + 7] << 8 | data[i + 8]);
                return true;
            }
        return false;
    }
}

public class Sprite : Object
{
    public Texture2D texture { get; private set; }
    public Rect rect { get; private set; }
    public Vector2 pivot { get; private set; }
    public float pixelsPerUnit { get; private set; }

    public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) => new Sprite
    {
        texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = texture.name
    };
}

public class TextAsset : Object
{
    internal TextAsset(byte[] bytes) => this.bytes = bytes;
    public byte[] bytes { get; }
    public string text => Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');
    public override string ToString() => text;
}

public class Shader : Object
{
    /// <summary>
    /// Any name gives a new shader in this stub, unlike Unity, which returns null when no shader of
    /// that name is found.
    /// </summary>
    public static Shader Find(string name) => new Shader { name = name };
}

// Keeps the properties set by name; color is "_Color".
public class Material : Object
{
    private readonly Dictionary<string, object> _values = new Dictionary<string, object> { ["_Color"] = Color.white };

    public Material(Shader shader) => this.shader = shader;

    public Material(Material source)
    {
        (name, shader) = (source.name, source.shader);
        _values = new Dictionary<string, object>(source._values);
    }

    public Shader shader { get; set; }
    public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
    public void SetColor(string name, Color value) => _values[name] = value;
    public Color GetColor(string name) => Get<Color>(name);
    public void SetFloat(string name, float value) => _values[name] = value;
    public void SetVector(string name, Vector4 value) => _values[name] = value;
    private T Get<T>(string name) => _values.TryGetValue(name, out var v) && v is T t ? t : default;
}

public class Mesh : Object
{
    private Vector3[] _vertices = new Vector3[0];

    public Vector2[] uv { get; set; } = new Vector2[0];
    public int[] triangles { get; set; } = new int[0];
    public Bounds bounds { get; set; }

    public Vector3[] vertices
    {
        get => _vertices;
        set
        {
            _vertices = value;
            RecalculateBounds();
        }
    }

    public void RecalculateBounds()
    {
        Vector3 min = _vertices.Length > 0 ? _vertices[0] : default, max = min;
        foreach (var v in _vertices)
        {
            min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
            max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
        }
        bounds = new Bounds((min + max) * 0.5f, max - min);
    }

    internal Mesh Copy() => (Mesh)MemberwiseClone();
}

// "mesh" (like a renderer's "material") makes this component's own copy on first use, as in the engine.
public class MeshFilter : Component
{
    private Mesh _mesh;
    [NonSerialized] private bool _own;

    public Mesh sharedMesh { get => _mesh; set => (_mesh, _own) = (value, false); }
    public Mesh mesh { get => _own ? _mesh : mesh = _mesh?.Copy() ?? new Mesh(); set => (_mesh, _own) = (value, true); }
}

// isVisible stands for "seen by a camera": enabled on an active object.
public abstract class Renderer : Component
{
    private Material _material;
    [NonSerialized] private bool _own;
    [NonSerialized] internal bool wasVisible;

    public bool enabled { get; set; } = true;
    public bool isVisible => enabled && gameObject.activeInHierarchy;
    public Material sharedMaterial { get => _material; set => (_material, _own) = (value, false); }
    public Material material { get => _own || _material is null ? _material : material = new Material(_material); set => (_material, _own) = (value, true); }

    /// <summary>
    /// The center is moved into world space and the size is only scaled, so rotation never changes
    /// the size here; in Unity, the world box grows to hold a rotated mesh.
    /// </summary>
    public Bounds bounds
    {
        get
        {
            var (b, s) = (GetComponent<MeshFilter>()?.sharedMesh?.bounds ?? default, transform.lossyScale);
            return new Bounds(transform.TransformPoint(b.center), new Vector3(Math.Abs(b.size.x * s.x), Math.Abs(b.size.y * s.y), Math.Abs(b.size.z * s.z)));
        }
    }
}

public class MeshRenderer : Renderer
{
}

[RequireComponent(typeof(RectTransform))]
public class Canvas : Behaviour
{
    public float scaleFactor { get; set; } = 1f;
}

public class CanvasGroup : Behaviour
{
    public float alpha { get; set; } = 1f;
    public bool interactable { get; set; } = true;
    public bool blocksRaycasts { get; set; } = true;
}
