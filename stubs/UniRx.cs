// Stand-in for UniRx: ReactiveCollection with its add and remove streams, Subscribe with an action, CompositeDisposable.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace UniRx
{
    /// <summary>
    /// Carries only the value here; UniRx's add and remove events also give the item's index.
    /// </summary>
    public struct CollectionAddEvent<T>
    {
        public T Value;
    }

    public struct CollectionRemoveEvent<T>
    {
        public T Value;
    }

    /// <summary>
    /// Replacing an item or clearing the collection raises nothing here, while UniRx reports these
    /// on its replace and reset streams.
    /// </summary>
    public class ReactiveCollection<T> : Collection<T>
    {
        readonly Subject<CollectionAddEvent<T>> _add = new Subject<CollectionAddEvent<T>>();
        readonly Subject<CollectionRemoveEvent<T>> _remove = new Subject<CollectionRemoveEvent<T>>();

        public IObservable<CollectionAddEvent<T>> ObserveAdd() => _add;

        public IObservable<CollectionRemoveEvent<T>> ObserveRemove() => _remove;

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            _add.OnNext(new CollectionAddEvent<T> { Value = item });
        }

        protected override void RemoveItem(int index)
        {
            T item = this[index];
            base.RemoveItem(index);
            _remove.OnNext(new CollectionRemoveEvent<T> { Value = item });
        }
    }

    class Subject<T> : IObservable<T>
    {
        readonly List<IObserver<T>> _observers = new List<IObserver<T>>();

        public void OnNext(T value)
        {
            foreach (var observer in _observers.ToArray()) observer.OnNext(value);
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            _observers.Add(observer);
            return new Subscription(() => _observers.Remove(observer));
        }
    }

    class Subscription : IDisposable
    {
        Action _dispose;

        public Subscription(Action dispose) { _dispose = dispose; }

        public void Dispose()
        {
            _dispose?.Invoke();
            _dispose = null;
        }
    }

    class ActionObserver<T> : IObserver<T>
    {
        readonly Action<T> _onNext;

        public ActionObserver(Action<T> onNext) { _onNext = onNext; }

        public void OnNext(T value) => _onNext(value);

        public void OnError(Exception error) => throw error;

        public void OnCompleted() { }
    }

    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) => source.Subscribe(new ActionObserver<T>(onNext));
    }

    // Nothing in the app adds to it: disposing it has nothing to release.
    public sealed class CompositeDisposable : IDisposable
    {
        public void Dispose() { }
    }
}
