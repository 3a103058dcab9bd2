/*
 * Switches the camera to orbit or chrono mode, optionally animated over a duration.
 */
using JetBrains.Annotations;
using UniRx;

public interface ICameraController
{
    [Pure] IObservable<Unit> ChangeToOrbit(float duration = 0);
    [Pure] IObservable<Unit> ChangeToChrono(float duration = 0);
}
