// Stand-in for two small engine namespaces: UnityEngine.Serialization (the attribute naming the
// earlier name a field was saved under) and UnityEngine.Pool, which src/ imports but never uses:
// a namespace exists only when it holds a type, so it has one internal marker class.
using System;

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}

namespace UnityEngine.Pool
{
    internal static class NamespaceMarker { }
}
