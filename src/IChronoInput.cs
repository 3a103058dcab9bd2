/*
 * Chrono timeline input: an enable flag, the current date as a reactive value, and animations to a
 * date or a transition preset over a duration.
 */
using System;
using JetBrains.Annotations;
using UniRx;

public interface IChronoInput
{
    BoolReactiveProperty IsEnabled { get; }
    ReactiveProperty<DateTime> CurrentDate { get; }

    [Pure] IObservable<Unit> AnimTo(DateTime date, float duration);
    [Pure] IObservable<Unit> AnimToTransitionPreset(float duration);
}
