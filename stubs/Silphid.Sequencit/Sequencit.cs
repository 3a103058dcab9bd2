// Stand-in for Silphid.Sequencit (sequencing of observables): Sequence, Parallel and the Rx and tween helpers.
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DG.Tweening;
using Unit = UniRx.Unit;

namespace Silphid.Sequencit
{
    // An observable that runs its items when subscribed, then emits one Unit and completes.
    public interface ISequenceable : IObservable<Unit>
    {
        void Add(Func<IObservable<Unit>> item);
    }

    // Items run one after the other, each subscribed when the previous one completes.
    public class Sequence : ISequenceable
    {
        readonly List<Func<IObservable<Unit>>> _items = new List<Func<IObservable<Unit>>>();

        public static Sequence Create(Action<Sequence> build)
        {
            var sequence = new Sequence();
            build(sequence);
            return sequence;
        }

        public void Add(Func<IObservable<Unit>> item) => _items.Add(item);

        public void AddAction(Action action) => Add(() =>
        {
            action();
            return Observable.Return(Unit.Default);
        });

        public void AddParallel(Action<Parallel> build) => Add(() =>
        {
            var parallel = new Parallel();
            build(parallel);
            return parallel;
        });

        public IDisposable Subscribe(IObserver<Unit> observer) => new Run(_items, observer);

        class Run : IDisposable
        {
            readonly List<Func<IObservable<Unit>>> _items;
            readonly IObserver<Unit> _observer;
            IDisposable _current;
            int _index;
            bool _busy, _again, _done;

            public Run(List<Func<IObservable<Unit>>> items, IObserver<Unit> observer)
            {
                _items = items;
                _observer = observer;
                Next();
            }

            // Items completing during their own Subscribe loop here instead of recursing.
            void Next()
            {
                _again = true;
                if (_busy)
                    return;
                _busy = true;
                while (_again && !_done)
                {
                    _again = false;
                    if (_index < _items.Count)
                        _current = _items[_index++]().Subscribe(_ => { }, Fail, Next);
                    else
                    {
                        _done = true;
                        _observer.OnNext(Unit.Default);
                        _observer.OnCompleted();
                    }
                }
                _busy = false;
            }

            void Fail(Exception error)
            {
                if (_done)
                    return;
                Dispose();
                _observer.OnError(error);
            }

            public void Dispose()
            {
                _done = true;
                _current?.Dispose();
            }
        }
    }

    // Items run all at once; completes when all have completed. Items added while it runs join the run.
    public class Parallel : ISequenceable
    {
        readonly List<Func<IObservable<Unit>>> _items = new List<Func<IObservable<Unit>>>();
        readonly List<Run> _runs = new List<Run>();

        public static Parallel Create(params Func<IObservable<Unit>>[] items)
        {
            var parallel = new Parallel();
            parallel._items.AddRange(items);
            return parallel;
        }

        public void Add(Func<IObservable<Unit>> item)
        {
            _items.Add(item);
            foreach (var run in _runs.ToArray())
                run.Start(item);
        }

        public IDisposable Subscribe(IObserver<Unit> observer)
        {
            var run = new Run(this, observer);
            _runs.Add(run);
            foreach (var item in _items.ToArray())
                run.Start(item);
            run.Release();
            return run;
        }

        class Run : IDisposable
        {
            readonly Parallel _parallel;
            readonly IObserver<Unit> _observer;
            readonly List<IDisposable> _subscriptions = new List<IDisposable>();
            int _pending = 1;
            bool _done;

            public Run(Parallel parallel, IObserver<Unit> observer)
            {
                _parallel = parallel;
                _observer = observer;
            }

            public void Start(Func<IObservable<Unit>> item)
            {
                if (_done)
                    return;
                _pending++;
                var subscription = item().Subscribe(_ => { }, Fail, Release);
                if (_done)
                    subscription.Dispose();
                else
                    _subscriptions.Add(subscription);
            }

            public void Release()
            {
                if (_done || --_pending > 0)
                    return;
                Dispose();
                _observer.OnNext(Unit.Default);
                _observer.OnCompleted();
            }

            void Fail(Exception error)
            {
                if (_done)
                    return;
                Dispose();
                _observer.OnError(error);
            }

            public void Dispose()
            {
                _done = true;
                _parallel._runs.Remove(this);
                foreach (var subscription in _subscriptions.ToArray())
                    subscription.Dispose();
                _subscriptions.Clear();
            }
        }
    }

    public static class SequencitExtensions
    {
        public static void SubscribeAndForget<T>(this IObservable<T> source) => source.SubscribeAndForget(_ => { });

        public static void SubscribeAndForget<T>(this IObservable<T> source, Action<T> onNext) =>
            source.Subscribe(onNext, e => UnityEngine.Debug.LogError(e));

        // Continues with the next observable once the source completes; the source's values are dropped.
        public static IObservable<TResult> Then<T, TResult>(this IObservable<T> source, Func<IObservable<TResult>> next) =>
            source.IgnoreElements().Select(_ => default(TResult)).Concat(Observable.Defer(next));

        public static IObservable<TResult> Then<T, TResult>(this IObservable<T> source, IObservable<TResult> next) =>
            source.Then(() => next);

        public static void In<T>(this IObservable<T> source, ISequenceable target) =>
            target.Add(() => source.Select(_ => Unit.Default));

        public static void In<T>(this ISequenceable target, IObservable<T> source) => source.In(target);

        public static void In(this Tween tween, ISequenceable target) => tween.ToObservable().In(target);

        // Emits one Unit and completes when the tween ends; disposing first kills it (completing it to its end value by default).
        public static IObservable<Unit> ToObservable(this Tween tween, bool completeOnDispose = true) =>
            Observable.Create<Unit>(observer =>
            {
                Action finished = () =>
                {
                    observer.OnNext(Unit.Default);
                    observer.OnCompleted();
                };
                if (!tween.IsActive())
                {
                    finished();
                    return Disposable.Empty;
                }
                tween.Finished += finished;
                return Disposable.Create(() =>
                {
                    tween.Finished -= finished;
                    tween.Kill(completeOnDispose);
                });
            });

        public static IDisposable AsDisposable(this Tween tween) => Disposable.Create(() => tween.Kill());
    }
}
