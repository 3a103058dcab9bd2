/*
 * First-level menu group whose children are second-level groups. All of them share one toggle
 * group, so at most one child is on at a time.
 */
using System.Linq;
using UniRx;
using UnityEngine.UI;
using Elmevex.Attributes;
using Silphid.Sequencit;
using Silphid.Showzup;

[ViewSize(320, 60)]
[Asset("res://Views/ArtistMenu/ArtistMenuItemGroupFirstLevelView")]
public class ArtistMenuItemGroupFirstLevelView : ArtistMenuItemGroupView<ArtistMenuItemGroupFirstLevel>
{
    public ToggleGroup ToggleGroup;

    public override IObservable<Unit> Load()
    {
        // Switching this group off also switches off every child toggle in the group, so no child
        // stays selected under a closed parent.
        Toggle.OnToggleAsObservable()
            .Where(toggled => !toggled)
            .Subscribe(t => { ToggleGroup.SetAllTogglesOff(); })
            .AddTo(this);

        return base.Load();
    }

    /// <summary>
    /// The cast expects every presented child view to be a second-level group view. Each one joins
    /// the shared toggle group as it is presented.
    /// </summary>
    protected override IObservable<IView> LoadChildren()
        => ListControl.Present(ViewModel.Childrens.Cast<ArtistMenuItemGroupSecondLevel>())
            .Do(view => ((ArtistMenuItemGroupSecondLevelView)view).Toggle.group = ToggleGroup);
}
