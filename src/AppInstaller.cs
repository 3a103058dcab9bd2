/*
 * Registers the app's services with the Zenject container. Inspector-assigned scene components are
 * bound as instances of their interfaces, plain classes as scoped types, and the converter, loader
 * and requester chains are assembled through conditional bindings. Input layers are bound last,
 * each under its own name.
 */
using Newtonsoft.Json;
using Silphid.Loadzup;
using Silphid.Loadzup.Caching;
using Silphid.Loadzup.Http;
using Silphid.Loadzup.Resource;
using Silphid.Loadzup.JsonNet;
using Silphid.Showzup;
using Silphid.Extensions;
using UnityEngine;
using Zenject;
using Silphid.Abstracam;
using Silphid.Sequencit.Input;
using System;
using App;

public class AppInstaller : MonoInstaller
{
    public NodeSystem NodeSystem;
    public Camera Camera;
    public Transform CameraTarget;
    public CameraController CameraController;
    public OrbitCameraController OrbitCameraController;
    public OrbitInputController OrbitInputController;
    public ChronoInputController ChronoInputController;
    public NodeSelectionController NodeSelectionController;
    public NavigationControl NavigationControl;
    public TransitionResolver TransitionResolver;
    public RectTransform Header;
    public GoogleAnalytics GoogleAnalytics;

    public override void InstallBindings()
    {
        // All three bindings use AsSingle on Application, so they share one instance, which
        // Zenject also initializes.
        Container.Bind<IApplication>().To<Application>().AsSingle();
        Container.Bind<Application>().ToSelf().AsSingle();
        Container.Bind<IInitializable>().To<Application>().AsSingle();
        Container.Bind<IMenuService>().To<MenuService>().AsSingle();
        // The delegate resolves Application and reads RootViewModel each time it is called, so it
        // returns the ArtistMenu of the model loaded by then, not at install time.
        Container.Bind<Func<ArtistMenu>>().FromInstance(() => Container.Resolve<Application>().RootViewModel.ArtistMenu).AsSingle();

        Container.Bind<IModelLoader>().To<ModelLoader>().AsSingle();
        Container.Bind<IConsultationService>().To<ConsultationService>().AsSingle();
        Container.Bind<INodeSystem>().FromInstance(NodeSystem);
        Container.Bind<IModeService>().FromInstance(NodeSystem);
        Container.Bind<IChronoSystem>().FromInstance(NodeSystem);
        Container.Bind<IChronoInput>().FromInstance(ChronoInputController);
        Container.Bind<IOrbitCameraController>().FromInstance(OrbitCameraController);
        Container.Bind<IOrbitInput>().FromInstance(OrbitInputController);
        Container.Bind<INodeSelection>().FromInstance(NodeSelectionController);
        Container.Bind<INavigationPresenter>().FromInstance(NavigationControl);
        Container.Bind<ITransitionResolver>().FromInstance(TransitionResolver);
        Container.Bind<ICameraController>().FromInstance(CameraController);
        // The identifier passed to AsSingle keeps two distinct FreeCamera singletons; without it
        // both ids would share one camera.
        Container.Bind<ICamera>().WithId("OrbitCamera").To<FreeCamera>().AsSingle("OrbitCamera");
        Container.Bind<ICamera>().WithId("ChronoCamera").To<FreeCamera>().AsSingle("ChronoCamera");
        Container.Bind<Camera>().FromInstance(Camera);
        Container.Bind<Transform>().WithId("Camera").FromInstance(Camera.transform);
        Container.Bind<Transform>().WithId("CameraTarget").FromInstance(CameraTarget);

        // TypeNameHandling.Objects makes Json.NET write and read a type name for each object,
        // mapped through the custom binder, so model data keeps its concrete types.
        Container.Bind<JsonSerializerSettings>().FromInstance(new JsonSerializerSettings()
        {
            Binder = new CustomSerializationBinder(),
            TypeNameHandling = TypeNameHandling.Objects, 
            ContractResolver = new ZenjectContractResolver(Container)
        });
        
        Container.Bind<ITutorialService>().To<TutorialService>();

        // The two converters go only into CompositeConverter; every other IConverter request gets
        // the composite, and WhenNotInjectedInto keeps it from receiving itself.
        Container.Bind<IConverter>().To<SpriteConverter>().AsSingle().WhenInjectedInto<CompositeConverter>();
        Container.Bind<IConverter>().To<JsonNetConverter>().AsSingle().WhenInjectedInto<CompositeConverter>();
        Container.Bind<IConverter>().To<CompositeConverter>().AsSingle().WhenNotInjectedInto<CompositeConverter>();

        // HttpLoader gets a CachedRequester, which in turn gets an HttpRequester and CacheStorage.
        Container.Bind<IRequester>().To<HttpRequester>().WhenInjectedInto<CachedRequester>();
        Container.Bind<ICacheStorage>().To<CacheStorage>().WhenInjectedInto<CachedRequester>();
        Container.Bind<IRequester>().To<CachedRequester>().WhenInjectedInto<HttpLoader>();

        // Same pattern as the converters: consumers of ILoader receive the composite wrapping the
        // HTTP and resource loaders.
        Container.Bind<ILoader>().To<HttpLoader>().AsSingle().WhenInjectedInto<CompositeLoader>();
        Container.Bind<ILoader>().To<ResourceLoader>().AsSingle().WhenInjectedInto<CompositeLoader>();
        Container.Bind<ILoader>().To<CompositeLoader>().AsSingle().WhenNotInjectedInto<CompositeLoader>();

        Container.Bind<IGoogleAnalytics>().FromInstance(GoogleAnalytics).AsSingle();
        // NonLazy builds these when the container starts rather than on first request, so the
        // analytics web view exists before the first event.
        Container.Bind<IVideoPlayer>().To<UniWebViewPlayer>().AsSingle().NonLazy();
        Container.Bind<IWebViewAnalytics>().To<UniAnalytics>().AsSingle().NonLazy();
        Container.Bind<RectTransform>().FromInstance(Header).WhenInjectedInto<UniWebViewPlayer>();

        // Root and every descendant are bound, so a layer can be injected by name, such as Id =
        // "Page".
        InputLayers.Root.SelfAndDescendants.ForEach(Bind);
    }

    private void Bind(IInputLayer inputLayer)
    {
        Container.Bind<IInputLayer>().WithId(inputLayer.Name).FromInstance(inputLayer);
    }
}
