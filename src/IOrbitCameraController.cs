/*
 * Drives an orbit camera through reactive distance, rotation, target and target-radius properties,
 * with animated moves returned as observables, and exposes camera position, target transform and
 * orbit info.
 */
using UnityEngine;
using UniRx;

public interface IOrbitCameraController
{
    ReactiveProperty<float> Distance { get; }
    ReactiveProperty<Quaternion> Rotation { get; }
    ReactiveProperty<Vector3> Target { get; }
    IObservable<Unit> AnimTargetTo(Vector3 target, float duration);
    IObservable<Unit> AnimDistanceTo(float distance, float duration);
    IObservable<Unit> AnimToTransitionPreset(float duration);
    ReactiveProperty<float> TargetRadius { get; }
    Vector3 CameraPosition { get; }
    Transform CameraTargetTransform { get; }
    IOrbitCameraInfo Info { get; }
}
