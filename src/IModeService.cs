/*
 * Mode switching contract with separate will-change, changing and did-change event streams, plus
 * reactive current mode and change permission.
 */
using System;
using UniRx;
using JetBrains.Annotations;

public interface IModeService
{
    IObservable<ModeChange> ModeWillChange { get; }
    IObservable<ModeChange> ModeChanging { get; }
    IObservable<ModeChange> ModeDidChange { get; }
    ReadOnlyReactiveProperty<Mode> CurrentMode { get; }
    ReadOnlyReactiveProperty<bool> CanChangeMode { get; }
    /// <summary>
    /// Marked Pure, so analyzers warn when the returned observable is ignored.
    /// </summary>
    [Pure]
    IObservable<Unit> ChangeMode(Mode mode);
}
