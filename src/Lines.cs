/*
 * Draws one Vectrosity line through a group's artist nodes as a random walk of two-point segments.
 * UpdateLayout builds the line and chooses the artist pairs only on its first call. Every later
 * call only reloads the endpoints from each node's position for the group's mode. Update runs
 * every frame: it hides the line or sets its alpha from two gradators and redraws it. StartFading
 * and CompleteFading switch the material and the active flag that Update reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Silphid.Extensions;
using UnityEngine;
using Vectrosity;

public class Lines : MonoBehaviour
{
    /// <summary>
    /// Created once and never rebuilt, so later groups reuse the first group's pairs.
    /// </summary>
    private VectorLine _line;
    /// <summary>
    /// Flat list in which each consecutive pair of artists is one segment's endpoints; an artist
    /// can occur many times.
    /// </summary>
    private List<Artist> _artistPairs;
    private List<Vector3> _points;
    private Material _material;

    private bool _isActive = true;
    public int Thickness = 1;
    public int ThicknessFactor = 2;
    public int PathsMax = 2;
    public float PathsPerNodeMax = 0.5f;
    public float PathLengthMin = 0.2f;
    public float PathLengthMax = 1f;
    public int LeapMax = 3;
    public Gradator ModeGradator;
    public Gradator LineGradator;
    public Material LineMaterial;
    public Material TransitionLineMaterial;
    public Texture2D Texture;
    /// <summary>
    /// The fixed seed makes the walk repeat from run to run for the same call order.
    /// </summary>
    private static readonly System.Random s_random = new System.Random(123);

    [UsedImplicitly]
    private void Start() => _material = LineMaterial;

    /// <summary>
    /// The mode comes from the group's type on each call, but the pairs do not.
    /// </summary>
    public void UpdateLayout(Group group)
    {
        var mode = group is Genre
            ? Mode.Genre
            : Mode.City;

        if (_line == null)
        {
            _line           = new VectorLine(mode.Name + "Line", new Vector3[0].ToList(), 0f);
            _artistPairs    = GetArtistPairsForGroup(group.Artists, mode);
            // Sized to match the pairs, so UpdatePoints can write by index.
            _points         = _artistPairs.Select(a => Vector3.zero).ToList();
        }

        UpdatePoints(mode);
        _line.lineWidth = Thickness * ThicknessFactor;
        _line.material  = LineMaterial;
        _line.points3   = _points;
    }

    /// <summary>
    /// Entry i of _points follows entry i of _artistPairs, so the two lists must keep the same
    /// length.
    /// </summary>
    private void UpdatePoints(Mode mode)
        => _artistPairs.ForEach((i, artist) => _points[i] = artist.Node.Positions[mode.Id]);

    private List<Artist> GetArtistPairsForGroup(
        IEnumerable<Artist> artists,
        Mode                mode)
    {
        // Sorting by x in the current mode makes neighbouring indices close on screen, so short
        // leaps give short segments.
        var artistPairs = artists
            .OrderBy(artist => artist.Node.Positions[mode.Id].x)
            .ToList();

        return GetIndices(artistPairs.Count)
            .Select(i => artistPairs[i])
            .ToList();
    }

    private IEnumerable<int> GetIndices(int count)
    {
        // The walk continues from the previous end across paths; start is not reset between them.
        var start = s_random.Next(count);
        // Random.Next excludes its upper bound, so with PathsMax at 2 this draw is always 1.
        var paths = s_random.Next(1, PathsMax)
            .Maximum((count * PathsPerNodeMax).RoundToInt());

        for (var i = 0; i < paths; i++)
        {
            var length = s_random.Next(
                (count * PathLengthMin).RoundToInt().Minimum(1),
                (count * PathLengthMax).RoundToInt().Minimum(1));

            for (var j = 0; j < length; j++)
            {
                // With LeapMax at 3 the leap is 1 or 2. For example, from index 3, leaps of 1 then
                // 2 yield 3,4 and 4,6.
                var leap = s_random.Next(1, LeapMax);
                var end  = (start + leap).Wrap(count);

                yield return start;
                yield return end;

                start = end;
            }
        }
    }

    internal void Update()
    {
        if (_line == null)
            return;

        var opacity  = ModeGradator.Grade.Value * LineGradator.Grade.Value;
        // The line counts as inactive even while fading if opacity is near zero, so nothing is
        // drawn.
        var isActive = _isActive && !opacity.IsAlmostZero();
        _line.active = isActive;
        
        if (!isActive)
            return;

        // Keeps the RGB and replaces only the alpha; an opacity of 0.5 truncates to 127.
        _line.color     = new Color32(_line.color.r, _line.color.g, _line.color.b, (byte) (opacity * 255));
        _line.material  = _material;
        _line.textureScale = 10;
        _line.texture   = Texture;
        _line.Draw3D();
    }

    public void StartFading(bool visible)
    {
        // If already in the requested state, this does nothing and the normal material stays.
        if (_isActive == visible)
            return;

        // Stays active for a fade-out too, so the line is drawn until CompleteFading sets the
        // final state.
        _isActive = true;
        _material = TransitionLineMaterial;
    }

    public void CompleteFading(bool visible)
    {
        _isActive = visible;
        _material = LineMaterial;
    }
}
