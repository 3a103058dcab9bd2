/*
 * Wires the running app through reactive subscriptions set up in its constructor: a selected node
 * becomes a presented page, entering or leaving the artist menu changes screen rotation,
 * navigation loading shows an overlay, and page views, mode changes and app pauses reach
 * analytics. At startup it loads the model into the node system, closes the first-loading overlay,
 * switches to City mode, then presents the galaxy or the tutorial.
 */
using System;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using Silphid.Extensions;
using Silphid.Sequencit;
using Silphid.Showzup;
using Zenject;
using App;
using Debug = UnityEngine.Debug;
using UniRx;

public class Application : CoreApplication
{
    /// <summary>
    /// Field injection runs after the constructor, so this collection and the analytics fields are
    /// used only later, in callbacks and LoadRootViewModel.
    /// </summary>
    [Inject(Id = "FirstLoading")] private CompositeDisposable _firstLoading;
    private readonly IModelLoader _modelLoader;
    private readonly INodeSystem _nodeSystem;
    private readonly INavigationPresenter _navigationPresenter;
    private readonly ILoadingController _loadingController;
    private readonly ITutorialService _tutorialService;
    private readonly IMenuService _menuService;
    
    [Inject] internal IWebViewAnalytics Analytics;
    [Inject] internal IGoogleAnalytics GoogleAnalytics;
    public new Model RootViewModel => (Model) base.RootViewModel;

    public Application(
        IModelLoader modelLoader,
        INodeSystem nodeSystem,
        INodeSelection nodeSelection,
        INavigationPresenter navigationPresenter,
        ILoadingController loadingController,
        ITutorialService tutorialService,
        IMenuService menuService   )
    {
        _modelLoader = modelLoader;
        _nodeSystem = nodeSystem;
        _navigationPresenter = navigationPresenter;
        _loadingController = loadingController;
        _tutorialService = tutorialService;
        _menuService = menuService;
        nodeSelection.SelectedNode
            .Subscribe(PresentNode);

        _navigationPresenter.PostNavigation.To<ArtistPage>().Subscribe(x => x.View.ViewModel.IsConsulted.Value = true);
        _navigationPresenter.PostNavigation.To<VideoPage>().Subscribe(viewNav => viewNav.View.Asset.IsConsulted.Value = true);
        _navigationPresenter.Navigation.To<ArtistMenuPage>().Subscribe(a =>
        {
            // Landscape rotation is turned off and portrait forced, upside down if the device is
            // held so; one Update frame later AutoRotation returns, now limited to portrait.
            Screen.autorotateToLandscapeLeft = Screen.autorotateToLandscapeRight = false;
            Screen.orientation = Input.deviceOrientation == DeviceOrientation.PortraitUpsideDown
                ? ScreenOrientation.PortraitUpsideDown
                : ScreenOrientation.Portrait;
            UniRx.Observable.NextFrame(FrameCountType.Update).SubscribeAndForget(x => Screen.orientation = ScreenOrientation.AutoRotation);
        });
        _navigationPresenter.Navigation.From<ArtistMenuPage>().Subscribe(a =>
        {
            Screen.autorotateToLandscapeLeft = Screen.autorotateToLandscapeRight = true;
            // The two enums share values 1 to 4, so LandscapeLeft (3) casts to the same screen
            // orientation; face up and face down, above LandscapeRight, fall back to Portrait.
            Screen.orientation = Input.deviceOrientation > DeviceOrientation.LandscapeRight ? ScreenOrientation.Portrait : (ScreenOrientation)Input.deviceOrientation;
            UniRx.Observable.NextFrame(FrameCountType.Update).SubscribeAndForget(x => Screen.orientation = ScreenOrientation.AutoRotation);
        });

        // Holds the overlay shown while navigation loads; false disposes it, and the initial Empty
        // handle makes a first false harmless.
        IDisposable loading = Disposable.Empty;
        _navigationPresenter.IsLoading
            .Subscribe(x=>
            {
                if(x)
                    loading = _loadingController.Show(false, false);
                else
                    loading.Dispose();
            });

        // Skip(1) ignores the value current at subscription, so only a later change to true, when
        // the tutorial ends, replaces all history with the galaxy.
        _tutorialService.IsTutorialCompleted.Skip(1).WhereTrue().SubscribeAndForget(completed =>
        {
            _navigationPresenter.Present(new Galaxy(_menuService), new Options()
            {
                PushMode = PushMode.ClearAll
            }).SubscribeAndForget();
        });

        _nodeSystem.CurrentMode
            .Skip(1)
            .Subscribe(x =>
            {
                Analytics.ViewEvent(x.Name);
                this.GoogleAnalytics.ViewEvent(x.Name);
            });
        

        _navigationPresenter.PostNavigation.Subscribe(nav =>
        {
            if (nav.Target is IAnalyticsPage page)
            {
                Analytics.ViewEvent(page.AnalyticsName);
                this.GoogleAnalytics.ViewEvent(page.AnalyticsName);
            }
        });

        UniRx.Observable.EveryApplicationPause().Subscribe(OnApplicationPause);
        AppDomain.CurrentDomain.UnhandledException += ExceptionHandler;
    }

    private void PresentNode(Node node)
    {
        // The artist's group follows the mode: its city's artists in City mode, its genre's in
        // Genre mode, none otherwise; non-artist entities are presented without this.
        var mode = _nodeSystem.CurrentMode.Value;
        var artist = node.Entity as Artist;
        artist?.SetCurrentArtistGroup(mode == Mode.City
            ? artist.City.Artists
            : mode == Mode.Genre
                ? artist.Genre.Artists
                : null);
        
        _navigationPresenter.Present(node.Entity).SubscribeAndForget();
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            Analytics.OnExitForeground();
        }
        else
        {
            Analytics.OnEnterForeground();
        }
    }

    protected override IObservable<object> LoadRootViewModel()
    {
        // InitialLoad adds to the same FirstLoading collection, so disposing it once the node
        // system has loaded closes both overlays and starts the initial fade; the error path
        // disposes it too so a failed load leaves no overlay.
        _firstLoading.Add(_loadingController.Show(false, false));
        return _modelLoader.Load().ContinueWith(model => _nodeSystem.Load(model)
                .Do(_ => _firstLoading.Dispose())
                .Then(() => _nodeSystem.ChangeMode(Mode.City))
                .Select(_ => (object) model))
            .DoOnError(_ => _firstLoading.Dispose());
    }

    protected override void OnStartupCompleted()
    {
        // Casting to object gives both branches a common type.
        var nav = _tutorialService.IsTutorialCompleted.Value ? (object)new Galaxy(_menuService) : new Tutorial(_tutorialService);
        _navigationPresenter.Present(nav).SubscribeAndForget();
    }

    #region Global Exception

    void ExceptionHandler(object sender, UnhandledExceptionEventArgs args)
    {
        var e = (Exception) args.ExceptionObject;
        Console.WriteLine("Exception: " + e.Message);
        Console.WriteLine(e.StackTrace);
        Debug.LogError("Exception: " + e.Message);
        Debug.LogError(e.StackTrace);
    }

    #endregion
}
