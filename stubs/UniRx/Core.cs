// Stand-in for UniRx (reactive extensions for Unity): Unit, ReactiveProperty family, Subject, disposables.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public struct Unit : IEquatable<Unit>
    {
        public static Unit Default => default;
        public bool Equals(Unit other) => true;
        public override string ToString() => "()";
    }

    public interface IReadOnlyReactiveProperty<T> : IObservable<T>
    {
        T Value { get; }
        bool HasValue { get; }
    }

    public interface IReactiveProperty<T> : IReadOnlyReactiveProperty<T>
    {
        new T Value { get; set; }
    }

    // Emits its value on subscribe and each change (a set to an equal value is no change).
    public class ReactiveProperty<T> : IReactiveProperty<T>, IDisposable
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

        public bool HasValue => true;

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

        public override string ToString() => _value?.ToString();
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
    public class ReadOnlyReactiveProperty<T> : IReadOnlyReactiveProperty<T>, IDisposable
    {
        private readonly ReactiveProperty<T> _inner = new ReactiveProperty<T>();
        private readonly IDisposable _source;

        public ReadOnlyReactiveProperty(IObservable<T> source)
        {
            _source = source.Subscribe(x =>
            {
                if (HasValue)
                    _inner.Value = x;
                else
                {
                    HasValue = true;
                    _inner.SetValueAndForceNotify(x);
                }
            }, e => { }, _inner.Dispose);
        }

        public T Value => _inner.Value;
        public bool HasValue { get; private set; }

        public IDisposable Subscribe(IObserver<T> observer) => (HasValue ? _inner : Rx.Skip(_inner, 1)).Subscribe(observer);

        public void Dispose()
        {
            _source.Dispose();
            _inner.Dispose();
        }

    }

    public static class ReactivePropertyExtensions
    {
        public static ReadOnlyReactiveProperty<T> ToReadOnlyReactiveProperty<T>(this IObservable<T> source) => new ReadOnlyReactiveProperty<T>(source);

        public static ReactiveProperty<T> ToReactiveProperty<T>(this IObservable<T> source, T initialValue = default)
        {
            var property = new ReactiveProperty<T>(initialValue);
            source.Subscribe(x => property.Value = x);
            return property;
        }
    }

    public class Subject<T> : ISubject<T>, IDisposable
    {
        private readonly System.Reactive.Subjects.Subject<T> _subject = new System.Reactive.Subjects.Subject<T>();

        public bool HasObservers => _subject.HasObservers;
        public void OnNext(T value) => _subject.OnNext(value);
        public void OnError(Exception error) => _subject.OnError(error);
        public void OnCompleted() => _subject.OnCompleted();
        public IDisposable Subscribe(IObserver<T> observer) => _subject.Subscribe(observer);
        public void Dispose() => _subject.Dispose();
    }

    public static class Disposable
    {
        public static readonly IDisposable Empty = System.Reactive.Disposables.Disposable.Empty;

        public static IDisposable Create(Action dispose) => System.Reactive.Disposables.Disposable.Create(dispose);
    }

    // Disposes its items together; an item added after Dispose is disposed at once.
    public class CompositeDisposable : ICollection<IDisposable>, IDisposable
    {
        private readonly List<IDisposable> _items = new List<IDisposable>();

        public CompositeDisposable(params IDisposable[] items)
        {
            _items.AddRange(items);
        }

        public bool IsDisposed { get; private set; }
        public int Count => _items.Count;
        public bool IsReadOnly => false;

        public void Add(IDisposable item)
        {
            if (IsDisposed)
                item.Dispose();
            else
                _items.Add(item);
        }

        public bool Remove(IDisposable item)
        {
            if (!_items.Remove(item))
                return false;
            item.Dispose();
            return true;
        }

        public void Clear()
        {
            var items = _items.ToArray();
            _items.Clear();
            foreach (var item in items)
                item.Dispose();
        }

        public void Dispose()
        {
            if (IsDisposed)
                return;
            IsDisposed = true;
            Clear();
        }

        public bool Contains(IDisposable item) => _items.Contains(item);
        public void CopyTo(IDisposable[] array, int index) => _items.CopyTo(array, index);
        public IEnumerator<IDisposable> GetEnumerator() => _items.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, ICollection<IDisposable> container) where T : IDisposable
        {
            container.Add(disposable);
            return disposable;
        }

        // Disposed once the object (component or game object) is destroyed.
        public static T AddTo<T>(this T disposable, UnityEngine.Object owner) where T : IDisposable
        {
            Scheduler.Destroyed(owner).Subscribe(_ => disposable.Dispose());
            return disposable;
        }
    }
}
