/*
 * Menu entry for one artist. Load binds the artist's name and icon and wires the button. A click,
 * if allowed, marks the artist as opened from the menu, sets its current group, then presents the
 * artist.
 */
using Elmevex.Attributes;
using Silphid.Showzup;
using Silphid.Showzup.TextMeshPro;
using Silphid.Showzup.UnityUI;
using Silphid.Showzup.UnityUI.Transitions;
using Silphid.Sequencit;
using Silphid.Sequencit.Input;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

[ViewSize(320, 55), Asset("res://Views/ArtistMenu/ArtistMenuItemView")]
public class ArtistMenuItemView : View<ArtistMenuItem>, ILoadable
{
    [Inject] INavigationPresenter _navigationPresenter;
    [Inject(Id = "Menu")]
    internal IInputLayer _menuInputLayer;

    public TMPro.TextMeshProUGUI Name;
    public Image Icon;
    public Button Button;

    public IObservable<Unit> Load()
    {
        Button
            .OnClickAsObservable()
            .Subscribe(_ =>
                {
                    // Clicks do nothing while the menu input layer is disabled or the presenter
                    // reports it cannot present.
                    if (!_menuInputLayer.IsEnabled.Value || !_navigationPresenter.CanPresent.Value)
                        return;

                    ViewModel.Artist.PageLoadedFromArtistMenu = true;
                    ViewModel.Artist.SetCurrentArtistGroup(ViewModel.ArtistGroup);
                    _navigationPresenter.Present(ViewModel.Artist).SubscribeAndForget();
                })
            .AddTo(this);

        this.Bind(Name, ViewModel.Artist.Name);

        SetIcon();

        return Observable.ReturnUnit();
    }

    private void SetIcon()
    {
        // Emergent artists get no icon; every other type binds the icon from its type's IconUri.
        if (ViewModel.Artist.Type == ArtistType.Emergent)
        {
            Icon.enabled = false;
            return;
        }

        Bind(Icon, ViewModel.Artist.Type.IconUri);
    }
}
