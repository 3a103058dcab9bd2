/*
 * Drives an orbiting virtual camera from reactive target, distance and rotation values and
 * recomputes its perspective whenever any of them changes. Navigation hooks tie it to screen
 * changes. Before leaving a memento source it restores the saved distance and rotation. While
 * navigating to an orbit target it animates target and distance. After arriving at a memento
 * target it saves the current distance and rotation. The DOTween tweens write straight into the
 * reactive properties, so the perspective follows each tweened frame.
 */
using DG.Tweening;
using Silphid.Abstracam;
using Silphid.Sequencit;
using Silphid.Showzup;
using UniRx;
using UnityEngine;
using Zenject;

public class OrbitCameraController : MonoBehaviour, IOrbitCameraController
{
    public Transform CameraTarget;
    public Vector3 TransitionPresetRotation;

    public IOrbitCameraInfo Info { get; private set; }

    [Inject(Id = "OrbitCamera")] internal ICamera Camera;

    [Inject] internal INavigationPresenter _navigationPresenter;
    [Inject] internal IModeService _modeService;

    public Vector3 CameraPosition => Camera.Perspective.Value.Position;
    public Transform CameraTargetTransform => CameraTarget;

    public ReactiveProperty<float> Distance { get; } = new ReactiveProperty<float>(30);
    public ReactiveProperty<Quaternion> Rotation { get; } = new ReactiveProperty<Quaternion>(Quaternion.identity);
    public ReactiveProperty<Vector3> Target { get; } = new ReactiveProperty<Vector3>();
    public ReactiveProperty<float> TargetRadius { get; } = new ReactiveProperty<float>();

    public float TransitionPresetDistance = 30;
    public float MoveToEnterStateDuration = 0.5f;

    [Inject]
    internal void PostInject()
    {
        // The restore runs in the navigation's parallel sequence, so it animates alongside the
        // transition.
        _navigationPresenter.PreNavigation.Where(nav => nav.Source is ICameraMementoInfo).Subscribe(nav =>
        {
            var memento = (ICameraMementoInfo) nav.Source;
            
            if (memento.IsEnabled(nav.Target))
                nav.Parallel.In(memento.CameraMemento.Restore());
        }).AddTo(this);

        _navigationPresenter.Navigation.Where(nav => nav.Target is IOrbitCameraInfo).Subscribe(nav =>
        {
            var target = (IOrbitCameraInfo)nav.Target;

            // Targets that cannot be targeted leave the camera, Info and TargetRadius unchanged.
            if (!target.CanTarget)
                return;

            nav.Parallel.In(AnimTargetTo(target.CameraTarget, nav.Duration));
            nav.Parallel.In(AnimDistanceTo(target.CameraDistance, nav.Duration));

            Info = target;
            TargetRadius.Value = target.Radius;

        }).AddTo(this);

        _navigationPresenter.PostNavigation.Where(nav => nav.Target is ICameraMementoInfo).Subscribe(nav =>
        {
            var memento = (ICameraMementoInfo)nav.Target;

            // The memento is captured only after arrival, and only when enabled for the screen
            // that was left.
            if (memento.IsEnabled(nav.Source))
                memento.CameraMemento = CreateMemento();


        }).AddTo(this);

        //Cannot bind to CameraPosition property because it is readonly
        Target.Subscribe(x => CameraTarget.position = x).AddTo(this);
        // ReactiveProperty emits its current value on subscribe, so the perspective is set right
        // away and again on each later change.
        Target.CombineLatest(Distance, Rotation, GetCameraPositionAndRotation).Subscribe(x => Camera.SetPerspective(x.Item1, x.Item2)).AddTo(this);
    }

    /// <summary>
    /// Wraps a factory, so each Restore builds fresh tweens rather than replaying finished ones.
    /// </summary>
    private class CameraMemento : ICameraMemento
    {
        private readonly System.Func<IObservable<Unit>> _func;

        public CameraMemento(System.Func<IObservable<Unit>> func)
        {
            _func = func;
        }

        public IObservable<Unit> Restore() => _func.Invoke();
    }

    ICameraMemento CreateMemento()
    {
        // Values are captured now rather than at restore time; the target position is not saved.
        var rotation = Rotation.Value;
        var distance = Distance.Value;
        return new CameraMemento(() => Parallel.Create(
            () => AnimDistanceTo(distance, MoveToEnterStateDuration),
            () => AnimRotationTo(rotation, MoveToEnterStateDuration)
        ));
    }

    Tuple<Vector3, Quaternion> GetCameraPositionAndRotation(Vector3 target, float distance, Quaternion rotation)
    {
        // The camera sits distance units behind the target along the rotated back axis; target
        // origin, identity rotation and distance 30 give (0,0,-30).
        var position = target + rotation * (Vector3.back * distance);

        return Tuple.Create(position, rotation);
    }

    public IObservable<Unit> AnimTargetTo(Vector3 target, float duration)
    {
        return DOTween
            .To(() => Target.Value, x => Target.Value = x, target, duration)
            .SetEase(Ease.InOutQuad)
            .ToObservable();
    }

    public IObservable<Unit> AnimDistanceTo(float distance, float duration)
    {
        return DOTween
            .To(() => Distance.Value, x => Distance.Value = x, distance, duration)
            .SetEase(Ease.InOutQuad)
            .ToObservable();
    }

    IObservable<Unit> AnimRotationTo(Quaternion rotation, float duration)
    {
        // The end value is passed as Euler angles to DOTween's quaternion overload.
        return DOTween
            .To(() => Rotation.Value, x => Rotation.Value = x, rotation.eulerAngles, duration)
            .SetEase(Ease.InOutQuad)
            .ToObservable();
    }

    /// <summary>
    /// The transition preset recentres the target on the origin and applies the inspector distance
    /// and rotation in parallel.
    /// </summary>
    public IObservable<Unit> AnimToTransitionPreset(float duration) => Parallel.Create(
        () => AnimTargetTo(Vector3.zero, duration),
        () => AnimDistanceTo(TransitionPresetDistance, duration),
        () => AnimRotationTo(Quaternion.Euler(TransitionPresetRotation), duration));
}
