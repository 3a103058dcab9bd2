/*
 * Saved camera state that can be restored through an observable.
 */
using UniRx;

public interface ICameraMemento
{
    IObservable<Unit> Restore();
}
