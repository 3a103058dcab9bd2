/*
 * Builds a 3D graph of city, genre, artist and dated asset nodes from a loaded model and animates
 * it between display modes. PostInject wires page navigation to gradator fades, node activation
 * and mode-change handlers. ChangeMode runs a sequence that raises will-change, changing and
 * did-change events, tweens a shared transition value from 0 to 1 and then commits the mode. Load
 * must follow injection: it creates the nodes, recomputes per-mode positions whenever layout
 * settings change, and blends each active node between its previous-mode and next-mode positions.
 * Mode changes are refused until the frame after Load and while another change is running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Silphid.Extensions;
using Silphid.Loadzup;
using Silphid.Sequencit;
using Silphid.Sequencit.Input;
using Silphid.Showzup;
using Zenject;
using ILoader = Silphid.Loadzup.ILoader;

#pragma warning disable 649

public class NodeSystem : MonoBehaviour, INodeSystem, IModeService, IChronoSystem
{
    #region Injected

    [Inject] internal INavigationPresenter _navigationPresenter;
    [Inject] internal ILoader _loader;
    
    [Inject] internal ICameraController CameraController;
    [Inject] internal IOrbitCameraController OrbitCameraController;

    [Inject] internal IChronoInput ChronoInput;
    [Inject] internal IOrbitInput OrbitInput;
    
    /// <summary>
    /// Disabled for as long as a page navigation or a mode change is in progress.
    /// </summary>
    [Inject(Id = "Navigation")] internal IInputLayer _navigationInputLayer;

    #endregion

    #region Inspector

    public Radii _radii;
    public Durations _durations;
    public RadiusSliders _radiusSliders;
    public GroupSettings _groupSettings;
    public Gradators _gradators;
    public NodeTemplates _nodeTemplates;
    public Materials _materials;
    public AssetLines AssetLines;
    public float SphereLayoutMargin = 0.25f;
    public NavigationControl ChronoNavigationControl;

    #endregion

    #region Fields

    /// <summary>
    /// Text materials are faded through this color property; icon and line materials use the one
    /// below.
    /// </summary>
    private const string _textMaterialPropertyName = "_FaceColor";
    private const string _nodeMaterialPropertyName = "_TintColor";

    private Model _model;
    
    /// <summary>
    /// The artist list also holds the city and genre group nodes, so this covers every node created
    /// in InitNodes.
    /// </summary>
    private IEnumerable<Node> AllNodes => _artistNodes.Concat(_assetNodes);
    /// <summary>
    /// Nodes deactivated for a zero-intensity page or for the inactive mode drop out of this, so
    /// UpdatePositions and the per-node layout pass skip them.
    /// </summary>
    private IEnumerable<Node> ActiveNodes => AllNodes.Where(x => x.gameObject.activeSelf);

    /// <summary>
    /// City, genre and artist nodes shown in the orbit modes; _assetNodes holds the nodes shown in
    /// Chrono mode.
    /// </summary>
    private readonly List<Node> _artistNodes = new List<Node>();
    private readonly List<Node> _assetNodes = new List<Node>();

    /// <summary>
    /// Positions are blended from _previousMode to _nextMode by _transition (0 to 1); starting at 1
    /// with both at Origin leaves nodes at their Origin positions.
    /// </summary>
    private Mode _previousMode = Mode.Origin;
    private readonly ReactiveProperty<Mode> _currentMode = new ReactiveProperty<Mode>(Mode.Origin);
    private readonly ReactiveProperty<Mode> _nextMode = new ReactiveProperty<Mode>(Mode.Origin);
    private readonly FloatReactiveProperty _transition = new FloatReactiveProperty(1f);
    
    /// <summary>
    /// Stays false until the frame after Load, and is set back to false for the length of each
    /// ChangeMode sequence.
    /// </summary>
    private readonly ReactiveProperty<bool> _canChangeMode = new ReactiveProperty<bool>(false);
    private readonly Subject<Unit> _layoutChanged = new Subject<Unit>();
    private readonly Subject<Unit> _positionsChanged = new Subject<Unit>();

    private readonly Subject<ModeChange> _modeWillChangeSubject = new Subject<ModeChange>();
    private readonly Subject<ModeChange> _modeChangingSubject = new Subject<ModeChange>();
    private readonly Subject<ModeChange> _modeDidChangeSubject = new Subject<ModeChange>();

    #endregion

    #region Construction

    /// <summary>
    /// The public properties are read-only views over the private reactive fields, so only this
    /// class can set the mode or the lock.
    /// </summary>
    public NodeSystem()
    {
        CurrentMode = _currentMode.ToReadOnlyReactiveProperty();
        CanChangeMode = _canChangeMode.ToReadOnlyReactiveProperty();
    }

    [Inject]
    internal void PostInject()
    {
        // Starts fully graded toward the galaxy look; the Galaxy-to-group navigations below move
        // this between 0 and 1.
        _gradators.Transition.GradeTo(1f);

        // Holds the handle from the last Disable call; each IsNavigating value disposes it first,
        // so the layer stays disabled exactly while navigating is true.
        IDisposable inputGateDisabling = null;
        _navigationPresenter.IsNavigating.Subscribe(x =>
        {
            inputGateDisabling?.Dispose();

            if (x)
                inputGateDisabling = _navigationInputLayer.Disable("Page navigation");
        });

        // In Chrono mode, leaving the galaxy page presents an empty view on the chrono control
        // over the navigation's duration, and returning to it pops that view.
        _navigationPresenter.Navigation
            .From<GalaxyPage>()
            .Where(_ => _currentMode.Value == Mode.Chrono)
            .Subscribe(viewNav => ChronoNavigationControl.Present(null, new Options {Duration = viewNav.Duration}).SubscribeAndForget());

        _navigationPresenter.Navigation.To<GalaxyPage>()
            .Where(_ => _currentMode.Value == Mode.Chrono)
            .Subscribe(nav => ChronoNavigationControl.Pop().SubscribeAndForget());
        
        // Nodes hear about group and galaxy pages twice: when navigation starts and after it ends.
        _navigationPresenter.Navigation
            .Where(n => n.Target is IGroupPage || n.Target is GalaxyPage)
            .Subscribe(nav => AllNodes.ForEach(x => x.OnEnteringPage(nav.Target)))
            .AddTo(this);

        _navigationPresenter.PostNavigation
            .Where(n => n.Target is IGroupPage || n.Target is GalaxyPage)
            .Subscribe(nav => AllNodes.ForEach(x => x.OnEnteredPage(nav.Target)))
            .AddTo(this);

        // Artist names fade in only once a group page has been reached and fade out as soon as one
        // is left.
        _navigationPresenter.PostNavigation.To<IGroupPage>().Subscribe(_ => AnimFaderTo(_gradators.Artist, 1f, _durations.ArtistNameFade))
            .AddTo(this);

        _navigationPresenter.Navigation.From<IGroupPage>().Subscribe(_ => AnimFaderTo(_gradators.Artist, 0f, _durations.ArtistNameFade))
            .AddTo(this);

        // Nodes learn the target mode when a transition starts (_nextMode) and the committed mode
        // when it ends (_currentMode).
        _nextMode.Subscribe(mode => AllNodes.ForEach(x => x.OnEnteringMode(mode))).AddTo(this);
        _currentMode.Subscribe(mode => AllNodes.ForEach(x => x.OnEnteredMode(mode))).AddTo(this);
        
        _navigationPresenter.Navigation
            .Between<GalaxyPage, IGroupPage>()
            .Subscribe(nav => AnimNavigationGradeTo(_gradators.Transition, 0f, nav.Duration)).AddTo(this);

        _navigationPresenter.Navigation
            .Between<IGroupPage, GalaxyPage>()
            .Subscribe(nav => AnimNavigationGradeTo(_gradators.Transition, 1f, nav.Duration)).AddTo(this);

        // Every navigation fades Fade up; it comes back down afterwards only for targets that say
        // depth fading is off.
        _navigationPresenter.Navigation.Subscribe(nav => AnimNavigationGradeTo(_gradators.Fade, 1f, nav.Duration)).AddTo(this);
        _navigationPresenter.PostNavigation.Subscribe(nav =>
        {
            var fader = nav.Target as IDepthFaderInfo;
            if (fader != null && !fader.IsFadeByDepthEnabled)
                AnimNavigationGradeTo(_gradators.Fade, 0f, nav.Duration);
        }).AddTo(this);

        // Targets that carry node intensities, and allow a change from this source, set the icon,
        // line and current mode's gradators; the mode pick is City for City, Genre for Genre, and
        // Chrono for both Origin and Chrono.
        _navigationPresenter.Navigation.Subscribe(nav =>
        {
            var info =  nav.Target as INodeInfo;
            if(info == null || !info.CanChangeIntensity(nav.Source))
                return;

            AnimNavigationGradeTo(_gradators.Icon, info.IconIntensity, nav.Duration);
            AnimNavigationGradeTo(_currentMode.Value == Mode.City ? _gradators.City : _currentMode.Value == Mode.Genre ? _gradators.Genre : _gradators.Chrono, info.IconIntensity, nav.Duration);
            AnimNavigationGradeTo(_gradators.Line, info.LineIntensity, nav.Duration);
        });

        // Once a target with both intensities near zero is reached, the current mode's node set
        // (assets in Chrono, the artist list otherwise) is deactivated.
        _navigationPresenter.PostNavigation.Subscribe(nav =>
        {
            var info =  nav.Target as INodeInfo;
            if (info == null || !info.CanChangeIntensity(nav.Source))
                return;

            if (!info.IconIntensity.IsAlmostZero() || !info.LineIntensity.IsAlmostZero())
                return;

            var nodes = _currentMode.Value != Mode.Chrono ? _artistNodes : _assetNodes;
            nodes.ForEach(x => x.gameObject.SetActive(false));
        });

        // Mirror of the step above: leaving a node page reactivates the current set unless the
        // target is a node page that keeps intensity unchanged or at zero. For example, a
        // zero-intensity page to a non-node page turns the nodes back on.
        _navigationPresenter.Navigation.Subscribe(nav =>
        {
            var nodeInfo =  nav.Target as INodeInfo;
            if (!(nav.Source is INodeInfo))
                return;

            if (nodeInfo != null && (!nodeInfo.CanChangeIntensity(nav.Source) || nodeInfo.IconIntensity.IsAlmostZero() && nodeInfo.LineIntensity.IsAlmostZero()))
                return;

            var nodes = _currentMode.Value != Mode.Chrono ? _artistNodes : _assetNodes;
            nodes.ForEach(x => x.gameObject.SetActive(true));
        });

        // Camera and input presets join the will-change parallel group, so the sequence waits for
        // them before the line fade.
        ModeWillChange.Where(x => x.Target == Mode.Chrono)
                      .Subscribe(x => OrbitCameraController.AnimToTransitionPreset(_durations.OrbitPreset).In(x.Parallel));

        ModeWillChange.Where(x => x.Source == Mode.Chrono)
                      .Subscribe(x => ChronoInput.AnimToTransitionPreset(_durations.ChronoPreset).In(x.Parallel));

        // Entering Chrono shows assets and moves input to the chrono controls. Artist nodes stay
        // visible until ModeDidChange so they can move and fade during the transition.
        ModeChanging.Where(x => x.Target == Mode.Chrono)
                    .Subscribe(x =>
                    {
                        SetAssetNodesActive(true);
                        SetArtistCollidersEnabled(false);
                        ChronoInput.IsEnabled.Value = true;
                        OrbitInput.IsEnabled.Value = false;
                        
                        CameraController.ChangeToChrono(x.Duration).In(x.Parallel);
                        ChronoNavigationControl.Present(new Chrono()).AsUnitObservable().In(x.Parallel);
                    });

        // Leaving Chrono shows artists again, but orbit input is turned back on only at
        // ModeDidChange below. Changes between two non-Chrono modes run none of these four
        // handlers.
        ModeChanging.Where(x => x.Source == Mode.Chrono)
                    .Subscribe(x =>
                    {
                        SetArtistNodesActive(true);
                        SetAssetCollidersEnabled(false);
                        ChronoInput.IsEnabled.Value = false;
                        
                        CameraController.ChangeToOrbit(x.Duration).In(x.Parallel);
                        ChronoNavigationControl.Pop().AsUnitObservable().In(x.Parallel);
                    });
        
        ModeDidChange.Where(x => x.Target == Mode.Chrono)
                    .Subscribe(x =>
                    {
                        SetArtistNodesActive(false);
                        SetAssetCollidersEnabled(true);
                    });

        ModeDidChange.Where(x => x.Source == Mode.Chrono)
                    .Subscribe(x =>
                    {
                        SetAssetNodesActive(false);
                        SetArtistCollidersEnabled(true);
                        OrbitInput.IsEnabled.Value = true;
                    });
    }

    #endregion

    #region INodeSystem

    public IObservable<ModeChange> ModeWillChange => _modeWillChangeSubject;
    public IObservable<ModeChange> ModeChanging => _modeChangingSubject;
    public IObservable<ModeChange> ModeDidChange => _modeDidChangeSubject;
    public ReadOnlyReactiveProperty<Mode> CurrentMode { get; }
    public ReadOnlyReactiveProperty<bool> CanChangeMode { get; }

    /// <summary>
    /// Returns a completed observable without doing anything while locked, for example when called
    /// mid-transition or before Load's frame has passed.
    /// </summary>
    public IObservable<Unit> ChangeMode(Mode mode)
    {
        if (!_canChangeMode.Value)
            return Observable.ReturnUnit();

        _canChangeMode.Value = false;
        
        var source = _currentMode.Value;
        // The disable handle is released only in the final step of the sequence.
        var inputGateDisabling = _navigationInputLayer.Disable($"Mode navigation ({source} -> {mode})");

        // Steps run in order; each AddParallel step finishes when every animation that subscribers
        // added to its group p has finished.
        return Sequence.Create(s =>
        {
            s.AddParallel(p => _modeWillChangeSubject.OnNext(new ModeChange(source, mode, _durations.Transition, p)));
            s.Add(() => AnimFaderTo(_gradators.Line, 0f, _durations.LineFade).ToObservable(false));
 
            s.AddParallel(p =>
            {
                // _previousMode must be set before _transition is reset, because the reset queues
                // an UpdatePositions that reads it. Setting _nextMode also calls OnEnteringMode on
                // every node.
                _previousMode = _currentMode.Value;
                _nextMode.Value = mode;
                _transition.Value = 0f;

                AnimTransitionToOne(_durations.Transition, Ease.InOutCubic)                          .In(p);
                // Icon fades out for Origin and Chrono and in for City and Genre; each of the
                // three mode gradators ends at 1 only for its own mode.
                AnimFaderTo(_gradators.Icon, mode == Mode.Origin || mode == Mode.Chrono ? 0 : 1, _durations.Transition, Ease.InOutCubic)             .In(p);
                AnimFaderTo(_gradators.City, mode == Mode.City ? 1 : 0, _durations.Transition, Ease.InOutCubic)    .In(p);
                AnimFaderTo(_gradators.Genre, mode == Mode.Genre ? 1 : 0, _durations.Transition, Ease.InOutCubic)  .In(p);
                AnimFaderTo(_gradators.Chrono, mode == Mode.Chrono ? 1 : 0, _durations.Transition, Ease.InOutCubic).In(p);

                // Raised after this class's tweens are in p, so the handlers in PostInject add the
                // camera and chrono-control animations to the same group.
                _modeChangingSubject.OnNext(new ModeChange(source, mode, _durations.Transition, p));
            });
            
            s.Add(() => AnimFaderTo(_gradators.Line, Constants.LineIntensityInGalaxy, _durations.LineFade).ToObservable(false));
             
            s.AddParallel(p =>
            {
                _modeDidChangeSubject.OnNext(new ModeChange(source, mode, _durations.Transition, p));
            });
            
            s.AddAction(() =>
            {
                // Committing _currentMode calls OnEnteredMode on the nodes. Then the lock and the
                // input layer are released.
                _currentMode.Value = mode;
                _canChangeMode.Value = true;
                inputGateDisabling.Dispose();
            });
        });
    }

    /// <summary>
    /// Builds the nodes for the model, then subscribes layout, positions and material alphas to
    /// their settings and gradators.
    /// </summary>
    public IObservable<Unit> Load(Model model)
    {
        _model = model;

        InitUI();
        InitNodes();

        // ReactiveProperty sends its current value on subscribe, so this merge also produces the
        // first layout. Later edits to any listed setting recompute the layout and positions at
        // most once per frame.
        Observable.Merge
        (
            _radii.Galaxy.AsUnitObservable(),
            _radii.City.AsUnitObservable(),
            _radii.Genre.AsUnitObservable(),
            _radii.ChronoLengthPerMonth.AsUnitObservable(),
            _radii.ChronoRadius.AsUnitObservable(),
            _radii.ChronoAngleMin.AsUnitObservable(),
            _radii.ChronoAngleMax.AsUnitObservable(),
            _groupSettings.MinCount.AsUnitObservable(),
            _groupSettings.MaxCount.AsUnitObservable(),
            _groupSettings.MinRadiusRatio.AsUnitObservable()
        )
        .ThrottleOncePerFrame()
        .Subscribe(_ =>
        {
            UpdateLayout();
            _positionsChanged.OnNext(Unit.Default);
        });

        // Each transition tween step asks for a position update; the throttle below folds these
        // into one UpdatePositions per frame.
        _transition.Subscribe(_ => _positionsChanged.OnNext(Unit.Default));
        _positionsChanged.ThrottleOncePerFrame().Subscribe(_ => UpdatePositions());

        // The materials are shared assets, so one grade change fades every node that renders with
        // them.
        _gradators.Icon.Grade.Subscribe(x => SetMaterialAlpha(_materials.Icon, _nodeMaterialPropertyName, x));
        _gradators.Artist.Grade.Subscribe(x => SetMaterialAlpha(_materials.ArtistText, _textMaterialPropertyName, x));
        _gradators.Genre.Grade.Subscribe(x => SetMaterialAlpha(_materials.GenreGroupText, _textMaterialPropertyName, x));
        _gradators.City.Grade.Subscribe(x => SetMaterialAlpha(_materials.CityGroupText, _textMaterialPropertyName, x));
        _gradators.Chrono.Grade.Subscribe(x => SetMaterialAlpha(_materials.AssetIcon, _nodeMaterialPropertyName, x));

        // Transition also writes the tint property of the city and genre text materials, whose
        // face color the City and Genre gradators set.
        _gradators.Transition.Grade.Subscribe(x =>
        {
            SetMaterialAlpha(_materials.TransitionIcon, _nodeMaterialPropertyName, x);
            SetMaterialAlpha(_materials.TransitionLine, _nodeMaterialPropertyName, x);
            SetMaterialAlpha(_materials.CityGroupText, _nodeMaterialPropertyName, x);
            SetMaterialAlpha(_materials.GenreGroupText, _nodeMaterialPropertyName, x);
        });

        // The unlock runs only once the returned observable is subscribed and the next Update
        // frame arrives.
        return Observable.NextFrame(FrameCountType.Update)
                         .Do(_ => _canChangeMode.Value = true);
    }

    #endregion

    #region Init
    /// <summary>
    /// RGB is fixed to white; only alpha carries the grade.
    /// </summary>
    private void SetMaterialAlpha(Material material, string property, float alpha) =>
        material.SetColor(property, new Color(1,1,1,alpha));

    private void InitUI()
    {
        _radii.Galaxy.BindToSlider(_radiusSliders.Galaxy).AddTo(this);
        _radii.City.BindToSlider(_radiusSliders.City).AddTo(this);
        _radii.Genre.BindToSlider(_radiusSliders.Genre).AddTo(this);
    }

    /// <summary>
    /// Templates are destroyed only after all four Create methods have cloned them. Asset nodes
    /// come out inactive, so only the artist list is switched on here.
    /// </summary>
    private void InitNodes()
    {
        CreateCityNodes();
        CreateGenreNodes();
        CreateArtistNodes();
        CreateAssetNodes();

        Destroy(_nodeTemplates.Artist);
        Destroy(_nodeTemplates.City);
        Destroy(_nodeTemplates.Genre);
        Destroy(_nodeTemplates.Asset);

        SetArtistNodesActive(true);
    }
    #endregion

    #region Positions

    /// <summary>
    /// For each active node, _transition picks a point between its positions for _previousMode and
    /// _nextMode; with Origin to City at 0.25, a node sits a quarter of the way toward its City
    /// position.
    /// </summary>
    private void UpdatePositions() => ActiveNodes.ForEach(node => node.transform.localPosition = _transition.Value.Lerp(node.Positions[_previousMode.Id], node.Positions[_nextMode.Value.Id]));

    /// <summary>
    /// The tween starts from the gradator's current grade, so a fade begun mid-way continues from
    /// the visible value.
    /// </summary>
    private Tween AnimFaderTo(Gradator gradator, float alpha, float duration, Ease ease = Ease.Linear) =>
        DOTween.To(() => gradator.Grade.Value, gradator.GradeTo, alpha, duration).SetEase(ease);

    private Tween AnimTransitionToOne(float duration, Ease ease = Ease.Linear) =>
        DOTween.To(() => _transition.Value, x => _transition.Value = x, 1f, duration).SetEase(ease);

    private void AnimNavigationGradeTo(Gradator gradator, float value, float duration) => AnimFaderTo(gradator, value, duration, Ease.Linear);

    #endregion

    #region Nodes
    
    private void SetArtistNodesActive(bool value) => _artistNodes.ForEach(x => x.gameObject.SetActive(value));
    private void SetAssetNodesActive(bool value) => _assetNodes.ForEach(x => x.gameObject.SetActive(value));

    private void SetArtistCollidersEnabled(bool value) => _artistNodes.ForEach(x => x.SetCollidersEnabled(value));
    private void SetAssetCollidersEnabled(bool value) => _assetNodes.ForEach(x => x.SetCollidersEnabled(value));
    
    /// <summary>
    /// Each city clone is set up as a City-mode group node and linked back to its city entity.
    /// </summary>
    private void CreateCityNodes()
    {
        foreach (var city in _model.Cities)
        {
            var cityGameObject = Instantiate(_nodeTemplates.City, transform);
            var node = cityGameObject.GetComponent<GroupNode>();
            
            node.Entity = city;
            node.Mode = Mode.City;

            city.Node = node;

            node.enabled = true;

            _artistNodes.Add(node);
        }
    }

    private void CreateGenreNodes()
    {
        foreach (var genre in _model.Genres)
        {
            var genreGameObject = Instantiate(_nodeTemplates.Genre, transform);
            var node = genreGameObject.GetComponent<GroupNode>();
            
            node.Entity = genre;
            node.Mode = Mode.Genre;

            genre.Node = node;

            node.enabled = true;

            _artistNodes.Add(node);
        }
    }

    /// <summary>
    /// The artist collider radius is taken from Radii.Artist only here, at creation.
    /// </summary>
    private void CreateArtistNodes()
    {
        foreach (var artist in _model.Artists)
        {
            var artistGameObject = Instantiate(_nodeTemplates.Artist, transform);
            var node = artistGameObject.GetComponent<ArtistNode>();
            
            node.Entity = artist;
            node.SphereCollider.radius = _radii.Artist.Value;

            artist.Node = node;

            node.enabled = true;

            _artistNodes.Add(node);
        }
    }
    
    /// <summary>
    /// Asset nodes start inactive and are shown when Chrono mode is entered.
    /// </summary>
    private void CreateAssetNodes()
    {
        foreach (var asset in _model.Assets)
        {
            var assetGameObject = Instantiate(_nodeTemplates.Asset, transform);
            var node = assetGameObject.GetComponent<AssetNode>();

            node.Entity = asset;

            asset.Node = node;

            node.enabled = true;
            node.gameObject.SetActive(false);

            _assetNodes.Add(node);
        }
    }

    /// <summary>
    /// Groups and assets are placed first, then listeners of _layoutChanged are told, then each
    /// active node runs its own layout, and the asset lines are redrawn last.
    /// </summary>
    private void UpdateLayout()
    {
        UpdateCitiesLayout();
        UpdateGenresLayout();
        UpdateAssetsLayout();

        _layoutChanged.OnNext(Unit.Default);
        
        // Needed to trigger silhouette update in case some nodes becomes visilble/invisible after layout change (e.g. when radius changed)
        ActiveNodes.ForEach(x => x.UpdateLayout());
        
        AssetLines.UpdateLayout(_model.Assets);
    }

    /// <summary>
    /// Cities are spread over a sphere of Galaxy radius, in model order.
    /// </summary>
    private void UpdateCitiesLayout()
    {
        var index = 0;
        foreach (var city in _model.Cities)
        {
            var cityPosition = GetPositionOnSphere(index, _model.Cities.Count) * _radii.Galaxy.Value;
            UpdateCityLayout(city, cityPosition);
            index++;
        }
    }

    /// <summary>
    /// Passes the count, the MinCount and MaxCount bounds, and the radius bounds
    /// maxRadius*MinRadiusRatio and maxRadius; with the defaults and City radius 2, these are 1 to
    /// 100 artists and 0.6 to 2 units.
    /// </summary>
    private float GetGroupRadius(float maxRadius, int count) =>
        ((float) count).TransposeClamp(_groupSettings.MinCount.Value, _groupSettings.MaxCount.Value, maxRadius * _groupSettings.MinRadiusRatio.Value, maxRadius);

    /// <summary>
    /// Like GetGroupRadius, but the result scales the group radius; the default ratio paired with
    /// MinCount (3.0) is larger than the one paired with MaxCount (2.0).
    /// </summary>
    private float GetCameraDistance(float baseRadius, int count) =>
         baseRadius * ((float) count).TransposeClamp(_groupSettings.MinCount.Value, _groupSettings.MaxCount.Value, _groupSettings.MinCameraDistanceRatio.Value, _groupSettings.MaxCameraDistanceRatio.Value);

    /// <summary>
    /// Sets the city's group radius, camera distance, collider and its positions for City, Genre
    /// and Chrono modes, then each artist's City position.
    /// </summary>
    private void UpdateCityLayout(City city, Vector3 cityPosition)
    {
        city.GroupNode.Radius = GetGroupRadius(_radii.City.Value, city.Artists.Count);
        city.GroupNode.CameraDistance = GetCameraDistance(city.GroupNode.Radius, city.Artists.Count);
        
        city.GroupNode.SphereCollider.radius = city.GroupNode.Radius;

        city.GroupNode.Positions[Mode.City.Id] = cityPosition;
        // A city group collapses to the origin in Genre mode. Its Chrono entry is first zeroed and
        // then replaced by the fade position on the next line.
        city.GroupNode.Positions[Mode.Genre.Id] = Vector3.zero;
        city.GroupNode.Positions[Mode.Chrono.Id] = Vector3.zero;
        city.GroupNode.Positions[Mode.Chrono.Id] = GetFadePositionForChronoMode(cityPosition);

        var artistsCount = city.Artists.Count;
        city.Artists.ForEach((index, artist) =>
        {
            // Artists lie on a small sphere of the group radius, rotated so its down axis points
            // along the city's direction; a lone artist sits at the city center.
            var localCityPosition = artistsCount < 2 ? Vector3.zero : Quaternion.FromToRotation(Vector3.down, cityPosition) * GetPositionOnSphere(index, city.Artists.Count) * city.GroupNode.Radius;
            artist.Node.Positions[Mode.City.Id] = cityPosition + localCityPosition;
        });
    }

    /// <summary>
    /// Genres get their own galaxy sphere layout, in model order, independent of the cities.
    /// </summary>
    private void UpdateGenresLayout() =>
        _model.Genres.ForEach((index, genre) =>
        {
            var genrePosition = GetPositionOnSphere(index, _model.Genres.Count) * _radii.Galaxy.Value;
            UpdateGenreLayout(genre, genrePosition);
        });

    private void UpdateGenreLayout(Genre genre, Vector3 genrePosition)
    {
        genre.GroupNode.Radius = GetGroupRadius(_radii.Genre.Value, genre.Artists.Count);
        genre.GroupNode.CameraDistance = GetCameraDistance(genre.GroupNode.Radius, genre.Artists.Count);

        genre.GroupNode.SphereCollider.radius = genre.GroupNode.Radius;
        
        // A genre group collapses to the origin in City mode; in Chrono it moves to the fade
        // position.
        genre.GroupNode.Positions[Mode.City.Id] = Vector3.zero;
        genre.GroupNode.Positions[Mode.Genre.Id] = genrePosition;
        genre.GroupNode.Positions[Mode.Chrono.Id] = GetFadePositionForChronoMode(genrePosition);

        var artistsCount = genre.Artists.Count;
        genre.Artists.ForEach((index, artist) =>
        {
            var localGenrePosition = artistsCount < 2 ? Vector3.zero : (Quaternion.FromToRotation(Vector3.down, genrePosition) * GetPositionOnSphere(index, genre.Artists.Count) * genre.GroupNode.Radius);
            var worldGenrePosition = genrePosition + localGenrePosition;
            artist.Node.Positions[Mode.Genre.Id] = worldGenrePosition;
            // An artist's Chrono position is derived from its genre position, not its city
            // position.
            artist.Node.Positions[Mode.Chrono.Id] = GetFadePositionForChronoMode(worldGenrePosition);
        });
    }

    /// <summary>
    /// Shifts a point 10 units along +z, then scales it by (0.75, 0.75, 3); (2, 0, 0) becomes (2,
    /// 0, 10) and then (1.5, 0, 30).
    /// </summary>
    private Vector3 GetFadePositionForChronoMode(Vector3 position) =>
        (position + Vector3.forward * 10f).Multiply(new Vector3(0.75f, 0.75f, 3.0f));

    /// <summary>
    /// Returns a unit vector for item index of count, spread on a golden-angle spiral. Heights are
    /// evenly spaced; the margin offsets the index and pads the count so the first and last points
    /// keep off the poles.
    /// </summary>
    private Vector3 GetPositionOnSphere(int index, int count)
    {
        var i = index + SphereLayoutMargin;
        var N = count + SphereLayoutMargin * 2;
        var inc = 2.0f / N;
        var golden_angle = Mathf.PI * (3.0f - Mathf.Sqrt(5.0f));

        // Heights are symmetric about 0: for count 4 with margin 0.25, N is 4.5 and inc about
        // 0.444, so index 0 gives y of about -0.667 and index 3 about 0.667.
        var y = i * inc - 1.0f + inc * 0.5f;
        // Radius of the horizontal circle at height y, keeping the result at length 1.
        var r = Mathf.Sqrt(1.0f - Mathf.Pow(y, 2));

        var phi = ((i + 1f) % N) * golden_angle;
        var x = Mathf.Cos(phi) * r;
        var z = Mathf.Sin(phi) * r;

        return new Vector3(x, y, z);
    }

    #region Chrono Mode

    /// <summary>
    /// Assets spiral around the z axis in model order, each one turned from the last by an angle
    /// between ChronoAngleMin and ChronoAngleMax chosen by its RandomSeed.
    /// </summary>
    private void UpdateAssetsLayout()
    {
        var angle = 0.0f;
        foreach (var asset in _model.Assets)
        {
            UpdateAssetLayout(asset, angle);
            angle += asset.RandomSeed.Lerp(_radii.ChronoAngleMin.Value, _radii.ChronoAngleMax.Value);
        }
    }

    /// <summary>
    /// In Chrono, an asset sits on a circle of ChronoRadius at a depth set by its date; in the
    /// other modes, the same point is scaled by (0.5, 0.5, 0.75).
    /// </summary>
    private void UpdateAssetLayout(Asset asset, float angle)
    {
        var position = GetAssetPosition(asset.Date.Value, angle);
        var galaxyPosition = position.Multiply(new Vector3(0.5f, 0.5f, 0.75f));

        asset.AssetNode.SphereCollider.radius = _radii.Asset.Value;
        
        asset.AssetNode.Positions[Mode.Origin.Id] = galaxyPosition;
        asset.AssetNode.Positions[Mode.City.Id] = galaxyPosition;
        asset.AssetNode.Positions[Mode.Genre.Id] = galaxyPosition;
        asset.AssetNode.Positions[Mode.Chrono.Id] = position;
    }

    public DateTime MinDate => _model.AssetMinDate;
    public DateTime MaxDate => _model.AssetMaxDate;
    public float MinZ => GetZFromDate(MinDate);
    public float MaxZ => GetZFromDate(MaxDate);
    /// <summary>
    /// Converts the date span to track length at ChronoLengthPerMonth per 30 days; a 365-day span
    /// at 24 per month gives 365 × 24 / 30 = 292.
    /// </summary>
    private float ChronoLength => (float)(_model.AssetMaxDate - _model.AssetMinDate).TotalDays * _radii.ChronoLengthPerMonth.Value / 30;

    /// <summary>
    /// GetZFromDate and GetDateFromZ both pass AssetMaxDate first and AssetMinDate second, so
    /// GetDateFromZ undoes GetZFromDate.
    /// </summary>
    public float GetZFromDate(DateTime date) => date.Ticks.Ratio(_model.AssetMaxDate.Ticks, _model.AssetMinDate.Ticks) * ChronoLength;
    public DateTime GetDateFromZ(float pos) => (pos / ChronoLength).Lerp(_model.AssetMaxDate, _model.AssetMinDate);

    private Vector3 GetAssetPosition(DateTime date, float angle) =>
        new Vector3(Mathf.Cos(angle) * _radii.ChronoRadius.Value, Mathf.Sin(angle) * _radii.ChronoRadius.Value, GetZFromDate(date));

    #endregion

    #endregion
    
    #region Fields

    /// <summary>
    /// Reactive so that inspector and slider edits to the listed radii relayout live; Artist is
    /// read only when nodes are created.
    /// </summary>
    [Serializable]
    public class Radii
    {
        public FloatReactiveProperty Galaxy = new FloatReactiveProperty(5f);
        public FloatReactiveProperty City = new FloatReactiveProperty(2f);
        public FloatReactiveProperty Genre = new FloatReactiveProperty(1.5f);
        public FloatReactiveProperty Artist = new FloatReactiveProperty(0.05f);
        public FloatReactiveProperty ChronoRadius = new FloatReactiveProperty(10f);
        public FloatReactiveProperty ChronoLengthPerMonth = new FloatReactiveProperty(24f);
        public FloatReactiveProperty ChronoAngleMin = new FloatReactiveProperty(0.25f);
        public FloatReactiveProperty ChronoAngleMax = new FloatReactiveProperty(1f);
        public FloatReactiveProperty Asset = new FloatReactiveProperty(0.05f);
    }

    /// <summary>
    /// Tween durations in seconds for DOTween.
    /// </summary>
    [Serializable]
    public class Durations
    {
        public float LineFade = 0.2f;
        public float Transition = 0.8f;
        public float ArtistNameFade = 0.4f;
        public float ChronoPreset = 0.4f;
        public float OrbitPreset = 0.4f;
    }

    [Serializable]
    public class RadiusSliders
    {
        public Slider Galaxy;
        public Slider City;
        public Slider Genre;
    }

    /// <summary>
    /// Bounds for group sizes; only MinCount, MaxCount and MinRadiusRatio trigger a relayout when
    /// changed.
    /// </summary>
    [Serializable]
    public class GroupSettings
    {
        public IntReactiveProperty MinCount = new IntReactiveProperty(1);
        public IntReactiveProperty MaxCount = new IntReactiveProperty(100);
        public FloatReactiveProperty MinRadiusRatio = new FloatReactiveProperty(0.3f);
        public FloatReactiveProperty MinCameraDistanceRatio = new FloatReactiveProperty(3.0f);
        public FloatReactiveProperty MaxCameraDistanceRatio = new FloatReactiveProperty(2.0f);
    }

    /// <summary>
    /// Each gradator's grade drives a material alpha or is read elsewhere; Line and Fade are only
    /// tweened in this class.
    /// </summary>
    [Serializable]
    public class Gradators
    {
        public Gradator Artist;
        public Gradator City;
        public Gradator Genre;
        public Gradator Chrono;
        public Gradator Line;
        public Gradator Icon;
        public Gradator Transition;
        public Gradator Fade;
    }

    /// <summary>
    /// Scene objects that are cloned once per entity and destroyed after InitNodes.
    /// </summary>
    [Serializable]
    public class NodeTemplates
    {
        public GameObject Artist;
        public GameObject City;
        public GameObject Genre;
        public GameObject Asset;
    }

    [Serializable]
    public class Materials
    {
        public Material Icon;
        public Material TransitionIcon;
        public Material TransitionLine;
        public Material ArtistText;
        public Material CityGroupText;
        public Material GenreGroupText;
        public Material AssetIcon;
    }

    #endregion
}
