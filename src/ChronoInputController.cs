/*
 * Turns mouse or touch drags into movement along the world Z axis and a roll around that axis,
 * then places the chrono camera from that state. Update reads a DPI-scaled drag delta, or a
 * decaying velocity after release. It projects that delta through the scroll and roll contribution
 * vectors and writes the clamped result to a reactive position-rotation value. AnimTo and
 * AnimToTransitionPreset tween the same value. A subscription made in Start turns each change,
 * while IsEnabled holds, into a CurrentDate and a camera Perspective built by GetPerspective.
 */
using DG.Tweening;
using JetBrains.Annotations;
using Silphid.Abstracam;
using Silphid.Extensions;
using Silphid.Loadzup;
using Silphid.Sequencit;
using Silphid.Sequencit.Input;
using Silphid.Showzup;
using UniRx;
using UnityEngine;
using Zenject;

public class ChronoInputController : MonoBehaviour, IChronoInput
{
    public RectTransformInputDetection InputArea;
    public Transform CameraTarget;
    /// <summary>
    /// Yaw in degrees applied to the camera around Y, negated when IsFlipped is set.
    /// </summary>
    public float AngleY = 67.5f;
    public bool IsFlipped;

    /// <summary>
    /// Per-device tuning: the two speeds multiply the projected drag delta, Friction drives the
    /// velocity decay after release, and VelocitySmoothness drives the velocity blend while
    /// dragging.
    /// </summary>
    [System.Serializable]
    public class InputConfig
    {
        public float ZPositionSpeed = 2.5f;
        public float ZRotationSpeed = 5f;
        public float Friction = .1f;
        public float VelocitySmoothness = .8f;
    }
    public InputConfig MouseConfig;
    public InputConfig TouchConfig;

    [SerializeField] private float _distance;
    [SerializeField] private Vector2 _offset;
    [SerializeField] private Vector2 _scrollContribution;
    [SerializeField] private Vector2 _rollContribution;
    [SerializeField] private Vector3 _offsetXContribution;
    [SerializeField] private Vector3 _offsetYContribution;
    [SerializeField] private Vector3 _distanceContribution;
    [SerializeField] private Vector3 _rotationOrientation;

    [Inject(Id = "ChronoCamera")] internal ICamera _camera;
    [Inject] internal IChronoSystem _chronoSystem;
    [Inject] internal IDeviceOrientationController _deviceOrientationController;
    [Inject(Id = "Page")] internal IInputLayer _pageInputLayer;

    private InputConfig _currentConfig;
    /// <summary>
    /// A null value means there is no previous sample, so the next drag frame yields a zero delta.
    /// </summary>
    private Vector2? _lastPosition;

    private readonly ReactiveProperty<PositionRotation> _positionRotation
        = new ReactiveProperty<PositionRotation>();

    private Vector2 _velocity = Vector2.zero;
    public ReactiveProperty<System.DateTime> CurrentDate { get; } = new ReactiveProperty<System.DateTime>(System.DateTime.Today);
    public BoolReactiveProperty IsEnabled { get; } = new BoolReactiveProperty(false);

    float FlipSign => IsFlipped ? -1 : 1;

    public float Distance
    {
        get { return _distance; }
        set { _distance = value; }
    }

    public Vector2 Offset
    {
        get { return _offset; }
        set { _offset = value; }
    }

    public Vector2 ScrollContribution
    {
        get { return _scrollContribution; }
        set { _scrollContribution = value; }
    }

    public Vector2 RollContribution
    {
        get { return _rollContribution; }
        set { _rollContribution = value; }
    }

    public Vector3 OffsetYContribution
    {
        get { return _offsetYContribution; }
        set { _offsetYContribution = value; }
    }

    public Vector3 OffsetXContribution
    {
        get { return _offsetXContribution; }
        set { _offsetXContribution = value; }
    }

    public Vector3 DistanceContribution
    {
        get { return _distanceContribution; }
        set { _distanceContribution = value; }
    }

    public Vector3 RotationOrientation
    {
        get { return _rotationOrientation; }
        set { _rotationOrientation = value; }
    }

    public ChronoInputController()
    {
        // Skip(1) ignores the initial false, so the component's enabled flag only follows later
        // assignments to IsEnabled.
        IsEnabled.Skip(1).Subscribe(x => enabled = x);
    }

    internal void Start()
    {
        _currentConfig = MouseConfig;

        // CombineLatest emits once every source has a value and again whenever any of them
        // changes, so an orientation change or a re-enable recomputes the camera from the current
        // position; the Where drops updates while IsEnabled is false.
        _positionRotation.CombineLatest(_deviceOrientationController.Orientation, IsEnabled, (x, y, z) => Tuple.Create(x, z))
            .Where(t => t.Item2)
            .Select(t => t.Item1)
            .Subscribe(OnPositionRotationChanged);
    }

    internal void Update()
    {
        if (!_pageInputLayer.IsEnabled.Value)
            return;
        
        // A new press cancels any remaining inertia.
        if (Input.GetMouseButtonDown(0))
            _velocity = Vector2.zero;

        // Once a touch is seen, TouchConfig stays in use, because only Start assigns MouseConfig.
        if (Input.touchCount > 0)
            _currentConfig = TouchConfig;

        var delta = GetInputDelta();
        if (delta.x.IsAlmostZero() && delta.y.IsAlmostZero())
            return;

        // The delta is projected on the contribution vectors: a delta of (0.5, 0) with
        // ScrollContribution (1, 0), ZPositionSpeed 2.5 and no flip moves Z by 1.25;
        // RollContribution works the same way for the roll in degrees.
        var positionDelta =
            (delta.x*_scrollContribution.x + delta.y*_scrollContribution.y)*_currentConfig.ZPositionSpeed*FlipSign;
        var rotationDelta =
            (delta.x*_rollContribution.x + delta.y*_rollContribution.y)*_currentConfig.ZRotationSpeed*FlipSign;

        // Only the position is clamped to the chrono system's Z range; the rotation accumulates
        // without bound.
        _positionRotation.Value = _positionRotation.Value.Add(positionDelta, rotationDelta)
            .ClampPosition(_chronoSystem.MinZ, _chronoSystem.MaxZ);
    }

    /// <summary>
    /// Tweens only the Z position toward the date's Z, after clamping the date to MinDate..MaxDate;
    /// each tween step writes _positionRotation, so the date and the camera update through the same
    /// subscription as dragging.
    /// </summary>
    [Pure]
    public IObservable<Unit> AnimTo(System.DateTime date, float duration) 
        => DOTween.To(() => _positionRotation.Value.Position,
                x => _positionRotation.Value = _positionRotation.Value.WithPosition(x),
                _chronoSystem.GetZFromDate(date.Clamp(_chronoSystem.MinDate, _chronoSystem.MaxDate)),
                duration)
            .SetEase(Ease.InOutCubic)
            .ToObservable(false);

    [Pure]
    public IObservable<Unit> AnimToTransitionPreset(float duration)
    {
        // The source is captured once, so each tween step lerps from the state at call time and
        // overwrites any drag made meanwhile; the tweened 0 to 1 value is the lerp ratio.
        var source = _positionRotation.Value;
        var target = new PositionRotation(_chronoSystem.GetZFromDate(_chronoSystem.MaxDate),
            _positionRotation.Value.Rotation.RoundToInterval(360));

        return DOTween.To(() => 0f, x => _positionRotation.Value = PositionRotation.Lerp(source, target, x), 1f, duration)
            .SetEase(Ease.InOutCubic)
            .ToObservable(false);
    }

    private void OnPositionRotationChanged(PositionRotation positionRotation)
    {
        // CurrentDate mirrors the Z position, so anything observing it follows both drags and
        // tweens.
        CurrentDate.Value = _chronoSystem.GetDateFromZ(positionRotation.Position);

        // The camera targets a point on the world Z axis; only that point and the roll change with
        // input.
        var target = new Vector3(0, 0, positionRotation.Position);
        _camera.Perspective.Value = GetPerspective(target, _distance, positionRotation.Rotation);
        CameraTarget.transform.position = target;
    }

    private Perspective GetPerspective(Vector3 target, float distance, float angleZ)
    {
        // The offset is built in the camera's local frame: DistanceContribution scaled by
        // Distance, plus the two offset axes scaled by Offset's components.
        var offset =
            _distanceContribution*distance +
            _offsetYContribution*_offset.y +
            _offsetXContribution*_offset.x;

        var angles = Quaternion.Euler(0, AngleY*FlipSign, 0);
        var angleZRot = Quaternion.Euler(0, 0, angleZ);
        // The rightmost rotation applies first: RotationOrientation, then AngleY around Y, then
        // the roll around Z, so the roll turns the whole rig around the Z axis the target lies on.
        var rotation = angleZRot * angles * Quaternion.Euler(_rotationOrientation);
        // Example: with an offset of (0, 0, -10) and an identity rotation, the camera sits 10
        // units before the target on Z.
        var position = target + rotation*offset;

        return new Perspective(position, rotation);
    }



    private Vector2 GetInputDelta()
    {
        // Not pressing, or pressing outside InputArea, forgets the last sample so a new press does
        // not jump. It returns the velocity smoothed toward zero with Friction, which keeps the
        // motion gliding after release.
        if (!Input.GetMouseButton(0) || !InputArea.PointerIsInside.Value)
        {
            _lastPosition = null;
            return _velocity = _velocity.Smooth(Vector2.zero, _currentConfig.Friction);
        }

        var delta = GetDeltaPosition();
        // While dragging, the velocity tracks the delta through VelocitySmoothness, so a release
        // starts the glide at the recent drag speed.
        _velocity = delta.Smooth(_velocity, _currentConfig.VelocitySmoothness);
        return delta;
    }

    private Vector2? GetPosition()
    {
        if (Input.GetMouseButton(0))
            return Input.mousePosition.ToVector2();
        return null;
    }

    private Vector2 GetDeltaPosition()
    {
        var position = GetPosition();
        var delta = Vector2.zero;
        // Previous minus current, so the delta runs opposite to the pointer motion; the first
        // sample of a drag yields zero.
        if (_lastPosition.HasValue && position.HasValue)
            delta = _lastPosition.Value - position.Value;

        _lastPosition = position;
        // Scaling by Constants.ScreenDpi makes equal physical drags give equal deltas across
        // screens.
        return delta / Constants.ScreenDpi;
    }

    /// <summary>
    /// Value struct holding the Z position and the roll angle; each method returns a new instance
    /// and leaves the receiver unchanged.
    /// </summary>
    public struct PositionRotation
    {
        public float Position;
        public float Rotation;

        public PositionRotation(float position, float rotation)
        {
            Position = position;
            Rotation = rotation;
        }

        public PositionRotation Add(float position, float rotation)
        {
            return new PositionRotation(Position + position, Rotation + rotation);
        }

        public PositionRotation ClampPosition(float min, float max)
        {
            return new PositionRotation(Position.Clamp(min, max), Rotation);
        }

        public PositionRotation WithPosition(float position)
        {
            return new PositionRotation(position, Rotation);
        }

        public static PositionRotation Lerp(PositionRotation source, PositionRotation target, float ratio)
        {
            return new PositionRotation(ratio.Lerp(source.Position, target.Position),
                ratio.Lerp(source.Rotation, target.Rotation));
        }
    }
}
