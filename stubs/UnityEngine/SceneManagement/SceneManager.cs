// Stand-in for the engine's scene management (UnityEngine.SceneManagement): a scene is made by
// calling the builder that the host registered under its name; single and additive loads,
// unloads, the active scene and the DontDestroyOnLoad scene.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene : IEquatable<Scene>
    {
        internal SceneData Data;
        internal Scene(SceneData data) { Data = data; }
        public string name => Data?.Name;
        public GameObject[] GetRootGameObjects() => Data?.Roots.Where(r => !r._destroyed).ToArray() ?? new GameObject[0];
        public static bool operator ==(Scene a, Scene b) => a.Data == b.Data;
        public static bool operator !=(Scene a, Scene b) => a.Data != b.Data;
        public bool Equals(Scene o) => Data == o.Data;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => Data?.Handle ?? 0;
    }

    internal sealed class SceneData
    {
        private static int _handles;
        public readonly string Name;
        public readonly int Handle = ++_handles;
        public readonly List<GameObject> Roots = new List<GameObject>();
        public bool Loaded;
        public SceneData(string name) { Name = name; }
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();
        private static readonly List<SceneData> Scenes = new List<SceneData>();
        private static readonly SceneData DontDestroy = new SceneData("DontDestroyOnLoad") { Loaded = true };
        private static SceneData _active;
        private static SceneData _building;

        /// <summary>The host registers how each scene is built (the engine's scene files).</summary>
        public static void Register(string name, Action builder) => Builders[name] = builder;

        public static Scene GetActiveScene() => new Scene(_active);
        public static Scene GetSceneByName(string name) => new Scene(Scenes.FirstOrDefault(s => s.Name == name));

        public static bool SetActiveScene(Scene scene)
        {
            if (scene.Data == null || !scene.Data.Loaded) return false;
            _active = scene.Data;
            return true;
        }

        public static void LoadScene(string name) => LoadScene(name, LoadSceneMode.Single);

        /// <summary>
        /// The scene is built, filled and woken before this call returns, unlike Unity's LoadScene,
        /// which only starts the load and finishes it in the next frame.
        /// </summary>
        public static void LoadScene(string name, LoadSceneMode mode) => Load(name, mode);

        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            Load(name, mode);
            op.Complete();
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string name)
        {
            var op = new AsyncOperation();
            Unload(Scenes.FirstOrDefault(s => s.Name == name));
            op.Complete();
            return op;
        }

        private static void Load(string name, LoadSceneMode mode)
        {
            if (!Builders.TryGetValue(name, out var builder))
                throw new ArgumentException($"Scene '{name}' couldn't be loaded because it has not been added to the build settings");
            if (mode == LoadSceneMode.Single)
                foreach (var s in Scenes.ToList()) Unload(s);
            var data = new SceneData(name);
            Scenes.Add(data);
            var previous = _building;
            _building = data;
            Engine.Loading++;
            try { builder(); }
            finally
            {
                Engine.Loading--;
                _building = previous;
            }
            FieldRule.Fill(data.Roots);
            data.Loaded = true;
            if (_active == null || mode == LoadSceneMode.Single) _active = data;
            Engine.AwakeAll(data.Roots.ToList());
        }

        private static void Unload(SceneData data)
        {
            if (data == null) return;
            Engine.DestroyRoots(data.Roots);
            data.Loaded = false;
            Scenes.Remove(data);
            if (_active == data) _active = Scenes.FirstOrDefault();
        }

        /// <summary>Unloads everything (a new run of the player).</summary>
        public static void Reset()
        {
            foreach (var s in Scenes.ToList()) Unload(s);
            Engine.DestroyRoots(DontDestroy.Roots);
            _active = null;
        }

        internal static void AddRoot(GameObject go)
        {
            if (go._isAsset) return;
            var scene = _building ?? _active;
            if (scene == null)
            {
                scene = new SceneData("Untitled") { Loaded = true };
                Scenes.Add(scene);
                _active = scene;
            }
            go._scene = new Scene(scene);
            if (!scene.Roots.Contains(go)) scene.Roots.Add(go);
        }

        internal static void RemoveRoot(GameObject go)
        {
            go._scene.Data?.Roots.Remove(go);
        }

        internal static int RootIndex(GameObject go) => go._scene.Data?.Roots.IndexOf(go) ?? 0;

        internal static void MoveToDontDestroy(GameObject go)
        {
            if (go.transform.parent != null) return;
            RemoveRoot(go);
            go._scene = new Scene(DontDestroy);
            DontDestroy.Roots.Add(go);
        }

        /// <summary>Makes an object a prefab (an asset): out of every scene, never woken.</summary>
        public static void MakeAsset(GameObject go)
        {
            FieldRule.Fill(new[] { go });
            RemoveRoot(go);
            foreach (var g in go.Walk(true)) g._isAsset = true;
        }

        internal static IEnumerable<GameObject> AllRoots() =>
            Scenes.Where(s => s.Loaded).SelectMany(s => s.Roots).Concat(DontDestroy.Roots).Where(r => !r._destroyed);
    }
}
