/*
 * Extends the mode service with loading a Model; Load is Pure, so its observable should be used.
 */
using System;
using UniRx;
using JetBrains.Annotations;

public interface INodeSystem : IModeService
{
    [Pure]
    IObservable<Unit> Load(Model model);
}
