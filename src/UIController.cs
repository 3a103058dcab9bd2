/*
 * Fades the back button and the main panel in and out as the navigation presenter moves between
 * targets. It also wires the back, origin and mode controls to the navigation presenter and the
 * node system. Going back works from the button or the Escape key, but only while the navigation
 * input layer is enabled and the presenter can pop. A mode change from any view other than a
 * GalaxyPage first pops to the root and then retries.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Silphid.Extensions;
using Silphid.Showzup;
using Silphid.Sequencit;
using Silphid.Sequencit.Input;
using TMPro;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Component = UnityEngine.Component;

public class UIController : MonoBehaviour
{
    #region Injection

    [Inject] internal IOrbitCameraController OrbitCameraController;
    [Inject] internal INodeSystem _nodeSystem;
    [Inject] internal INavigationPresenter _navigationPresenter;
    [Inject(Id = "Navigation")] internal IInputLayer _navigationInputLayer;
	
    #endregion
	
    public Button BackButton;
    public Button OriginButton;
    public Toggle CityButton;
    public Toggle GenreButton;
    public Toggle ChronoButton;
    public TextMeshProUGUI CityButtonLabel;
    public TextMeshProUGUI GenreButtonLabel;
    public TextMeshProUGUI ChronoButtonLabel;
    public CanvasGroup PanelGroup;
    public CanvasGroup BackButtonGroup;
    Dictionary<Mode, TextMeshProUGUI> _labelPerMode;
    public Color DefaultLabelColor;
    public Color SelectedLabelColor;
    /// <summary>
    /// Holds the running panel fade so that a new fade can cancel it first. It starts empty so the
    /// first Dispose does nothing.
    /// </summary>
    IDisposable GroupTweenDisposable = Disposable.Empty;

    [Inject]
    internal void PostInject()
    {
        _labelPerMode = new Dictionary<Mode, TextMeshProUGUI>
        {
            {Mode.City, CityButtonLabel},
            {Mode.Genre, GenreButtonLabel},
            {Mode.Chrono, ChronoButtonLabel}
        };
        // Both groups start transparent, and the navigation subscriptions below fade them in.
        PanelGroup.alpha = BackButtonGroup.alpha = 0;

        _navigationPresenter.Navigation.Subscribe(n =>
        {
            var uiInfo = n.Target as IUIInfo;
            // A target without IUIInfo always shows the back button.
            var visible = uiInfo == null || uiInfo.IsBackButtonVisible;
            BackButtonGroup.blocksRaycasts = BackButtonGroup.interactable = visible;
            DOTween.To(() => BackButtonGroup.alpha, x => BackButtonGroup.alpha = x, visible ? 1f : 0f, 1f);
        });

        // BACK BUTTON
        this.UpdateAsObservable()
            .CombineLatest(_navigationInputLayer.IsEnabled.CombineLatest(_navigationPresenter.CanPop, (x, y) => x && y),
                (x, y) => y && Input.GetKeyUp(KeyCode.Escape))
            .Where(x => x)
            .Subscribe(x => _navigationPresenter.Pop().SubscribeAndForget());

        // Enabled under the same condition as the Escape check above.
        BackButton.BindTo(_navigationInputLayer.IsEnabled.CombineLatest(_navigationPresenter.CanPop, (x, y) => x && y),
            () => _navigationPresenter.Pop().SubscribeAndForget());
        
        // CHANGE MODE BUTTON
        OriginButton.BindTo(GetCanExecuteForChangeMode(Mode.Origin), () => ChangeMode(Mode.Origin));
        // Each toggle is disabled while its mode is already current, and it reports both on and
        // off changes.
        CityButton.BindTo(GetCanExecuteForChangeMode(Mode.City), (toggled) => NavigationButtonChanged(Mode.City, toggled));
        GenreButton.BindTo(GetCanExecuteForChangeMode(Mode.Genre), (toggled) => NavigationButtonChanged(Mode.Genre, toggled));
        ChronoButton.BindTo(GetCanExecuteForChangeMode(Mode.Chrono), (toggled) => NavigationButtonChanged(Mode.Chrono, toggled));
        
        _navigationPresenter.Navigation.Subscribe(nav =>
        {
            var uiInfo = nav.Target as IUIInfo;
            // Hiding starts when navigation begins, while showing waits for PostNavigation. A
            // target without IUIInfo never hides the panel.
            if (uiInfo == null || uiInfo.IsUIPanelVisible)
                return;
            PanelGroup.interactable = PanelGroup.blocksRaycasts = false;
            // Cancelling the previous fade stops two tweens from fighting over alpha; the new fade
            // starts from the current alpha.
            GroupTweenDisposable.Dispose();
            GroupTweenDisposable = DOTween.To(() => PanelGroup.alpha, x => PanelGroup.alpha = x, 0, nav.Duration).AsDisposable();
        });

        _navigationPresenter.PostNavigation.Subscribe(nav =>
        {
            var uiInfo = nav.Target as IUIInfo;
            if (uiInfo != null && !uiInfo.IsUIPanelVisible)
                return;
            PanelGroup.interactable = PanelGroup.blocksRaycasts = true;
            GroupTweenDisposable.Dispose();
            GroupTweenDisposable = DOTween.To(() => PanelGroup.alpha, x => PanelGroup.alpha = x, 1, nav.Duration).AsDisposable();
        });
        
        // INITIALIZATION
        CityButtonLabel.color = SelectedLabelColor;
        // With the line above, only City's label starts in the selected color.
        GenreButtonLabel.color = DefaultLabelColor;
        ChronoButtonLabel.color = DefaultLabelColor;
    }

    void NavigationButtonChanged(Mode mode, bool toggled)
    {
        // Only City, Genre and Chrono have labels; any other mode throws KeyNotFoundException.
        var label = _labelPerMode[mode];
        if (toggled)
        {
            label.color = SelectedLabelColor;
            ChangeMode(mode);
        }
        else
        {
            // Turning a toggle off only resets its color, because the mode change comes from the
            // toggle that turns on.
            label.color = DefaultLabelColor;
        }
    }

    void ChangeMode(Mode mode)
    {
        // Delay(TimeSpan.Zero) moves the retry onto the scheduler instead of running it inline
        // when the pop completes. After the pop, View should then be the GalaxyPage, which takes
        // the else branch.
        if (!(_navigationPresenter.View.Value is GalaxyPage))
        {
            _navigationPresenter.PopToRoot()
            .Delay(TimeSpan.Zero)
            .DoOnCompleted(() => ChangeMode(mode))
            .SubscribeAndForget();
        }
        else
        {
            // Resets the camera distance over a duration of 1 before switching the node system's
            // mode.
            OrbitCameraController.AnimDistanceTo(GalaxyPage.InitialCameraDistance, 1);
            _nodeSystem.ChangeMode(mode).SubscribeAndForget();
        }
    }

    IObservable<bool> GetCanExecuteForChangeMode(Mode mode)
    {
        // Emits true only when input is enabled and the current mode differs from mode. For
        // example, in City mode the City toggle is disabled while Genre stays enabled.
        return
            _navigationInputLayer.IsEnabled.CombineLatest(_nodeSystem.CurrentMode,
                (canChange, currentMode) => canChange && currentMode != mode);
    }
}
