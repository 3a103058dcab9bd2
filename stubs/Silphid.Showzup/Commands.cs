// Stand-in for Silphid.Showzup's UI command helpers: buttons and toggles bound to a can-execute stream, toggle events.
using System;
using UniRx;
using UnityEngine.Events;
using UnityEngine.UI;

// In namespace UniRx, like UniRx's own UI component helpers: every caller imports it (src/ChronoYears.cs does not
// import Silphid.Showzup, src/AssetPage.cs does not import Silphid.Extensions).
namespace UniRx
{
    public static class CommandBindings
    {
        // Interactable while canExecute's latest value is true; each click runs execute.
        public static IDisposable BindTo(this Button button, IObservable<bool> canExecute, Action execute)
        {
            UnityAction onClick = () => execute();
            button.onClick.AddListener(onClick);
            var subscription = canExecute.Subscribe(x => button.interactable = x);
            return Disposable.Create(() =>
            {
                subscription.Dispose();
                button.onClick.RemoveListener(onClick);
            });
        }

        // Interactable while canExecute's latest value is true; each onValueChanged (a change of isOn, also by its
        // group, or a press on a toggle that stays on) runs execute.
        public static IDisposable BindTo(this Toggle toggle, IObservable<bool> canExecute, Action<bool> execute)
        {
            UnityAction<bool> onChanged = x => execute(x);
            toggle.onValueChanged.AddListener(onChanged);
            var subscription = canExecute.Subscribe(x => toggle.interactable = x);
            return Disposable.Create(() =>
            {
                subscription.Dispose();
                toggle.onValueChanged.RemoveListener(onChanged);
            });
        }
    }
}

namespace Silphid.Showzup
{
    public static class ToggleExtensions
    {
        // Each later change of isOn (not the current value).
        public static IObservable<bool> OnToggleAsObservable(this Toggle toggle) =>
            Observable.Create<bool>(observer =>
            {
                UnityAction<bool> onChanged = observer.OnNext;
                toggle.onValueChanged.AddListener(onChanged);
                return Disposable.Create(() => toggle.onValueChanged.RemoveListener(onChanged));
            });
    }
}
