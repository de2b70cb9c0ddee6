// Stand-in for the engine's GameObject and Component: active state, tag, layer, the component
// list and lookups through the hierarchy.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> _components = new List<Component>();
        [NonSerialized] internal Scene _scene;
        [NonSerialized] internal bool _isAsset;
        private bool m_IsActive = true;
        /// <summary>
        /// Any string can be stored as a tag here, while Unity throws when a tag that is not
        /// defined in the project is assigned.
        /// </summary>
        public string tag = "Untagged";
        /// <summary>
        /// Any int is accepted as a layer in this stub, while Unity rejects, with an error, a layer
        /// outside 0 to 31.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            var rect = components.Any(c => typeof(RectTransform).IsAssignableFrom(c));
            _components.Add(rect ? new RectTransform() : new Transform());
            _components[0]._gameObject = this;
            SceneManager.AddRoot(this);
            foreach (var c in components)
                if (!typeof(Transform).IsAssignableFrom(c))
                    AddComponent(c);
        }

        // A copy for Instantiate: the same component types, fields copied afterwards.
        internal GameObject(GameObject source, Dictionary<object, object> map)
        {
            map[source] = this;
            name = source.name;
            m_IsActive = source.m_IsActive;
            tag = source.tag;
            layer = source.layer;
            hideFlags = source.hideFlags;
            foreach (var c in source._components.Where(c => !c._destroyed))
            {
                var copy = (Component)CreateInstance(c.GetType());
                copy._gameObject = this;
                _components.Add(copy);
                map[c] = copy;
            }
        }

        public Transform transform => (Transform)_components[0];
        public GameObject gameObject => this;
        public Scene scene => transform.root.gameObject._scene;
        public bool activeSelf => m_IsActive;
        public bool activeInHierarchy => !_destroyed && !_isAsset && IsActiveUp();

        internal bool IsActiveUp()
        {
            for (var t = transform; t != null; t = t.parent)
                if (!t.gameObject.m_IsActive) return false;
            return true;
        }

        public void SetActive(bool value)
        {
            if (m_IsActive == value) return;
            var wasActive = activeInHierarchy;
            if (!value && wasActive) Engine.Deactivate(this);
            m_IsActive = value;
            if (value && activeInHierarchy) Engine.Activate(this);
        }

        /// <summary>
        /// A tag that is not defined simply compares unequal here, while Unity reports an error for
        /// it.
        /// </summary>
        public bool CompareTag(string t) => tag == t;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.m_Type0) == null)
                    AddComponent(req.m_Type0);
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(transform is RectTransform))
                {
                    var rt = new RectTransform();
                    rt._gameObject = this;
                    transform.MoveInto(rt);
                    _components[0] = rt;
                    return rt;
                }
                return null;
            }
            if (Attribute.IsDefined(type, typeof(DisallowMultipleComponent)) && GetComponent(type) != null)
                return null;
            var c = (Component)CreateInstance(type);
            c._gameObject = this;
            _components.Add(c);
            Engine.Added(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => _components.FirstOrDefault(c => !c._destroyed && type.IsInstanceOfType(c));
        public T[] GetComponents<T>() => _components.Where(c => !c._destroyed && c is T).Cast<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>(false).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) =>
            Walk(includeInactive).SelectMany(g => g._components).Where(c => !c._destroyed && c is T).Cast<T>().ToArray();

        public T GetComponentInParent<T>() => GetComponentsInParent<T>().FirstOrDefault();
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            for (var t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy)
                    result.AddRange(t.gameObject.GetComponents<T>());
            return result.ToArray();
        }

        // This object and its descendants, depth first; inactive branches only when asked.
        internal IEnumerable<GameObject> Walk(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            var stack = new Stack<Transform>();
            stack.Push(transform);
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                if (t._destroyed || !includeInactive && !t.gameObject.activeSelf) continue;
                yield return t.gameObject;
                for (var i = t.Children.Count - 1; i >= 0; i--) stack.Push(t.Children[i]);
            }
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (var root in SceneManager.AllRoots())
                    if (root.activeInHierarchy && root.name == parts[0])
                    {
                        var t = root.transform.Find(parts[1]);
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            return SceneManager.AllRoots().SelectMany(r => r.Walk(false)).FirstOrDefault(g => g.name == name);
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject _gameObject;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject?.transform;
        public string tag { get => _gameObject.tag; set => _gameObject.tag = value; }
        public override string name { get => _gameObject?.name ?? ""; set { if (_gameObject != null) _gameObject.name = value; } }
        public bool CompareTag(string t) => _gameObject.CompareTag(t);

        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => _gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => _gameObject.GetComponentsInChildren<T>();
        public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        private bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                Engine.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled => m_Enabled && !_destroyed && _gameObject != null && _gameObject.activeInHierarchy;
    }
}
