/*
 * Opens and closes a menu and reports, as an observable, whether closing is allowed.
 */
using UniRx;

public interface IMenuService
{
    IObservable<bool> CanClose { get; }
    void Open();
    void Close();
}
