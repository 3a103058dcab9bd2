/*
 * Draws the chronological chain of asset positions as Vectrosity 3D lines, faded by two gradators.
 * UpdateLayout builds the lines once by splitting positions into chunks of PointGroupSize and
 * joining each chunk to the next. Update then sets every line's alpha each frame. StartFading and
 * CompleteFading bracket a page transition: they swap between the transition and normal materials
 * and decide whether the lines stay active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vectrosity;
using Silphid.Extensions;

/// <summary>
/// IsVisible starts true so that each line draws at least once before any visibility callbacks
/// exist.
/// </summary>
public class AssetLine
{
    public VectorLine Line;
    public bool IsVisible;

    public AssetLine(VectorLine line, bool isVisible)
    {
        Line = line;
        IsVisible = isVisible;
    }
}

public class AssetLines : MonoBehaviour
{

    public Gradator ModeGradator;
    public Gradator LineGradator;

    public Material LineMaterial;
    public Material TransitionLineMaterial;

    public Texture2D Texture;

    public int Thickness = 1;
    public int ThicknessFactor = 2;

    public int PointGroupSize = 30;

    bool _visibilityAdded = false;
    bool _isActive = true;

    private List<AssetLine> _assetLines;
    Material _material;

    internal void Start()
    {
        _material = LineMaterial;
    }

    public void UpdateLayout(List<Asset> assets)
    {
        // The layout is built only on the first call; later calls with other assets change
        // nothing.
        if (_assetLines == null)
        {
            _assetLines = new List<AssetLine>();

            var groupPoints = GroupPoints(assets).ToList();
            ConnectGroups(groupPoints);

            foreach (var points in groupPoints)
            {
                var line = new VectorLine("AssetLine", points, 0)
                {
                    lineType = LineType.Continuous,
                };
                _assetLines.Add(new AssetLine(line, true));

                line.lineWidth = Thickness * ThicknessFactor;
                line.material = _material;
            }
        }
    }

    private IEnumerable<List<Vector3>> GroupPoints(List<Asset> assets)
    {
        // Index / PointGroupSize assigns the chunks, so with a size of 30, assets 0 to 29 form
        // group 0 and assets 30 to 59 form group 1.
        return assets.Select((v, i) => new { Index = i, Value = v.Node.Positions[Mode.Chrono.Id] })
                 .GroupBy(x => x.Index / PointGroupSize)
                 .Select(x => x.Select(v => v.Value).ToList());
    }

    private void ConnectGroups(List<List<Vector3>> groupPoints)
    {
        // Appending the next group's first point closes the gap between consecutive lines, and the
        // last group gets nothing added; for example, groups of 30, 30 and 10 points become 31, 31
        // and 10.
        for (var i = 0; i < groupPoints.Count - 1; i++)
        {
            var first = groupPoints[i + 1].First();
            groupPoints[i].Add(first);
        }
    }

    internal void Update()
    {
        if (_assetLines == null) return;

        var alpha = ModeGradator.Grade.Value * LineGradator.Grade.Value;
        // Lines go inactive when the product of the two grades is near zero, for example with a
        // mode grade of 1 and a line grade of 0.
        var isVisible = _isActive && !alpha.IsAlmostZero();

        UpdateLines(isVisible, alpha);
    }

    void UpdateLines(bool isVisible, float alpha)
    {
        foreach (var assetLine in _assetLines)
        {
            assetLine.Line.active = isVisible;
            if (isVisible && assetLine.IsVisible)
            {
                // Keeps the RGB values and replaces only the alpha; for example, an alpha of 0.5
                // becomes byte 127.
                assetLine.Line.color = new Color32(assetLine.Line.color.r, assetLine.Line.color.g, assetLine.Line.color.b, (byte)(alpha * 255));
                assetLine.Line.material = _material;
                assetLine.Line.textureScale = 10;
                assetLine.Line.texture = Texture;
                assetLine.Line.Draw3D();

                // Runs only on the first update in which lines are visible. Its listeners then
                // keep IsVisible and the VectorObject3D enabled state matched to camera
                // visibility, starting from the renderer's current isVisible.
                if (!_visibilityAdded)
                {
                    var gameObjectLine = assetLine.Line.rectTransform.gameObject;
                    Visibility visibility = gameObjectLine.AddComponent<Visibility>();
                    var vectorObject = gameObjectLine.GetComponent<VectorObject3D>();
                    visibility.m_OnBecameVisible.AddListener(new UnityEngine.Events.UnityAction(() => vectorObject.enabled = assetLine.IsVisible = true));
                    visibility.m_OnBecameInvisible.AddListener(new UnityEngine.Events.UnityAction(() => vectorObject.enabled = assetLine.IsVisible = false));
                    var lineRenderer = gameObjectLine.GetComponent<Renderer>();
                    vectorObject.enabled = assetLine.IsVisible = lineRenderer.isVisible;
                }
            }
        }

        if (!_visibilityAdded && isVisible) _visibilityAdded = true;
    }

    public void StartFading(bool visible)
    {
        if (_isActive != visible)
        {
            _isActive = true;
            _material = TransitionLineMaterial;
        }
    }


    public void CompleteFading(bool visible)
    {
        _isActive = visible;
        _material = LineMaterial;
    }
}
