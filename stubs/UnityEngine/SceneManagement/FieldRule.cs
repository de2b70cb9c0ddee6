// Stand-in for what the engine's scene and prefab files give the scripts' serialized fields: the
// fields that a scene does not set are filled as DESIGN.md's rule says. A null list or array
// becomes empty, a [Serializable] class field gets an instance, a string "". A field of an engine
// object type gets a new child object named after the field carrying that component (for art
// assets: a blank placeholder); a field whose type is a project class of which the scene already
// holds one (other than the component itself) gets that one; one of the component's own class
// (a link to a peer, made at run time) stays unset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.SceneManagement
{
    internal static class FieldRule
    {
        private static readonly Assembly EngineAssembly = typeof(Object).Assembly;

        // Abstract engine types get the plain component a scene would carry.
        private static readonly Dictionary<Type, Type> Concrete = new Dictionary<Type, Type>
        {
            { typeof(Collider), typeof(BoxCollider) },
            { typeof(Renderer), typeof(MeshRenderer) },
            { typeof(Component), typeof(Transform) },
            { typeof(Behaviour), null },
            { typeof(MonoBehaviour), null },
        };

        /// <summary>Fills the fields of every project component under the roots.</summary>
        internal static void Fill(IReadOnlyList<GameObject> roots)
        {
            var held = roots.SelectMany(r => r.Walk(true)).SelectMany(g => g._components).ToList();
            var queue = new Queue<Component>(held.Where(IsProject));
            while (queue.Count > 0)
            {
                var c = queue.Dequeue();
                FillObject(c, c.gameObject, held, queue, 0);
            }
        }

        private static bool IsProject(object o) => o != null && o.GetType().Assembly != EngineAssembly;

        private static void FillObject(object target, GameObject owner, List<Component> held, Queue<Component> queue, int depth)
        {
            if (depth > 6) return;
            foreach (var f in FieldSerializer.SerializedFields(target.GetType()))
            {
                if (f.DeclaringType.Assembly == EngineAssembly || f.IsInitOnly) continue;
                var value = f.GetValue(target);
                if (value is Object o ? Object.IsAlive(o) : value != null)
                {
                    if (IsPlainSerializable(value.GetType())) FillObject(value, owner, held, queue, depth + 1);
                    continue;
                }
                var filled = Make(f.FieldType, f.Name, owner, held, queue, depth, target);
                if (filled != null) f.SetValue(target, filled);
            }
        }

        private static bool IsPlainSerializable(Type t) =>
            t.IsClass && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) &&
            t.IsDefined(typeof(SerializableAttribute), false) && t != typeof(string) && !typeof(IDictionary).IsAssignableFrom(t);

        private static object Make(Type type, string name, GameObject owner, List<Component> held, Queue<Component> queue, int depth,
            object target)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (type == typeof(GameObject)) return Child(name, owner).gameObject;
            if (typeof(Transform).IsAssignableFrom(type))
            {
                var t = Child(name, owner);
                return type == typeof(RectTransform) ? t as RectTransform ?? t.gameObject.AddComponent<RectTransform>() : t;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (IsProjectType(type))
                {
                    if (type == target.GetType()) return null;
                    var existing = held.FirstOrDefault(c => type.IsInstanceOfType(c) && !c._destroyed && c != target);
                    if (existing != null) return existing;
                }
                if (Concrete.TryGetValue(type, out var concrete)) type = concrete;
                if (type == null || type.IsAbstract || type.IsInterface) return null;
                var child = Child(name, owner).gameObject;
                var made = child.AddComponent(type);
                foreach (var c in child._components.Where(c => !held.Contains(c)))
                {
                    held.Add(c);
                    if (IsProject(c)) queue.Enqueue(c);
                }
                return made;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (type.IsAbstract) return null;
                var asset = (Object)Object.CreateInstance(type);
                asset.name = name;
                if (IsProjectType(type)) FillObject(asset, owner, held, queue, depth + 1);
                return asset;
            }
            if (IsPlainSerializable(type) && !type.IsAbstract && !type.ContainsGenericParameters &&
                type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                var instance = Object.CreateInstance(type);
                FillObject(instance, owner, held, queue, depth + 1);
                return instance;
            }
            return null;
        }

        private static bool IsProjectType(Type t) => t.Assembly != EngineAssembly;

        private static Transform Child(string name, GameObject owner)
        {
            var go = owner.transform is RectTransform ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            go.transform.SetParentRaw(owner.transform);
            return go.transform;
        }
    }
}
