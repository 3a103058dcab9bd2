/*
 * Exposes a settable reactive flag for enabling or disabling orbit input.
 */
using UniRx;

public interface IOrbitInput
{
    BoolReactiveProperty IsEnabled { get; }
}
