using Silphid.Sequencit;
using Silphid.Showzup;
using UnityEngine;
using Zenject;

namespace App
{
    /// <summary>
    /// Starts the application once the scene is set up: loads the root view model, keeps it, then
    /// lets the subclass present its first page. A failed load presents the exception instead.
    /// </summary>
    public abstract class CoreApplication : IApplication, IInitializable
    {
        [Inject] internal INavigationPresenter NavigationPresenter;

        public object RootViewModel { get; private set; }

        protected abstract IObservable<object> LoadRootViewModel();

        protected abstract void OnStartupCompleted();

        public void Initialize()
        {
            LoadRootViewModel().Subscribe(
                rootViewModel =>
                {
                    RootViewModel = rootViewModel;
                    OnStartupCompleted();
                },
                ex =>
                {
                    Debug.LogError("Startup failed: " + ex.Message);
                    NavigationPresenter.Present(ex).SubscribeAndForget();
                });
        }
    }
}
