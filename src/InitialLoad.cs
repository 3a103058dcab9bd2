/*
 * Shows the startup overlay, registers it and a one-second fade of LoadingGroup in the shared
 * FirstLoading collection, then loads the configured scene asynchronously. When Application
 * disposes that collection, the overlay closes and the group's object is destroyed once faded.
 */
using Zenject;
using UnityEngine;
using System.IO;
using DG.Tweening;
using UniRx;
using Silphid.Sequencit;
using UnityEngine.SceneManagement;

public class InitialLoad : MonoBehaviour
{
    [Inject]
    private ILoadingController _loadingController;

    [Inject(Id = "FirstLoading")]
    private CompositeDisposable _firstLoading;

    public int SceneBuildIndex = 0;
    public LoadSceneMode Mode;
    public CanvasGroup LoadingGroup;

    [JetBrains.Annotations.UsedImplicitly]
    private void Start()
    {
        _firstLoading.Add(_loadingController.Show(true, true));

        _firstLoading.Add(Disposable.Create(()=> 
            DOTween.To(()=>LoadingGroup.alpha,x=>LoadingGroup.alpha=x,0,1).OnComplete(()=>Destroy(LoadingGroup.gameObject))));
        
        SceneManager.LoadSceneAsync(SceneBuildIndex, Mode).AsAsyncOperationObservable().SubscribeAndForget();
    }
}
