// Stand-in for two small engine namespaces: UnityEngine.Serialization (the attribute naming the
// earlier name a field was saved under) and UnityEngine.Pool, which src/ imports (a list pool).
using System;
using System.Collections.Generic;

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { this.oldName = oldName; }

        public string oldName { get; }
    }
}

namespace UnityEngine.Pool
{
    /// <summary>Lends empty lists and takes them back for reuse.</summary>
    public static class ListPool<T>
    {
        private static readonly Stack<List<T>> Free = new Stack<List<T>>();

        public static List<T> Get()
        {
            lock (Free) return Free.Count > 0 ? Free.Pop() : new List<T>();
        }

        public static void Release(List<T> list)
        {
            list.Clear();
            lock (Free) Free.Push(list);
        }
    }
}
