// Stand-in for UniRx (not served by NuGet): ReactiveProperty and its serializable forms, Subscribe, CompositeDisposable.
// Subscribing hears the current value at once; assigning notifies only on a change; adding to a disposed
// CompositeDisposable disposes the item at once. UniRx.Async's UniTask is in UniTask.cs.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    public interface IReadOnlyReactiveProperty<T> : IObservable<T>
    {
        T Value { get; }
    }

    [Serializable]
    public class ReactiveProperty<T> : IReadOnlyReactiveProperty<T>, IDisposable
    {
        [SerializeField] private T value;
        [NonSerialized] private List<IObserver<T>> _observers = new List<IObserver<T>>();

        public ReactiveProperty()
        {
        }

        public ReactiveProperty(T initialValue)
        {
            value = initialValue;
        }

        private List<IObserver<T>> Observers => _observers ??= new List<IObserver<T>>();

        public T Value
        {
            get => value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value))
                    return;
                SetValueAndForceNotify(value);
            }
        }

        public bool HasValue => true;

        public void SetValueAndForceNotify(T newValue)
        {
            value = newValue;
            foreach (var observer in Observers.ToArray())
                observer.OnNext(newValue);
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            Observers.Add(observer);
            observer.OnNext(value);
            return new Subscription(() => Observers.Remove(observer));
        }

        /// <summary>
        /// Unlike UniRx, which marks the property disposed so that a later Subscribe gets only
        /// OnCompleted, this stub keeps no such flag: a subscriber added after Dispose is stored,
        /// hears the current value at once and hears later changes too.
        /// </summary>
        public void Dispose()
        {
            foreach (var observer in Observers.ToArray())
                observer.OnCompleted();
            Observers.Clear();
        }

        public override string ToString() => value == null ? "(null)" : value.ToString();
    }

    [Serializable]
    public class BoolReactiveProperty : ReactiveProperty<bool>
    {
        public BoolReactiveProperty()
        {
        }

        public BoolReactiveProperty(bool initialValue) : base(initialValue)
        {
        }
    }

    [Serializable]
    public class IntReactiveProperty : ReactiveProperty<int>
    {
        public IntReactiveProperty()
        {
        }

        public IntReactiveProperty(int initialValue) : base(initialValue)
        {
        }
    }

    [Serializable]
    public class LongReactiveProperty : ReactiveProperty<long>
    {
        public LongReactiveProperty()
        {
        }

        public LongReactiveProperty(long initialValue) : base(initialValue)
        {
        }
    }

    [Serializable]
    public class FloatReactiveProperty : ReactiveProperty<float>
    {
        public FloatReactiveProperty()
        {
        }

        public FloatReactiveProperty(float initialValue) : base(initialValue)
        {
        }
    }

    [Serializable]
    public class StringReactiveProperty : ReactiveProperty<string>
    {
        public StringReactiveProperty()
        {
        }

        public StringReactiveProperty(string initialValue) : base(initialValue)
        {
        }
    }

    internal sealed class Subscription : IDisposable
    {
        private Action _dispose;

        public Subscription(Action dispose)
        {
            _dispose = dispose;
        }

        public void Dispose()
        {
            _dispose?.Invoke();
            _dispose = null;
        }
    }

    internal sealed class ActionObserver<T> : IObserver<T>
    {
        private readonly Action<T> _onNext;

        public ActionObserver(Action<T> onNext)
        {
            _onNext = onNext;
        }

        public void OnNext(T value) => _onNext(value);

        public void OnError(Exception error) => throw error;

        public void OnCompleted()
        {
        }
    }

    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
            => source.Subscribe(new ActionObserver<T>(onNext));
    }

    public sealed class CompositeDisposable : IDisposable
    {
        private readonly List<IDisposable> _items = new List<IDisposable>();

        public bool IsDisposed { get; private set; }

        public int Count => _items.Count;

        public void Add(IDisposable item)
        {
            if (IsDisposed)
            {
                item.Dispose();
                return;
            }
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
    }
}
