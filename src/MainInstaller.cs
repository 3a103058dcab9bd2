/*
 * Binds the scene's orientation and loading controllers, plus one CompositeDisposable under the id
 * FirstLoading that InitialLoad and Application inject to close the startup overlays together.
 */
using UnityEngine;
using Zenject;
using Silphid.Showzup;
using UniRx;

public class MainInstaller : MonoInstaller
{
    public DeviceOrientationController DeviceOrientationController;
    public LoadingController LoadingController;

    public override void InstallBindings()
    {
        Container.Bind<IDeviceOrientationController>().FromInstance(DeviceOrientationController);
        Container.Bind<ILoadingController>().FromInstance(LoadingController);
        Container.Bind<CompositeDisposable>().WithId("FirstLoading").FromInstance(new CompositeDisposable());
    }
}
