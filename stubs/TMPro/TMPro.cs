// Stand-in for TextMesh Pro (TMPro): TMP_Text, TextMeshPro (3D) and TextMeshProUGUI, with a text mesh sized from the text.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro;

public struct TMP_MeshInfo
{
    public Mesh mesh;
}

public class TMP_TextInfo
{
    public int characterCount;
    public int lineCount;
    public TMP_MeshInfo[] meshInfo = { new TMP_MeshInfo { mesh = new Mesh() } };
}

public abstract class TMP_Text : Graphic
{
    private Renderer _renderer;

    public string text { get; set; } = "";
    public float fontSize { get; set; } = 36;
    public TMP_TextInfo textInfo { get; } = new TMP_TextInfo();
    public float alpha { get => color.a; set => color = new Color(color.r, color.g, color.b, value); }

    // The MeshRenderer on the same GameObject, added when missing.
    public Renderer renderer => _renderer != null ? _renderer : _renderer = GetComponent<Renderer>() ?? gameObject.AddComponent<MeshRenderer>();

    // Local units per point of font size.
    protected virtual float Scale => 1;

    public void SetText(string text) => this.text = text;

    // Lays the text out as one quad centred on the transform: half a font size wide per character
    // of the longest line, one font size high per line.
    public void ForceMeshUpdate()
    {
        var lines = (text ?? "").Split('\n');
        var size = new Vector2(lines.Max(l => l.Length) * fontSize * 0.5f, lines.Length * fontSize) * Scale;
        textInfo.characterCount = (text ?? "").Count(c => c != '\n');
        textInfo.lineCount = textInfo.characterCount == 0 ? 0 : lines.Length;
        if (textInfo.characterCount == 0)
            size = Vector2.zero;
        float x = size.x / 2, y = size.y / 2;
        textInfo.meshInfo[0].mesh.vertices = new[] { new Vector3(-x, -y), new Vector3(-x, y), new Vector3(x, y), new Vector3(x, -y) };
    }
}

// A 3D text: ten points of font size make one local unit.
public class TextMeshPro : TMP_Text
{
    protected override float Scale => 0.1f;
}

public class TextMeshProUGUI : TMP_Text
{
}
