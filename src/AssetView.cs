/*
 * Simple row for one asset: shows its title, loads its icon sprite in the background, and opens a
 * video page for the asset through ShowPlayer.
 */
using Elmevex.Attributes;
using Silphid.Extensions;
using Silphid.Loadzup;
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

[ViewSize(600, 50), Asset("res://Views/AssetView", "Simple")]
public class AssetView : View<Asset>, ILoadable
{
    [Inject]
    internal INavigationPresenter _navigationPresenter;

    [Inject]
    internal ILoader _loader;

    [Inject(Id = "Navigation")]
    internal IInputLayer _navigationInputLayer;

    public TMPro.TextMeshProUGUI TitleText;
    public Image Image;

    public IObservable<Unit> Load()
    {
        Image.enabled = false;
        TitleText.text = ViewModel.Title;

        // The image stays hidden until the sprite arrives. A failed load ends quietly and leaves
        // it hidden. Load returns at once without waiting for the icon.
        _loader.Load<Sprite>(ViewModel.IconUrl)
            .Catch<Sprite, System.Exception>(ex => Observable.Empty<Sprite>())
            .AutoDetach()
            .Do(sprite =>
            {
                Image.sprite = sprite;
                Image.enabled = true;
            }).Subscribe();

        return Observable.ReturnUnit();
    }

    public void ShowPlayer()
    {
        // Does nothing while navigation input is disabled or the presenter reports it cannot
        // present.
        if (!_navigationInputLayer.IsEnabled.Value || !_navigationPresenter.CanPresent.Value)
            return;

        _navigationPresenter.Present(new VideoPageVM(ViewModel)).SubscribeAndForget();
    }
}
