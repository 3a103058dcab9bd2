/*
 * Publishes the device orientation as a read-only reactive property that subscribers can observe.
 */
using UnityEngine;
using UniRx;

public interface IDeviceOrientationController
{
    IReadOnlyReactiveProperty<DeviceOrientation> Orientation { get; }
}
