/*
 * Text node for a city or genre group that places its label below the node by Radius and hands
 * line layout and line fading to Lines. Its colliders are enabled only on the galaxy page while
 * the entered mode equals the node's own Mode. Page changes run in two steps: colliders are
 * disabled while entering, then lines and the billboard are settled once the page has been
 * entered.
 */
using UnityEngine;
using TMPro;
using Silphid.Showzup;

public class GroupNode : TextNode
{
    private IView _page;

    public Group Group => (Group) Entity;

    public float Radius { get; set; }

    public float CameraDistance { get; set; }

    public Lines Lines;
    public TextMeshPro EmphasizedNameText;

    public Mode Mode { get; set; }

    internal void Start()
    {
        KeepNormalOrEmphasizedText();

        this.NameText.text = this.Group.Name;

        var textTransform = this.NameText.transform;
        textTransform.localPosition = textTransform.localPosition + Vector3.down * this.Radius;

        SetTextCollider(NameText);
    }

    private void KeepNormalOrEmphasizedText()
    {
        // An audition city keeps the emphasized label and destroys the normal one, while any other
        // group destroys the emphasized label if there is one. This runs before the name is
        // assigned, so the kept label is the one that receives the name.
        if ((Group as City)?.IsAudition ?? false)
        {
            Destroy(NameText.gameObject);
            NameText = EmphasizedNameText;
        }
        else if (EmphasizedNameText != null)
            Destroy(EmphasizedNameText.gameObject);
    }

    public override void UpdateLayout()
    {
        this.Lines.UpdateLayout(this.Group);
    }

    protected override void UpdateTextFade(float depthAlpha)
    {
        UpdateTextFade(NameText, depthAlpha * NameGradator.Grade.Value * GroupGradator.Grade.Value);
    }

    private bool IsVisibleForPage(IView page)
    {
        var group = (page as IGroupPage)?.Group;
        return group == null || group == Group;
    }

    public override void OnEnteringMode(Mode mode)
    {
        base.OnEnteringMode(mode);

        this.SphereCollider.enabled = false;
        this.BoxCollider.enabled = false;
    }

    public override void OnEnteredMode(Mode mode)
    {
        base.OnEnteredMode(mode);
        _mode = mode;
        UpdateCollider();
    }

    private Mode _mode;

    public override void OnEnteringPage(IView page)
    {
        base.OnEnteringPage(page);

        var isVisible = IsVisibleForPage(page);
        this.Lines.StartFading(isVisible);
        Billboard.enabled = true;

        this.SphereCollider.enabled = false;
        this.BoxCollider.enabled = false;
    }

    public override void OnEnteredPage(IView page)
    {
        base.OnEnteredPage(page);

        _page = page;
        var isVisible = IsVisibleForPage(page);
        this.Lines.CompleteFading(isVisible);

        Billboard.enabled = isVisible;

        UpdateCollider();
    }

    void UpdateCollider()
    {
        // Uses only the page and mode stored by the entered callbacks, so the result reflects
        // completed transitions, not ones still in progress.
        var isEnabled = _page is GalaxyPage && _mode == Mode;
        SphereCollider.enabled = isEnabled;
        BoxCollider.enabled = isEnabled;
    }
}
