// Stand-in for UniRx (reactive extensions for Unity): Unit, ReactiveProperty family, Subject, disposables.
using System;
using System.Collections.Generic;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public struct Unit
    {
        public static Unit Default => default;
    }

    public interface IReadOnlyReactiveProperty<T> : IObservable<T>
    {
        T Value { get; }
    }

    // Emits its value on subscribe and each change (a set to an equal value is no change).
    public class ReactiveProperty<T> : IReadOnlyReactiveProperty<T>, IDisposable
    {
        private readonly System.Reactive.Subjects.Subject<T> _changes = new System.Reactive.Subjects.Subject<T>();
        private T _value;
        private bool _disposed;

        public ReactiveProperty()
        {
        }

        public ReactiveProperty(T initialValue)
        {
            _value = initialValue;
        }

        public T Value
        {
            get => _value;
            set
            {
                if (!EqualityComparer<T>.Default.Equals(_value, value))
                    SetValueAndForceNotify(value);
            }
        }

        public void SetValueAndForceNotify(T value)
        {
            _value = value;
            _changes.OnNext(value);
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (_disposed)
            {
                observer.OnCompleted();
                return Disposable.Empty;
            }
            var subscription = _changes.Subscribe(observer);
            observer.OnNext(_value);
            return subscription;
        }

        public void Dispose()
        {
            if (_disposed)
                return;
            _disposed = true;
            _changes.OnCompleted();
        }
    }

    public class BoolReactiveProperty : ReactiveProperty<bool>
    {
        public BoolReactiveProperty() { }
        public BoolReactiveProperty(bool value) : base(value) { }
    }

    public class IntReactiveProperty : ReactiveProperty<int>
    {
        public IntReactiveProperty() { }
        public IntReactiveProperty(int value) : base(value) { }
    }

    public class FloatReactiveProperty : ReactiveProperty<float>
    {
        public FloatReactiveProperty() { }
        public FloatReactiveProperty(float value) : base(value) { }
    }

    // Follows its source from construction on; emits its latest value on subscribe once it has one.
    public class ReadOnlyReactiveProperty<T> : IReadOnlyReactiveProperty<T>
    {
        private readonly ReactiveProperty<T> _inner = new ReactiveProperty<T>();
        private bool _hasValue;

        public ReadOnlyReactiveProperty(IObservable<T> source)
        {
            // Source errors are dropped here, and the source subscription is never released
            // because this class has no Dispose; UniRx's ReadOnlyReactiveProperty passes errors on
            // to its subscribers and drops the source on Dispose.
            source.Subscribe(x =>
            {
                if (_hasValue)
                    _inner.Value = x;
                else
                {
                    _hasValue = true;
                    _inner.SetValueAndForceNotify(x);
                }
            }, e => { }, _inner.Dispose);
        }

        public T Value => _inner.Value;
        public IDisposable Subscribe(IObserver<T> observer) => (_hasValue ? _inner : Rx.Skip(_inner, 1)).Subscribe(observer);
    }

    public static class ReactivePropertyExtensions
    {
        public static ReadOnlyReactiveProperty<T> ToReadOnlyReactiveProperty<T>(this IObservable<T> source) => new ReadOnlyReactiveProperty<T>(source);
    }

    /// <summary>
    /// Only OnNext is offered here, with no OnCompleted or OnError, and the class is not an
    /// observer; UniRx's Subject implements both sides.
    /// </summary>
    public class Subject<T> : IObservable<T>
    {
        private readonly System.Reactive.Subjects.Subject<T> _subject = new System.Reactive.Subjects.Subject<T>();

        public void OnNext(T value) => _subject.OnNext(value);
        public IDisposable Subscribe(IObserver<T> observer) => _subject.Subscribe(observer);
    }

    public static class Disposable
    {
        public static readonly IDisposable Empty = System.Reactive.Disposables.Disposable.Empty;

        public static IDisposable Create(Action dispose) => System.Reactive.Disposables.Disposable.Create(dispose);
    }

    // Disposes its items together; an item added after Dispose is disposed at once.
    public class CompositeDisposable : IDisposable
    {
        private readonly List<IDisposable> _items = new List<IDisposable>();
        private bool _disposed;

        public void Add(IDisposable item)
        {
            if (_disposed)
                item.Dispose();
            else
                _items.Add(item);
        }

        public void Dispose()
        {
            if (_disposed)
                return;
            _disposed = true;
            _items.ForEach(x => x.Dispose());
            _items.Clear();
        }
    }

    public static class DisposableExtensions
    {
        // Disposed once the object (component or game object) is destroyed.
        public static T AddTo<T>(this T disposable, UnityEngine.Object owner) where T : IDisposable
        {
            // Disposal waits for the next frame tick or sweep that finds the owner destroyed, even
            // one already destroyed; UniRx disposes from the owner's OnDestroy, and at once for an
            // owner already gone.
            Scheduler.Destroyed(owner).Subscribe(_ => disposable.Dispose());
            return disposable;
        }
    }
}
