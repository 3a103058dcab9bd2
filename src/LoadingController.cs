using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UniRx;
using UnityEngine;

/// <summary>
/// The loading indicator: visible while any handle from Show is undisposed. Unless skipped, a
/// handle shows it only after Delay, so quick loads do not flash it, and it fades in and out.
/// </summary>
public class LoadingController : MonoBehaviour, ILoadingController
{
    public CanvasGroup Group;
    public float Delay = 0.5f;
    public float FadeDuration = 0.25f;

    // The time from which each undisposed handle shows the indicator.
    private readonly List<float> _shownFrom = new List<float>();
    private readonly BoolReactiveProperty _isVisible = new BoolReactiveProperty();
    private bool _animate;

    public IReadOnlyReactiveProperty<bool> IsVisible => _isVisible;

    public IDisposable Show(bool skipDelay = false, bool skipAnimation = false)
    {
        var shownFrom = Time.time + (skipDelay ? 0 : Delay);
        _shownFrom.Add(shownFrom);
        _animate = !skipAnimation;
        UpdateVisibility();

        return Disposable.Create(() =>
        {
            _shownFrom.Remove(shownFrom);
            UpdateVisibility();
        });
    }

    private void UpdateVisibility() => _isVisible.Value = _shownFrom.Any(x => x <= Time.time);

    [UsedImplicitly]
    private void Update()
    {
        UpdateVisibility();

        var target = _isVisible.Value ? 1f : 0f;
        var step = Time.deltaTime / FadeDuration;
        Group.alpha = _animate ? Mathf.Clamp(target, Group.alpha - step, Group.alpha + step) : target;
        Group.blocksRaycasts = _isVisible.Value;
    }
}
