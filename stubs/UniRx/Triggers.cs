// Stand-in for UniRx (reactive extensions for Unity): component triggers, UI events and AsyncOperation as observables, on the frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx.Triggers
{
    public static class ObservableTriggerExtensions
    {
        // Once a frame while the component is active and enabled; completes when it is destroyed.
        public static IObservable<Unit> UpdateAsObservable(this Component component) =>
            Scheduler.PerFrame<Unit>(component, o => () =>
            {
                if (IsActive(component))
                    o.OnNext(Unit.Default);
            });


        // When the RectTransform's rect size changes (compared once a frame).
        public static IObservable<Unit> OnRectTransformDimensionsChangeAsObservable(this Component component) => Changes(component, () =>
        {
            var rect = (component.transform as RectTransform)?.rect ?? default;
            return (rect.width, rect.height);
        });

        private static bool IsActive(Component component) =>
            component.gameObject.activeInHierarchy && (!(component is Behaviour behaviour) || behaviour.enabled);

        private static IObservable<Unit> Changes<TValue>(Component component, Func<TValue> read) =>
            Scheduler.PerFrame<Unit>(component, o =>
            {
                var last = read();
                return () =>
                {
                    var value = read();
                    if (EqualityComparer<TValue>.Default.Equals(value, last))
                        return;
                    last = value;
                    o.OnNext(Unit.Default);
                };
            });
    }
}

namespace UniRx
{
    public static class UnityObservableExtensions
    {
        public static IObservable<Unit> OnClickAsObservable(this Button button) => Rx.Create<Unit>(o =>
        {
            UnityAction action = () => o.OnNext(Unit.Default);
            button.onClick.AddListener(action);
            return Disposable.Create(() => button.onClick.RemoveListener(action));
        });

        // The operation, on the first frame that finds it done.
        public static IObservable<T> AsAsyncOperationObservable<T>(this T asyncOperation) where T : AsyncOperation =>
            Scheduler.PerFrame<T>(null, o => () =>
            {
                if (!asyncOperation.isDone)
                    return;
                o.OnNext(asyncOperation);
                o.OnCompleted();
            });
    }
}
