/*
 * Builds one button per calendar year of the chrono system's date range from a template and keeps
 * the button of the current year highlighted. Pressing a year animates the timeline to noon on
 * January 1 of that year. Navigation input is disabled during the animation and re-enabled when it
 * finishes.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Silphid.Extensions;
using Silphid.Sequencit;
using Silphid.Sequencit.Input;
using UniRx;
using UnityEngine;
using Zenject;

public class ChronoYears : MonoBehaviour
{
    #region Injected members

    [Inject(Id = "Navigation")] internal IInputLayer _navigationInputLayer;
    [Inject] internal IChronoInput _chronoInput;
    [Inject] internal IChronoSystem _chronoSystem;

    #endregion

    #region Private members

    /// <summary>
    /// Holds the active disable on the navigation layer; disposing it re-enables navigation.
    /// </summary>
    private IDisposable _gate;
    private readonly ReactiveProperty<int> _currentYear = new IntReactiveProperty();
    private readonly List<ChronoYear> _chronoYears = new List<ChronoYear>();

    private ChronoYear CreateYear(int year)
    {
        var newYear = Instantiate(Template.gameObject, Parent).GetComponent<ChronoYear>();
        newYear.Button.BindTo(_navigationInputLayer.IsEnabled, () =>
        {
            // A press during a running animation first releases the earlier disable, then takes a
            // new one.
            _gate?.Dispose();
            _gate = _navigationInputLayer.Disable("Year navigation");
            _chronoInput.AnimTo(new DateTime(year, 1, 1, 12, 0, 0), Constants.TimelineYearShortcutAnimationDuration)
                .SubscribeAndForget(x => _gate.Dispose());
        }).AddTo(this);
        newYear.gameObject.SetActive(true);
        newYear.SetYear(year);

        return newYear;
    }

    #endregion

    #region Public config properties (for editor only)

    public ChronoYear Template;
    public Transform Parent;

    #endregion

    [UsedImplicitly]
    private void Start()
    {
        // Inclusive at both ends, so a range spanning three calendar years creates three buttons.
        for (var i = _chronoSystem.MinDate.Year; i <= _chronoSystem.MaxDate.Year; i++)
            _chronoYears.Add(CreateYear(i));

        _chronoInput.CurrentDate
            .Subscribe(d => _currentYear.Value = d.Year)
            .AddTo(this);

        // Only the button whose year matches is highlighted, and every other one is cleared.
        _currentYear
            .Subscribe(y => _chronoYears.ForEach(c => c.SetHighlight(c.Year == y)))
            .AddTo(this);
    }
}
