// Stand-in for Silphid.Showzup (view/presenter library): navigation presenter with history, navigation events and transitions.
using System;
using System.Collections.Generic;
using System.Linq;
using Silphid.Sequencit;
using Silphid.Showzup.UnityUI.Transitions;
using UniRx;
using UnityEngine;
using Zenject;

namespace Silphid.Showzup
{
    public enum PushMode
    {
        Push,
        Replace,
        ClearAll
    }

    public enum Direction
    {
        None,
        Left,
        Right
    }

    public class Options
    {
        public PushMode PushMode { get; set; }
        public Direction Direction { get; set; }
        public float? Duration { get; set; }
        public string[] Variants { get; set; }
    }

    public class Nav
    {
        public IView Source { get; }
        public IView Target { get; }
        public float Duration { get; }
        public Parallel Parallel { get; }

        public Nav(IView source, IView target, float duration, Parallel parallel)
        {
            Source = source;
            Target = target;
            Duration = duration;
            Parallel = parallel;
        }
    }

    public class Nav<TView> : Nav
    {
        public TView View { get; }

        public Nav(Nav nav, TView view) : base(nav.Source, nav.Target, nav.Duration, nav.Parallel)
        {
            View = view;
        }
    }

    public static class NavExtensions
    {
        public static IObservable<Nav<T>> To<T>(this IObservable<Nav> source) =>
            source.Where(x => x.Target is T).Select(x => new Nav<T>(x, (T) x.Target));

        public static IObservable<Nav<T>> From<T>(this IObservable<Nav> source) =>
            source.Where(x => x.Source is T).Select(x => new Nav<T>(x, (T) x.Source));

        public static IObservable<Nav> Between<TSource, TTarget>(this IObservable<Nav> source) =>
            source.Where(x => x.Source is TSource && x.Target is TTarget);
    }

    public interface IPresenter
    {
        IObservable<IView> Present(object viewModel, Options options = null);
    }

    public interface INavigationPresenter : IPresenter
    {
        IReadOnlyReactiveProperty<IView> View { get; }
        IReadOnlyReactiveProperty<bool> IsNavigating { get; }
        IReadOnlyReactiveProperty<bool> IsLoading { get; }
        IReadOnlyReactiveProperty<bool> CanPresent { get; }
        IReadOnlyReactiveProperty<bool> CanPop { get; }
        IObservable<Nav> PreNavigation { get; }
        IObservable<Nav> Navigation { get; }
        IObservable<Nav> PostNavigation { get; }
        IObservable<IView> Pop();
        IObservable<IView> PopToRoot();
    }

    public interface ITransitionResolver
    {
        float GetDuration(IView source, IView target, Options options);
    }

    public class TransitionResolver : MonoBehaviour, ITransitionResolver
    {
        public float DefaultDuration = 0.4f;

        public float GetDuration(IView source, IView target, Options options) => DefaultDuration;
    }

    // Views go under this component's transform. Pushed-over views stay alive but inactive in the history;
    // replaced, popped and cleared views are destroyed once the transition is over.
    // A presentation or pop requested while navigating is refused (completes without a view).
    public class NavigationControl : MonoBehaviour, INavigationPresenter
    {
        [Inject] internal DiContainer _container;
        [Inject(Optional = true)] internal ITransitionResolver _transitionResolver;

        private readonly List<IView> _history = new List<IView>();
        private readonly ReactiveProperty<IView> _view = new ReactiveProperty<IView>();
        private readonly ReactiveProperty<bool> _isNavigating = new ReactiveProperty<bool>(false);
        private readonly ReactiveProperty<bool> _isLoading = new ReactiveProperty<bool>(false);
        private readonly ReactiveProperty<bool> _canPresent = new ReactiveProperty<bool>(true);
        private readonly ReactiveProperty<bool> _canPop = new ReactiveProperty<bool>(false);
        private readonly Subject<Nav> _preNavigation = new Subject<Nav>();
        private readonly Subject<Nav> _navigation = new Subject<Nav>();
        private readonly Subject<Nav> _postNavigation = new Subject<Nav>();

        public IReadOnlyReactiveProperty<IView> View => _view;
        public IReadOnlyReactiveProperty<bool> IsNavigating => _isNavigating;
        public IReadOnlyReactiveProperty<bool> IsLoading => _isLoading;
        public IReadOnlyReactiveProperty<bool> CanPresent => _canPresent;
        public IReadOnlyReactiveProperty<bool> CanPop => _canPop;
        public IReadOnlyList<IView> History => _history;
        public IObservable<Nav> PreNavigation => _preNavigation;
        public IObservable<Nav> Navigation => _navigation;
        public IObservable<Nav> PostNavigation => _postNavigation;

        public IObservable<IView> Present(object viewModel, Options options = null) =>
            Navigate(options, true, () => true,
                () => viewModel == null ? null : ViewFactory.Create(viewModel, options, transform, _container),
                () =>
                {
                    var mode = options?.PushMode ?? PushMode.Push;
                    return RemoveAbove(mode == PushMode.ClearAll ? -1 : mode == PushMode.Replace ? _history.Count - 2 : _history.Count - 1);
                });

        public IObservable<IView> Pop() =>
            Navigate(null, false, () => _history.Count > 0, () => _history.Count > 1 ? _history[_history.Count - 2] : null,
                () => RemoveAbove(_history.Count - 2));

        public IObservable<IView> PopToRoot() =>
            Navigate(null, false, () => _history.Count > 1, () => _history[0], () => RemoveAbove(0));

        private List<IView> RemoveAbove(int index)
        {
            index = Math.Max(index, -1);
            var removed = _history.Skip(index + 1).ToList();
            _history.RemoveRange(index + 1, removed.Count);
            return removed;
        }

        // getTarget builds a new view (isNew: then loaded and pushed) or returns one from the history;
        // commit updates the history and returns the views to destroy after the transition.
        private IObservable<IView> Navigate(Options options, bool isNew, Func<bool> canRun, Func<IView> getTarget,
            Func<List<IView>> commit) =>
            Observable.Create<IView>(observer =>
            {
                if (_isNavigating.Value || !canRun())
                {
                    observer.OnCompleted();
                    return Disposable.Empty;
                }
                var source = _view.Value;
                IView target = null;
                SetState(true);
                Action<Exception> fail = ex =>
                {
                    if (isNew && target != null)
                        Destroy(target.GameObject);
                    SetState(false);
                    observer.OnError(ex);
                };
                try
                {
                    target = getTarget();
                }
                catch (Exception ex)
                {
                    fail(ex);
                    return Disposable.Empty;
                }
                _isLoading.Value = isNew && target != null;
                var loading = _isLoading.Value ? ViewFactory.Load(target) : Observable.ReturnUnit();
                loading.Subscribe(_ => { }, fail, () => Transition(options, isNew, source, target, commit, observer));
                return Disposable.Empty;
            });

        private void Transition(Options options, bool isNew, IView source, IView target, Func<List<IView>> commit,
            IObserver<IView> observer)
        {
            _isLoading.Value = false;
            var duration = options?.Duration ?? _transitionResolver?.GetDuration(source, target, options) ?? 0;
            var nav = new Nav(source, target, duration, new Parallel());
            _preNavigation.OnNext(nav);
            var removed = commit();
            if (isNew)
                _history.Add(target);
            _view.Value = target;
            target?.GameObject.SetActive(true);
            _navigation.OnNext(nav);

            var steps = new List<IObservable<Unit>>
            {
                nav.Parallel,
                CrossfadeTransition.Perform(source?.GameObject, target?.GameObject, duration)
            };
            if (source != null)
                steps.Add(ViewFactory.Hide(source));
            if (target != null)
                steps.Add(ViewFactory.Show(target));
            Action finish = () =>
            {
                if (source != null && source != target)
                    source.GameObject.SetActive(false);
                removed.Where(x => x != null && x != target).ToList().ForEach(x => Destroy(x.GameObject));
                SetState(false);
                _postNavigation.OnNext(nav);
                observer.OnNext(target);
                observer.OnCompleted();
            };
            System.Reactive.Linq.Observable.Merge(steps).Subscribe(_ => { }, ex =>
            {
                Debug.LogError($"[Showzup] navigation to {target}: {ex}");
                finish();
            }, finish);
        }

        private void SetState(bool navigating)
        {
            _isLoading.Value = false;
            _isNavigating.Value = navigating;
            _canPresent.Value = !navigating;
            _canPop.Value = !navigating && _history.Count > 1;
        }
    }
}
