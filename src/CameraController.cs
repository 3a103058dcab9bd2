/*
 * Switches the rendered Unity camera between the injected orbit and chrono virtual cameras through
 * a TransitionCamera bound to it. After Zenject injection it binds the transition camera and
 * starts on the orbit camera. Callers receive the transition as an observable; a duration of 0 is
 * the default.
 */
using JetBrains.Annotations;
using Silphid.Abstracam;
using Silphid.Sequencit;
using UniRx;
using UnityEngine;
using Zenject;

public class CameraController : MonoBehaviour, ICameraController
{
    [Inject] internal Camera _camera;
    [Inject(Id = "OrbitCamera")] internal ICamera _orbitCamera;
    [Inject(Id = "ChronoCamera")] internal ICamera _chronoCamera;

    readonly TransitionCamera _transitionCamera = new TransitionCamera();

    [Inject]
    public void PostInject()
    {
        // Binding must come before the first ChangeTo so the transition has a camera to drive.
        _transitionCamera.BindTo(_camera);
        ChangeToOrbit().SubscribeAndForget();
    }

    [Pure]
    public IObservable<Unit> ChangeToOrbit(float duration = 0) => _transitionCamera.ChangeTo(_orbitCamera, duration);

    [Pure]
    public IObservable<Unit> ChangeToChrono(float duration = 0) => _transitionCamera.ChangeTo(_chronoCamera, duration);
}
