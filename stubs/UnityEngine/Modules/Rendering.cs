// Stand-in for the engine's renderer components (UnityEngine): Renderer with its shared and
// per-renderer materials and world bounds, MeshRenderer/MeshFilter, SkinnedMeshRenderer with
// blend-shape weights, LineRenderer (positions, widths, colours stored), TrailRenderer, Light,
// Animation (which clip plays), Gizmos and GL. State is kept; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine
{
    public class Renderer : Component
    {
        private bool m_Enabled = true;
        private Material[] m_Materials = new Material[0];
        // Materials this renderer made for itself when .material(s) was read: the engine's
        // per-renderer instances. A copy made by Instantiate shares the originals until it reads
        // them, as the engine does.
        [NonSerialized] private List<Material> _instances = new List<Material>();
        public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;
        public bool receiveShadows = true;
        public int sortingOrder;
        public int sortingLayerID;
        public string sortingLayerName = "Default";
        public uint renderingLayerMask = 1;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        /// <summary>Nothing is drawn: a renderer counts as seen when it is enabled on an active object.</summary>
        public bool isVisible => m_Enabled && gameObject != null && gameObject.activeInHierarchy;

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get => m_Materials.ToArray();
            set => m_Materials = (value ?? new Material[0]).ToArray();
        }

        public Material material
        {
            get
            {
                if (m_Materials.Length == 0) return null;
                m_Materials[0] = Instance(m_Materials[0]);
                return m_Materials[0];
            }
            set => sharedMaterial = value;
        }

        public Material[] materials
        {
            get
            {
                for (var i = 0; i < m_Materials.Length; i++) m_Materials[i] = Instance(m_Materials[i]);
                return m_Materials.ToArray();
            }
            set => sharedMaterials = value;
        }

        private Material Instance(Material m)
        {
            if (m == null) return null;
            if (_instances == null) _instances = new List<Material>();
            if (_instances.Contains(m)) return m;
            var copy = new Material(m) { name = m.name + " (Instance)" };
            _instances.Add(copy);
            return copy;
        }

        /// <summary>The local-space box of what this renderer draws (its mesh's bounds, else empty).</summary>
        internal virtual Bounds LocalBounds => new Bounds(Vector3.zero, Vector3.zero);

        public Bounds localBounds => LocalBounds;

        /// <summary>The world axis-aligned box of the mesh's bounds moved by the transform.</summary>
        public Bounds bounds => PhysicsGeometry.WorldBounds(transform, LocalBounds);

        /// <summary>Tells global illumination that emissive materials changed: there is no GI here.</summary>
        public void UpdateGIMaterials() { }

        public void GetMaterials(List<Material> result)
        {
            result.Clear();
            result.AddRange(materials);
        }

        public void GetSharedMaterials(List<Material> result)
        {
            result.Clear();
            result.AddRange(m_Materials);
        }
    }

    [DisallowMultipleComponent]
    public sealed class MeshFilter : Component
    {
        private Mesh m_Mesh;
        [NonSerialized] private bool _instanced;

        public Mesh sharedMesh { get => m_Mesh; set { m_Mesh = value; _instanced = false; } }

        /// <summary>Reading gives this filter's own copy of the mesh, as the engine does.</summary>
        public Mesh mesh
        {
            get
            {
                if (m_Mesh != null && !_instanced)
                {
                    var copy = (Mesh)Instantiate(m_Mesh);
                    copy.name = m_Mesh.name + " Instance";
                    m_Mesh = copy;
                    _instanced = true;
                }
                if (m_Mesh == null)
                {
                    m_Mesh = new Mesh();
                    _instanced = true;
                }
                return m_Mesh;
            }
            set { m_Mesh = value; _instanced = true; }
        }
    }

    public class MeshRenderer : Renderer
    {
        internal override Bounds LocalBounds
        {
            get
            {
                var filter = GetComponent<MeshFilter>();
                var mesh = filter != null ? filter.sharedMesh : null;
                return mesh != null ? mesh.bounds : new Bounds(Vector3.zero, Vector3.zero);
            }
        }
    }

    public enum SkinQuality { Auto = 0, Bone1 = 1, Bone2 = 2, Bone4 = 4 }

    public class SkinnedMeshRenderer : Renderer
    {
        private Mesh m_Mesh;
        // Weights by blend-shape index (0..100 as the engine's sliders), 0 when never set.
        private List<float> m_BlendShapeWeights = new List<float>();
        public Transform rootBone;
        public Transform[] bones = new Transform[0];
        public SkinQuality quality;
        public bool updateWhenOffscreen;
        private Bounds m_LocalBounds;
        private bool m_HasLocalBounds;

        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }

        public float GetBlendShapeWeight(int index) =>
            index >= 0 && index < m_BlendShapeWeights.Count ? m_BlendShapeWeights[index] : 0f;

        public void SetBlendShapeWeight(int index, float value)
        {
            if (index < 0)
            {
                Debug.LogError($"SetBlendShapeWeight: index {index} out of bounds.");
                return;
            }
            while (m_BlendShapeWeights.Count <= index) m_BlendShapeWeights.Add(0f);
            m_BlendShapeWeights[index] = value;
        }

        internal override Bounds LocalBounds =>
            m_HasLocalBounds ? m_LocalBounds : m_Mesh != null ? m_Mesh.bounds : new Bounds(Vector3.zero, Vector3.zero);

        public new Bounds localBounds
        {
            get => LocalBounds;
            set { m_LocalBounds = value; m_HasLocalBounds = true; }
        }

        /// <summary>A snapshot of the current shape: the mesh's data (blend shapes hold no vertex deltas here).</summary>
        public void BakeMesh(Mesh mesh)
        {
            if (mesh == null) throw new ArgumentNullException(nameof(mesh));
            mesh.Clear();
            if (m_Mesh == null) return;
            mesh.vertices = m_Mesh.vertices;
            mesh.normals = m_Mesh.normals;
            mesh.uv = m_Mesh.uv;
            mesh.triangles = m_Mesh.triangles;
            mesh.bounds = m_Mesh.bounds;
        }

        public void BakeMesh(Mesh mesh, bool useScale) => BakeMesh(mesh);
    }

    public enum LineAlignment { View, TransformZ }
    public enum LineTextureMode { Stretch, Tile, DistributePerSegment, RepeatPerSegment }

    public class LineRenderer : Renderer
    {
        private List<Vector3> m_Positions = new List<Vector3>();
        public float startWidth = 1f;
        public float endWidth = 1f;
        public float widthMultiplier = 1f;
        public Color startColor = Color.white;
        public Color endColor = Color.white;
        public bool useWorldSpace = true;
        public bool loop;
        public int numCapVertices;
        public int numCornerVertices;
        public LineAlignment alignment;
        public LineTextureMode textureMode;

        public int positionCount
        {
            get => m_Positions.Count;
            set
            {
                var count = Math.Max(0, value);
                if (count < m_Positions.Count) m_Positions.RemoveRange(count, m_Positions.Count - count);
                while (m_Positions.Count < count) m_Positions.Add(Vector3.zero);
            }
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Count)
            {
                Debug.LogError($"LineRenderer.SetPosition index {index} out of bounds (positionCount {m_Positions.Count}).");
                return;
            }
            m_Positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            if (index < 0 || index >= m_Positions.Count)
            {
                Debug.LogError($"LineRenderer.GetPosition index {index} out of bounds (positionCount {m_Positions.Count}).");
                return Vector3.zero;
            }
            return m_Positions[index];
        }

        /// <summary>Sets the first positions from the array (up to positionCount).</summary>
        public void SetPositions(Vector3[] positions)
        {
            if (positions == null) return;
            for (var i = 0; i < positions.Length && i < m_Positions.Count; i++) m_Positions[i] = positions[i];
        }

        public int GetPositions(Vector3[] positions)
        {
            var n = Math.Min(positions.Length, m_Positions.Count);
            for (var i = 0; i < n; i++) positions[i] = m_Positions[i];
            return n;
        }

        public void SetWidth(float start, float end)
        {
            startWidth = start;
            endWidth = end;
        }

        public void SetColors(Color start, Color end)
        {
            startColor = start;
            endColor = end;
        }

        internal override Bounds LocalBounds
        {
            get
            {
                if (m_Positions.Count == 0) return new Bounds(Vector3.zero, Vector3.zero);
                var b = new Bounds(m_Positions[0], Vector3.zero);
                foreach (var p in m_Positions) b.Encapsulate(p);
                return b;
            }
        }
    }

    public class TrailRenderer : Renderer
    {
        // The points the trail has laid down: one per frame while emitting (see Record).
        private List<Vector3> m_Positions = new List<Vector3>();
        [NonSerialized] private List<float> _times = new List<float>();
        public float time = 5f;
        public float startWidth = 1f;
        public float endWidth = 1f;
        public float widthMultiplier = 1f;
        public Color startColor = Color.white;
        public Color endColor = Color.white;
        public float minVertexDistance = 0.1f;
        public bool autodestruct;
        public bool emitting = true;

        public int positionCount => Trimmed().Count;

        public void Clear()
        {
            m_Positions.Clear();
            _times?.Clear();
        }

        public Vector3 GetPosition(int index) => Trimmed()[index];

        public int GetPositions(Vector3[] positions)
        {
            var list = Trimmed();
            var n = Math.Min(positions.Length, list.Count);
            for (var i = 0; i < n; i++) positions[i] = list[i];
            return n;
        }

        public void AddPosition(Vector3 position)
        {
            if (_times == null) _times = new List<float>();
            while (_times.Count < m_Positions.Count) _times.Add(Time.time);
            m_Positions.Add(position);
            _times.Add(Time.time);
        }

        /// <summary>
        /// The trail's points: the engine adds one whenever the object has moved more than
        /// minVertexDistance; here the point is added when the positions are read, and points older
        /// than time drop off.
        /// </summary>
        private List<Vector3> Trimmed()
        {
            if (_times == null) _times = new List<float>();
            while (_times.Count < m_Positions.Count) _times.Add(Time.time);
            if (emitting && enabled && transform != null)
            {
                var p = transform.position;
                if (m_Positions.Count == 0 || Vector3.Distance(m_Positions[m_Positions.Count - 1], p) > minVertexDistance)
                    AddPosition(p);
            }
            while (m_Positions.Count > 0 && Time.time - _times[0] > time)
            {
                m_Positions.RemoveAt(0);
                _times.RemoveAt(0);
            }
            return m_Positions;
        }
    }

    public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3 }
    public enum LightShadows { None, Hard, Soft }
    public enum LightRenderMode { Auto, ForcePixel, ForceVertex }

    public class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public Color color = Color.white;
        public float intensity = 1f;
        public float range = 10f;
        public float spotAngle = 30f;
        public float innerSpotAngle = 21.8f;
        public float bounceIntensity = 1f;
        public float colorTemperature = 6570f;
        public bool useColorTemperature;
        public LightShadows shadows;
        public float shadowStrength = 1f;
        public LightRenderMode renderMode;
        public int cullingMask = -1;
    }

    public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public sealed class AnimationClip : Object
    {
        public float length = 1f;
        public float frameRate = 60f;
        public WrapMode wrapMode;
        public bool legacy = true;
    }

    /// <summary>The state of one clip in an Animation: time runs on the frame loop while it plays.</summary>
    public sealed class AnimationState
    {
        internal float StartTime;
        public string name { get; internal set; }
        public AnimationClip clip { get; internal set; }
        public float speed { get; set; } = 1f;
        public float length => clip != null ? clip.length : 0f;
        public bool enabled { get; set; }
        public WrapMode wrapMode { get; set; }
        public float time
        {
            get => enabled ? (Time.time - StartTime) * speed : 0f;
            set => StartTime = Time.time - value / (speed == 0f ? 1f : speed);
        }
        public float normalizedTime { get => length > 0f ? time / length : 0f; set => time = value * length; }
    }

    // The legacy animation component: which clip plays and for how long (the clip's length);
    // the poses are not computed.
    public sealed class Animation : Behaviour, IEnumerable
    {
        private List<AnimationClip> m_Clips = new List<AnimationClip>();
        public AnimationClip clip;
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        [NonSerialized] private readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();
        /// <summary>The names of the clips played, in order (what the engine would show).</summary>
        [NonSerialized] public readonly List<string> Played = new List<string>();

        public AnimationState this[string name] => State(name);

        private AnimationState State(string name)
        {
            if (!_states.TryGetValue(name, out var s))
            {
                var c = m_Clips.FirstOrDefault(x => x != null && x.name == name) ?? (clip != null && clip.name == name ? clip : null);
                if (c == null) return null;
                _states[name] = s = new AnimationState { name = name, clip = c, wrapMode = c.wrapMode };
            }
            return s;
        }

        public void AddClip(AnimationClip newClip, string newName)
        {
            if (newClip == null) return;
            newClip.name = newName;
            m_Clips.RemoveAll(c => c != null && c.name == newName);
            m_Clips.Add(newClip);
            _states.Remove(newName);
        }

        public void RemoveClip(string clipName)
        {
            m_Clips.RemoveAll(c => c != null && c.name == clipName);
            _states.Remove(clipName);
        }

        public int GetClipCount() => m_Clips.Count;

        public bool Play() => clip != null ? Play(clip.name) : false;
        public bool Play(PlayMode mode) => Play();
        public bool Play(string animation, PlayMode mode) => Play(animation);

        /// <summary>
        /// Plays the named clip. A name with no clip added is still recorded and runs for one
        /// second (the stand-in holds no clip files), so callers that wait on it go on.
        /// </summary>
        public bool Play(string animation)
        {
            Played.Add(animation);
            var s = State(animation);
            if (s == null)
            {
                AddClip(new AnimationClip(), animation);
                s = State(animation);
            }
            foreach (var other in _states.Values) other.enabled = false;
            s.enabled = true;
            s.time = 0f;
            return true;
        }

        public void Stop()
        {
            foreach (var s in _states.Values) s.enabled = false;
        }

        public void Stop(string name)
        {
            if (_states.TryGetValue(name, out var s)) s.enabled = false;
        }

        public bool IsPlaying(string name) =>
            _states.TryGetValue(name, out var s) && s.enabled && (s.wrapMode == WrapMode.Loop || s.time < s.length);

        public bool isPlaying => _states.Keys.Any(IsPlaying);

        public void CrossFade(string animation) => Play(animation);
        public void CrossFade(string animation, float fadeLength) => Play(animation);

        public IEnumerator GetEnumerator() => m_Clips.Select(c => State(c.name)).ToList().GetEnumerator();
    }

    // Realtime global illumination: nothing is lit here, so updates have nothing to recompute.
    public static class DynamicGI
    {
        public static float indirectScale { get; set; } = 1f;
        public static bool synchronousMode { get; set; }
        public static void UpdateEnvironment() { }
        public static void SetEmissive(Renderer renderer, Color color) { }
    }

    // The immediate-mode GUI's drawing calls, made from OnGUI (which the stand-in player does not
    // call): the colour and depth are kept, nothing is drawn.
    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static int depth { get; set; }
        public static bool enabled { get; set; } = true;
        public static void DrawTexture(Rect position, Texture image) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
    }

    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

    // The editor's scene-view drawing: the matrix and colour are kept, lines are not drawn.
    public static class Gizmos
    {
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawRay(Ray r) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    // Low-level drawing state: kept, nothing is drawn.
    public static class GL
    {
        public static bool invertCulling { get; set; }
        public static bool wireframe { get; set; }
        public static void Flush() { }
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
    }
}
