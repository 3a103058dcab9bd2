/*
 * Second-level menu group view that shows how many child items it has and restyles itself when
 * toggled. The count label is bound once at load. Later toggles change the counter colour and hide
 * the separator while the group is open.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Elmevex.Attributes;
using Silphid.Sequencit;
using Silphid.Showzup;
using Silphid.Showzup.TextMeshPro;
using System;
using System.Linq;
using System.Text;

[ViewSize(320, 55)]
[Asset("res://Views/ArtistMenu/ArtistMenuItemGroupSecondLevelView")]
public class ArtistMenuItemGroupSecondLevelView : ArtistMenuItemGroupView<ArtistMenuItemGroupSecondLevel>
{
    public TextMeshProUGUI Counter;
    public Color CounterNotToggled;
    public Color CounterToggled;
    public GameObject Separator;

    public override IObservable<Unit> Load()
    {
        Toggle.OnToggleAsObservable()
            .Subscribe(OnToggled)
            .AddTo(this);

        this.Bind(Counter, GetCount());

        return base.Load();
    }

    protected override IObservable<IView> LoadChildren()
        => ListControl.Present(ViewModel.Childrens.Cast<ArtistMenuItem>());

    /// <summary>
    /// Builds the label as (count artiste) or (count artistes). For example, 0 and 1 take the
    /// singular, and 3 gives (3 artistes).
    /// </summary>
    private string GetCount()
    {
        var sb = new StringBuilder();
        sb.Append("(");
        sb.Append(ViewModel.Childrens.Count);
        sb.Append(" ");
        sb.Append(ViewModel.Childrens.Count < 2 ? "artiste)" : "artistes)");
        return sb.ToString();
    }

    void OnToggled(bool toggled)
    {
        Counter.color = toggled ? CounterToggled : CounterNotToggled;
        // The separator is optional. When it is set, it is hidden while the toggle is on and shown
        // when it is off.
        if (Separator != null)
            Separator.SetActive(!toggled);
    }
}
