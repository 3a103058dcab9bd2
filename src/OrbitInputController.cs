/*
 * Rotates and zooms an orbit camera from pointer input. A drag, or the decaying velocity after it,
 * turns the camera's rotation, while the scroll wheel or a two-finger pinch sets its distance,
 * bounded by ratios of Info.CameraDistance. Update tries zoom first and skips rotation on any
 * frame that zooms. Navigation disables the component, and a completed navigation to a galaxy,
 * city or genre page enables it again; OnEnable and OnDisable clear the velocity and last
 * positions so no stale motion carries over.
 */
using JetBrains.Annotations;
using Silphid.Extensions;
using Silphid.Loadzup;
using Silphid.Sequencit.Input;
using Silphid.Showzup;
using UniRx;
using UnityEngine;
using Zenject;

public class OrbitInputController : MonoBehaviour, IOrbitInput
{
    public RectTransformInputDetection InputArea;

    [Inject] internal IOrbitCameraController _orbitCameraController;
    [Inject] internal INavigationPresenter _navigationPresenter;
    [Inject(Id = "Page")] internal IInputLayer _pageInputLayer;

    /// <summary>
    /// Per-device tuning; the two distance ratios multiply Info.CameraDistance to bound the zoom.
    /// </summary>
    [System.Serializable]
    public class InputCameraConfig
    {
        public float RotationSpeed = 2.5f;
        public float DistanceSpeed = 5f;
        public float MinDistanceRatio = .65f;
        public float MaxDistanceRatio = 1.5f;
        public float Friction = .1f;
        public float VelocitySmoothness = .8f;
    }
    public InputCameraConfig MouseConfig;
    public InputCameraConfig TouchConfig;

    private InputCameraConfig _currentConfig;
    private Vector2 _velocity = Vector2.zero;
    /// <summary>
    /// One last sample per tracked pointer: index 0 for the mouse or first touch, and index 1 for
    /// the second touch of a pinch.
    /// </summary>
    private Vector2?[] _lastPositions = new Vector2?[2];

    public BoolReactiveProperty IsEnabled { get; } = new BoolReactiveProperty(true);

    public OrbitInputController()
    {
        IsEnabled.Skip(1).Subscribe(x => enabled = x);
    }

    internal void Start()
    {
        _currentConfig = MouseConfig;

        _navigationPresenter.IsNavigating
            .WhereTrue()
            .Subscribe(b => enabled = false)
            .AddTo(this);

        _navigationPresenter.PostNavigation
            .Where(n => n.Target is GalaxyPage || n.Target is CityPage || n.Target is GenrePage)
            .Subscribe(n => enabled = true)
            .AddTo(this);
    }

    [UsedImplicitly]
    private void OnEnable()
    {
        _velocity = Vector2.zero;
        _lastPositions = new Vector2?[2];
    }

    [UsedImplicitly]
    private void OnDisable()
    {
        _velocity = Vector2.zero;
        _lastPositions = new Vector2?[2];
    }

    [UsedImplicitly]
    private void Update()
    {
        if (_orbitCameraController.Info == null || !_pageInputLayer.IsEnabled.Value)
            return;

        var distance = GetZoomDistance();
        if (distance.HasValue)
        {
            _velocity = Vector2.zero;
            _orbitCameraController.Distance.Value = distance.Value;
            return;
        }

        if (Input.GetMouseButtonDown(0))
            _velocity = Vector2.zero;

        if (Input.touchCount > 0)
            _currentConfig = TouchConfig;

        var delta = GetInputDelta()*_currentConfig.RotationSpeed;
        if (delta.x.IsAlmostZero() && delta.y.IsAlmostZero())
            return;

        // A non-positive target radius would make the division below invalid, so rotation is
        // skipped.
        if (_orbitCameraController.TargetRadius.Value <= 0)
            return;

        // Scaling by Distance over TargetRadius turns farther cameras more per drag. A delta of
        // (0.2, 0) times RotationSpeed 2.5, at distance 10 around radius 2, gives a 2.5 degree
        // yaw; a vertical drag becomes pitch with its sign inverted.
        var euler = new Vector3(-delta.y, delta.x, 0)*
            _orbitCameraController.Distance.Value/
            _orbitCameraController.TargetRadius.Value;

        // Multiplying on the right applies the step in the frame of the camera's own rotation.
        _orbitCameraController.Rotation.Value *= Quaternion.Euler(euler);
    }

    private float? GetZoomDistance()
    {
        float input = Input.GetAxis("Mouse ScrollWheel");
        
        if (!input.IsAlmostZero()) 
        {
            // Positive wheel input subtracts from the distance and moves the camera closer, before
            // the Minimum and Maximum bounds apply.
            return (_orbitCameraController.Distance.Value - input*_currentConfig.DistanceSpeed)
            .Minimum(_currentConfig.MinDistanceRatio*_orbitCameraController.Info.CameraDistance)
            .Maximum(_currentConfig.MaxDistanceRatio*_orbitCameraController.Info.CameraDistance);
        }

        else if (Input.touchCount == 2 && _orbitCameraController.TargetRadius.Value > 0)
        {
            Touch firstTouch = Input.GetTouch(0);
            Touch secondTouch = Input.GetTouch(1);

            // Subtracting each touch's movement since the last frame estimates where the fingers
            // were, so lastMagnitude is the previous spread. On the first pinch frame the stored
            // samples are empty, the deltas are zero, and the difference is zero. These calls also
            // store the new samples.
            var firstDelta = firstTouch.position-GetDeltaPosition(0);
            var secondDelta = secondTouch.position-GetDeltaPosition(1);

            float lastMagnitude = (firstDelta-secondDelta).magnitude;
            float magnitude = (firstTouch.position-secondTouch.position).magnitude;

            float difference = magnitude - lastMagnitude; 
            // Negated so that spreading the fingers lowers the distance; the change is then scaled
            // by DistanceSpeed and by TargetRadius / 4.
            difference *= -1f;

            return (
                (difference*
                _currentConfig.DistanceSpeed*
                (_orbitCameraController.TargetRadius.Value/4f))+
                _orbitCameraController.Distance.Value)
                    .Minimum(_currentConfig.MinDistanceRatio*_orbitCameraController.Info.CameraDistance)
                    .Maximum(_currentConfig.MaxDistanceRatio*_orbitCameraController.Info.CameraDistance);
        }

        return null;
    }

    private Vector2 GetInputDelta()
    {
        if (!Input.GetMouseButton(0) || !InputArea.PointerIsInside.Value)
        {
            _lastPositions = new Vector2?[2];
            return _velocity = _velocity.Smooth(Vector2.zero, _currentConfig.Friction);
        }
        
        var delta = GetDeltaPosition(0);
        _velocity = delta.Smooth(_velocity, _currentConfig.VelocitySmoothness);
        return delta;
    }

    private Vector2? GetPosition(int touch = 0)
    {
        // Any touch takes precedence over the mouse; index 1 is only requested while two touches
        // exist.
        if (Input.touchCount >= 1)
            return Input.touches[touch].position;
            
        if (Input.GetMouseButton(0))  
            return Input.mousePosition.ToVector2();
        
        return null;
    }

    private Vector2 GetDeltaPosition(int touch = 0)
    {
        var position = GetPosition(touch);
        var delta = Vector2.zero;
        // Current minus previous, so the delta follows the pointer's direction; a missing sample
        // yields zero.
        if (_lastPositions[touch].HasValue && position.HasValue)
            delta = position.Value - _lastPositions[touch].Value;

        _lastPositions[touch] = position;
        // Dividing by dpi makes drag speed independent of screen density.
        return delta / Constants.ScreenDpi;
    }
}
