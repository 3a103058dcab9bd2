/*
 * Text node for an artist that fills its name, city and genre labels and swaps its icon UVs when
 * the artist is consulted. It also shows or hides its icon, labels and colliders according to the
 * current page. A page change runs in two steps: OnEnteringPage moves an icon whose visibility
 * will change onto the transition material and disables the colliders, then OnEnteredPage stores
 * the page and settles the renderer, billboard and colliders. The stored page also drives the
 * label fade.
 */
using UnityEngine;
using TMPro;
using Silphid.Showzup;
using UniRx;

public class ArtistNode : TextNode
{
    public TextMeshPro CityText;
    public TextMeshPro GenreText;
    public Gradator CityGradator;
    public Gradator GenreGradator;

    public Artist Artist => (Artist) Entity;

    public Gradator FadeGradator;

    public Material IconMaterial;
    public Material TransitionIconMaterial;
    public Color EmergentNameTextColor;
    private IView _page;
    private MeshRenderer _renderer;
    private MeshFilter _meshFilter;

    internal void Start()
    {
        _renderer = GetComponent<MeshRenderer>();
        _meshFilter = GetComponent<MeshFilter>();

        NameText.text = this.Artist.Name;
        CityText.text = this.Artist.City.Name;
        GenreText.text = this.Artist.Genre.Name;

        if (this.Artist.Type == ArtistType.Emergent)
            NameText.color = EmergentNameTextColor;

        SetTextCollider(NameText, CityText, GenreText);

        // AddTo ties the subscription to this object's lifetime, and each change in consulted
        // state rewrites the icon UVs.
        this.Artist.IsConsulted.Subscribe(UpdateIcon).AddTo(this);
    }

    private void UpdateIcon(bool isConsulted)
    {
        _meshFilter.mesh.uv = NodeIconUVs.GetUVs(Artist.Type, isConsulted);
    }

    protected override void UpdateTextFade(float depthAlpha)
    {
        // Pulls alpha toward 1 as the fade grade drops, keeping the depth alpha at grade 1; for
        // example, depth 0.4 with grade 0.5 gives 0.6 * 0.5 + 0.4 = 0.7.
        depthAlpha = (1 - depthAlpha) * (1 - FadeGradator.Grade.Value) + depthAlpha;

        var group = (_page as IGroupPage)?.Group;
        // Text shows only on a page with no group or whose group is this artist's city or genre.
        // Otherwise the multiplier is 0 and every label is hidden.
        var m = (group == null || group == Artist.City || group == Artist.Genre) ? NameGradator.Grade.Value : 0;

        UpdateTextFade(NameText, depthAlpha * m);
        UpdateTextFade(CityText, depthAlpha * m * GenreGradator.Grade.Value);
        UpdateTextFade(GenreText, depthAlpha * m * CityGradator.Grade.Value);
    }

    private bool IsVisibleForPage(IView page)
    {
        var group = (page as IGroupPage)?.Group;
        return group == null || group == Artist.City || group == Artist.Genre;
    }

    public override void OnEnteringMode(Mode mode)
    {
        base.OnEnteringMode(mode);

        SphereCollider.enabled = false;
    }

    public override void OnEnteredMode(Mode mode)
    {
        base.OnEnteredMode(mode);

        UpdateCollider();
    }

    public override void OnEnteringPage(IView page)
    {
        base.OnEnteringPage(page);

        bool isVisible = IsVisibleForPage(page);
        // The icon is forced on with the transition material only when its visibility flips, so it
        // can fade either way before OnEnteredPage sets the final state.
        if (_renderer.enabled != isVisible)
        {
            _renderer.enabled = true;
            _renderer.material = TransitionIconMaterial;
        }

        SphereCollider.enabled = false;
        BoxCollider.enabled = false;
    }

    public override void OnEnteredPage(IView page)
    {
        base.OnEnteredPage(page);

        _page = page;
        UpdateRenderer();

        UpdateCollider();
    }

    private void UpdateRenderer()
    {
        bool isVisible = IsVisibleForPage(_page);
        _renderer.enabled = isVisible;
        _renderer.material = IconMaterial;
        Billboard.enabled = isVisible;

    }

    private void UpdateCollider()
    {
        // Colliders are enabled only on a group page that includes this artist; on a page with no
        // group, the icon shows but the colliders stay off.
        bool isEnabled = IsVisibleForPage(_page) && _page is IGroupPage;
        SphereCollider.enabled = isEnabled;
        BoxCollider.enabled = isEnabled;
    }
}
