// Stand-in for the engine's object model (UnityEngine.Object): names, destroy at the end of the
// frame (a destroyed object compares equal to null), Instantiate as a deep copy of a GameObject
// hierarchy with references inside the copy pointing into the copy, and object lookup.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        private static int _nextId;
        [NonSerialized] private readonly int _id = ++_nextId;
        [NonSerialized] internal bool _destroyed;
        [SerializeField] private string m_Name = "";
        public HideFlags hideFlags;

        public virtual string name { get => m_Name; set => m_Name = value ?? ""; }
        public int GetInstanceID() => _id;
        public override int GetHashCode() => _id;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !IsAlive(this);
        /// <summary>
        /// The type is shown by its short name, as in "Cube (GameObject)". Unity shows the full
        /// name, as in "Cube (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => $"{name} ({GetType().Name})";

        internal static bool IsAlive(Object o) => !ReferenceEquals(o, null) && !o._destroyed;
        public static implicit operator bool(Object o) => IsAlive(o);
        public static bool operator ==(Object a, Object b)
        {
            var aa = IsAlive(a);
            var ba = IsAlive(b);
            if (!aa || !ba) return aa == ba;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (!IsAlive(obj)) return;
            Engine.QueueDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);
        /// <summary>
        /// allowDestroyingAssets is ignored here, so any live object is destroyed at once. Unity
        /// refuses to destroy an asset unless this argument is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (!IsAlive(obj)) return;
            Engine.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) SceneManagement.SceneManager.MoveToDontDestroy(go.transform.root.gameObject);
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            (T)Instantiate((Object)original, parent, worldPositionStays);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Instantiate((Object)original, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)Instantiate((Object)original, position, rotation, parent);

        public static Object Instantiate(Object original) => Clone(original, null, false, null, null);
        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays) =>
            Clone(original, parent, worldPositionStays, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
            Clone(original, null, true, position, rotation);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) =>
            Clone(original, parent, true, position, rotation);

        private static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position,
            Quaternion? rotation)
        {
            if (!IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null)
            {
                // An asset (material, sprite, scriptable object...): a field-by-field copy.
                var map = new Dictionary<object, object>();
                var copy = (Object)CreateInstance(original.GetType());
                map[original] = copy;
                FieldSerializer.CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject so) Engine.Awaken(so);
                return copy;
            }

            var mapping = new Dictionary<object, object>();
            var clone = CloneHierarchy(sourceGo, mapping);
            foreach (var pair in mapping.ToList())
                if (pair.Key is Component)
                    FieldSerializer.CopyFields(pair.Key, pair.Value, mapping);
            clone.name = sourceGo.name + "(Clone)";
            var t = clone.transform;
            if (parent != null)
            {
                t.SetParentRaw(parent);
                if (worldPositionStays && position == null)
                {
                    t.position = sourceGo.transform.position;
                    t.rotation = sourceGo.transform.rotation;
                }
            }
            else
            {
                SceneManagement.SceneManager.AddRoot(clone);
            }
            if (position != null) t.position = position.Value;
            if (rotation != null) t.rotation = rotation.Value;
            Engine.Activate(clone);
            return original is GameObject ? clone : (Object)mapping[original];
        }

        private static GameObject CloneHierarchy(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source, map);
            foreach (Transform child in source.transform.Children.ToList())
            {
                var c = CloneHierarchy(child.gameObject, map);
                c.transform.SetParentRaw(go.transform);
            }
            return go;
        }

        internal static object CreateInstance(Type t) => Activator.CreateInstance(t, true);

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T), false);
        public static Object FindObjectOfType(Type type) => FindObjectOfType(type, false);
        public static Object FindObjectOfType(Type type, bool includeInactive) =>
            Engine.AllComponents(includeInactive).FirstOrDefault(type.IsInstanceOfType);
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type) =>
            Engine.AllComponents(false).Where(type.IsInstanceOfType).Cast<Object>().ToArray();
    }

    // The engine's serialization rules as Instantiate applies them: public or [SerializeField]
    // fields of serializable types are copied; references to objects inside the copied hierarchy
    // point into the copy; [Serializable] classes, lists and arrays are copied by value.
    internal static class FieldSerializer
    {
        private static readonly Dictionary<Type, FieldInfo[]> Fields = new Dictionary<Type, FieldInfo[]>();
        private static readonly Assembly EngineAssembly = typeof(Object).Assembly;

        internal static FieldInfo[] SerializedFields(Type type)
        {
            lock (Fields)
            {
                if (Fields.TryGetValue(type, out var cached)) return cached;
                var list = new List<FieldInfo>();
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                                                  BindingFlags.DeclaredOnly))
                    {
                        if (f.IsNotSerialized || f.IsInitOnly && !(t.Assembly == EngineAssembly)) continue;
                        var own = t.Assembly == EngineAssembly;
                        if (own || f.IsPublic || f.IsDefined(typeof(SerializeField), true))
                            list.Add(f);
                    }
                }
                return Fields[type] = list.ToArray();
            }
        }

        internal static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (var f in SerializedFields(from.GetType()))
            {
                if (f.IsInitOnly && f.FieldType.IsValueType) continue;
                var value = f.GetValue(from);
                if (TryCopyValue(value, map, 0, out var copy)) f.SetValue(to, copy);
            }
        }

        private static bool TryCopyValue(object value, Dictionary<object, object> map, int depth, out object copy)
        {
            copy = value;
            if (value == null) return true;
            if (value is Object o)
            {
                copy = map.TryGetValue(o, out var mapped) ? mapped : o;
                return true;
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || type.IsValueType) return true;
            if (depth > 7) return false;
            if (value is Array array)
            {
                var et = type.GetElementType();
                var a = Array.CreateInstance(et, array.Length);
                for (var i = 0; i < array.Length; i++)
                    if (TryCopyValue(array.GetValue(i), map, depth + 1, out var e)) a.SetValue(e, i);
                copy = a;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value)
                    l.Add(TryCopyValue(item, map, depth + 1, out var e) ? e : null);
                copy = l;
                return true;
            }
            // The new instance is built from the value's runtime type, so a derived class keeps
            // its own type and fields in the copy. Unity instead rebuilds a field without
            // [SerializeReference] as the field's declared type.
            if (type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type) &&
                !(value is IDictionary))
            {
                object instance;
                try { instance = Object.CreateInstance(type); }
                catch (MissingMethodException) { instance = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type); }
                foreach (var f in SerializedFields(type))
                {
                    if (f.IsInitOnly && f.FieldType.IsValueType) continue;
                    if (TryCopyValue(f.GetValue(value), map, depth + 1, out var e)) f.SetValue(instance, e);
                }
                copy = instance;
                return true;
            }
            // The engine does not serialize this value: the copy keeps what its constructor set.
            return false;
        }
    }
}
