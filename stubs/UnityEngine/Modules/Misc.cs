// Stand-in for two small engine namespaces: UnityEngine.Pool (a plain object pool and a list
// pool) and UnityEngine.Serialization (the FormerlySerializedAs attribute, which names a field's
// old serialized name).
using System;
using System.Collections.Generic;

namespace UnityEngine.Pool
{
    // Keeps released objects for reuse; Get makes a new one when none is kept.
    public class ObjectPool<T> : IDisposable where T : class
    {
        private readonly Stack<T> _kept = new Stack<T>();
        private readonly Func<T> _create;
        private readonly Action<T> _onGet, _onRelease, _onDestroy;
        private readonly bool _collectionCheck;
        private readonly int _maxSize;

        public ObjectPool(Func<T> createFunc, Action<T> actionOnGet = null, Action<T> actionOnRelease = null,
            Action<T> actionOnDestroy = null, bool collectionCheck = true, int defaultCapacity = 10, int maxSize = 10000)
        {
            _create = createFunc ?? throw new ArgumentNullException(nameof(createFunc));
            if (maxSize <= 0) throw new ArgumentException("Max Size must be greater than 0", nameof(maxSize));
            _onGet = actionOnGet;
            _onRelease = actionOnRelease;
            _onDestroy = actionOnDestroy;
            _collectionCheck = collectionCheck;
            _maxSize = maxSize;
        }

        public int CountAll { get; private set; }
        public int CountInactive => _kept.Count;
        public int CountActive => CountAll - CountInactive;

        public T Get()
        {
            T item;
            if (_kept.Count == 0)
            {
                item = _create();
                CountAll++;
            }
            else item = _kept.Pop();
            _onGet?.Invoke(item);
            return item;
        }

        public void Release(T element)
        {
            if (_collectionCheck && _kept.Contains(element))
                throw new InvalidOperationException("Trying to release an object that has already been released to the pool.");
            _onRelease?.Invoke(element);
            if (_kept.Count < _maxSize) _kept.Push(element);
            else
            {
                CountAll--;
                _onDestroy?.Invoke(element);
            }
        }

        public void Clear()
        {
            if (_onDestroy != null)
                foreach (var item in _kept) _onDestroy(item);
            _kept.Clear();
            CountAll = 0;
        }

        public void Dispose() => Clear();
    }

    public static class ListPool<T>
    {
        private static readonly ObjectPool<List<T>> Pool = new ObjectPool<List<T>>(() => new List<T>(), null, l => l.Clear());

        public static List<T> Get() => Pool.Get();
        public static void Release(List<T> toRelease) => Pool.Release(toRelease);
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        private readonly string m_oldName;
        public FormerlySerializedAsAttribute(string oldName) { m_oldName = oldName; }
        public string oldName => m_oldName;
    }
}
