// Stand-in for UniRx (reactive extensions for Unity): frame-driven scheduler, Observable factories and operators.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    /// <summary>
    /// Only Update exists here; the UniRx enum also has FixedUpdate and EndOfFrame.
    /// </summary>
    public enum FrameCountType
    {
        Update
    }

    // Runs actions on the frame loop: each EngineLoop.Ticked runs what was queued before it and is due
    // (by Time.time, or by Time.frameCount for frame schedules).
    public class MainThreadScheduler
    {
        private readonly List<Item> _queue = new List<Item>();
        private long _count;

        internal MainThreadScheduler()
        {
        }

        public IDisposable Schedule(Action action) => Enqueue(double.MinValue, 0, action);
        public IDisposable Schedule(TimeSpan dueTime, Action action) => Enqueue(Time.time + dueTime.TotalSeconds, 0, action);
        public IDisposable ScheduleFrames(int frames, Action action) => Enqueue(double.MinValue, Time.frameCount + frames, action);

        private Item Enqueue(double due, int frame, Action run)
        {
            lock (_queue)
            {
                var item = new Item { Due = due, Frame = frame, Order = _count++, Run = run };
                _queue.Add(item);
                return item;
            }
        }

        internal void Drain()
        {
            var now = Time.time;
            var frame = Time.frameCount;
            List<Item> ready;
            lock (_queue)
            {
                ready = _queue.Where(i => i.Due <= now && i.Frame <= frame).OrderBy(i => i.Due).ThenBy(i => i.Order).ToList();
                _queue.RemoveAll(i => i.Due <= now && i.Frame <= frame);
            }
            foreach (var item in ready)
                Scheduler.Guard(item.Invoke);
        }

        internal void Clear()
        {
            lock (_queue)
                _queue.Clear();
        }

        private class Item : IDisposable
        {
            public double Due;
            public int Frame;
            public long Order;
            public Action Run;
            private bool _cancelled;

            public void Invoke()
            {
                if (!_cancelled)
                    Run();
            }

            public void Dispose() => _cancelled = true;
        }
    }

    /// <summary>
    /// Only MainThread is offered here, and MainThreadScheduler is not an IScheduler, so it cannot
    /// be handed to operators as one; UniRx's Scheduler also gives Immediate, CurrentThread and
    /// ThreadPool.
    /// </summary>
    public static class Scheduler
    {
        public static readonly MainThreadScheduler MainThread = new MainThreadScheduler();

        internal static event Action Tick;
        private static bool _sweeping;

        static Scheduler()
        {
            EngineLoop.Ticked += () =>
            {
                Raise();
                MainThread.Drain();
                // Objects destroyed at the end of this frame are noticed at the start of the next one.
                EngineLoop.Post(Sweep);
            };
            EngineLoop.Resetting += () =>
            {
                Sweep();
                Tick = null;
                MainThread.Clear();
            };
        }

        // Completes the watchers of destroyed objects (AddTo, TakeUntilDestroy, triggers) without ticking the others.
        private static void Sweep()
        {
            _sweeping = true;
            Raise();
            _sweeping = false;
        }

        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private static void Raise()
        {
            foreach (Action handler in Tick?.GetInvocationList() ?? Array.Empty<Delegate>())
                Guard(handler);
        }

        // An observable whose tick runs once a frame; it completes when the owner (if any) is destroyed.
        internal static IObservable<T> PerFrame<T>(UnityEngine.Object owner, Func<IObserver<T>, Action> start, bool signalDestroy = false) =>
            Rx.Create<T>(o =>
            {
                var tick = start(o);
                Action handler = null;
                handler = () =>
                {
                    if (!ReferenceEquals(owner, null) && owner == null)
                    {
                        Tick -= handler;
                        if (signalDestroy)
                            o.OnNext(default);
                        o.OnCompleted();
                    }
                    else if (!_sweeping)
                        tick();
                };
                Tick += handler;
                return Disposable.Create(() => Tick -= handler);
            });

        internal static IObservable<Unit> Destroyed(UnityEngine.Object owner) => PerFrame<Unit>(owner, o => () => { }, true);
    }

    public static class Observable
    {
        // Factories

        public static IObservable<T> Return<T>(T value) => Rx.Return(value, ImmediateScheduler.Instance);
        public static IObservable<Unit> ReturnUnit() => Return(Unit.Default);
        public static IObservable<T> Empty<T>() => Rx.Empty<T>(ImmediateScheduler.Instance);
        public static IObservable<T> Throw<T>(Exception error) => Rx.Throw<T>(error, ImmediateScheduler.Instance);
        public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe) => Rx.Create(subscribe);
        public static IObservable<T> Defer<T>(Func<IObservable<T>> factory) => Rx.Defer(factory);

        public static IObservable<long> TimerFrame(int dueFrameCount = 1) => Rx.Create<long>(o => Scheduler.MainThread.ScheduleFrames(dueFrameCount, () =>
        {
            o.OnNext(0);
            o.OnCompleted();
        }));

        /// <summary>
        /// frameCountType is ignored and the value always comes from the next Update tick, where
        /// UniRx also honours FixedUpdate and EndOfFrame.
        /// </summary>
        public static IObservable<Unit> NextFrame(FrameCountType frameCountType = FrameCountType.Update) => TimerFrame(1).AsUnitObservable();
        public static IObservable<bool> EveryApplicationPause() => FromEvent<bool>(h => EngineLoop.Paused += h, h => EngineLoop.Paused -= h);

        public static IObservable<T> FromEvent<T>(Action<Action<T>> addHandler, Action<Action<T>> removeHandler) => Rx.Create<T>(o =>
        {
            Action<T> handler = o.OnNext;
            addHandler(handler);
            return Disposable.Create(() => removeHandler(handler));
        });

        public static IObservable<T> Merge<T>(params IObservable<T>[] sources) => Rx.Merge(sources);

        // One Unit once every source has completed.
        public static IObservable<Unit> WhenAll(params IObservable<Unit>[] sources) => Rx.Merge(sources).AsSingleUnitObservable();

        // Operators (forwarded to System.Reactive)

        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector) => Rx.Select(source, selector);
        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.Where(source, predicate);
        public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, Func<T, IObservable<TR>> selector) => Rx.SelectMany(source, selector);

        // After the source's last value, continues with the observable made from it (nothing if the source had none).
        public static IObservable<TR> ContinueWith<T, TR>(this IObservable<T> source, Func<T, IObservable<TR>> selector) =>
            Rx.SelectMany(Rx.TakeLast(source, 1, ImmediateScheduler.Instance), selector);

        public static IObservable<T> Skip<T>(this IObservable<T> source, int count) => Rx.Skip(source, count);
        public static IObservable<T> FirstOrDefault<T>(this IObservable<T> source) => Rx.FirstOrDefaultAsync(source);
        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext) => Rx.Do(source, onNext);

        public static IObservable<T> DoOnCompleted<T>(this IObservable<T> source, Action onCompleted) => Rx.Do(source, _ => { }, onCompleted);
        public static IObservable<T> DoOnError<T>(this IObservable<T> source, Action<Exception> onError) => Rx.Do(source, _ => { }, onError);

        public static IObservable<T> Catch<T, TException>(this IObservable<T> source, Func<TException, IObservable<T>> handler) where TException : Exception =>
            Rx.Catch(source, handler);

        public static IObservable<T> CatchIgnore<T>(this IObservable<T> source) => Rx.Catch(source, Empty<T>());

        public static IObservable<TR> CombineLatest<T1, T2, TR>(this IObservable<T1> first, IObservable<T2> second, Func<T1, T2, TR> selector) =>
            Rx.CombineLatest(first, second, selector);

        public static IObservable<TR> CombineLatest<T1, T2, T3, TR>(this IObservable<T1> first, IObservable<T2> second, IObservable<T3> third, Func<T1, T2, T3, TR> selector) =>
            Rx.CombineLatest(first, second, third, selector);

        public static IObservable<T> StartWith<T>(this IObservable<T> source, T value) => Rx.StartWith(source, ImmediateScheduler.Instance, value);

        /// <summary>
        /// Completion waits for the frame tick or sweep that finds the target destroyed, where
        /// UniRx completes from the target's OnDestroy.
        /// </summary>
        public static IObservable<T> TakeUntilDestroy<T>(this IObservable<T> source, UnityEngine.Object target) => Rx.TakeUntil(source, Scheduler.Destroyed(target));
        public static IObservable<Unit> AsUnitObservable<T>(this IObservable<T> source) => Rx.Select(source, _ => Unit.Default);

        // One Unit once the source has completed.
        public static IObservable<Unit> AsSingleUnitObservable<T>(this IObservable<T> source) => Rx.Aggregate(source, Unit.Default, (u, _) => u);

        // Frame-driven operators

        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime) => Rx.Create<T>(o =>
        {
            var live = true;
            Action<Action> schedule = a => Scheduler.MainThread.Schedule(dueTime, () =>
            {
                if (live)
                    a();
            });
            var subscription = source.Subscribe(x => schedule(() => o.OnNext(x)), o.OnError, () => schedule(o.OnCompleted));
            return Disposable.Create(() =>
            {
                live = false;
                subscription.Dispose();
            });
        });

        // The last value of each frame, emitted at the end of that frame.
        public static IObservable<T> ThrottleOncePerFrame<T>(this IObservable<T> source) => Rx.Create<T>(o =>
        {
            IDisposable pending = null;
            var last = default(T);
            var subscription = source.Subscribe(x =>
            {
                last = x;
                pending = pending ?? Scheduler.MainThread.Schedule(() =>
                {
                    pending = null;
                    o.OnNext(last);
                });
            }, o.OnError, () =>
            {
                if (pending != null)
                {
                    pending.Dispose();
                    o.OnNext(last);
                }
                o.OnCompleted();
            });
            return Disposable.Create(() =>
            {
                subscription.Dispose();
                pending?.Dispose();
            });
        });
    }
}
