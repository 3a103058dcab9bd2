using JetBrains.Annotations;
using UniRx;
using UnityEngine;

/// <summary>
/// Follows the device's orientation. Face up, face down and unknown keep the last upright one.
/// </summary>
public class DeviceOrientationController : MonoBehaviour, IDeviceOrientationController
{
    private readonly ReactiveProperty<DeviceOrientation> _orientation = new ReactiveProperty<DeviceOrientation>(DeviceOrientation.Unknown);

    public IReadOnlyReactiveProperty<DeviceOrientation> Orientation => _orientation;

    [UsedImplicitly]
    private void Update()
    {
        var orientation = Input.deviceOrientation;
        if (orientation == DeviceOrientation.Portrait || orientation == DeviceOrientation.PortraitUpsideDown ||
            orientation == DeviceOrientation.LandscapeLeft || orientation == DeviceOrientation.LandscapeRight)
            _orientation.Value = orientation;
    }
}
