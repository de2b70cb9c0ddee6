// Stand-in for the engine's renderer components (UnityEngine): Renderer with its materials (a
// renderer's own copies once read through material/materials) and world bounds, MeshFilter,
// MeshRenderer, SkinnedMeshRenderer with blend-shape weights, LineRenderer with its points,
// TrailRenderer, Light, the legacy Animation, and the drawing helpers that src/ calls (Gizmos, GL,
// GUI, DynamicGI). State is kept; nothing is drawn (GUI keeps the textures the last frame drew).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private bool m_Enabled = true;
        private Material[] m_Materials = new Material[0];
        // The copies this renderer made of its materials when they were read.
        [NonSerialized] private readonly List<Material> _ownCopies = new List<Material>();

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }

        /// <summary>The first material, made this renderer's own copy on first read; setting it shares the one given.</summary>
        public Material material
        {
            get => m_Materials.Length > 0 ? OwnCopy(0) : null;
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }

        /// <summary>All the materials, each made this renderer's own copy on first read.</summary>
        public Material[] materials
        {
            get
            {
                for (var i = 0; i < m_Materials.Length; i++) OwnCopy(i);
                return m_Materials.ToArray();
            }
            set => m_Materials = (value ?? new Material[0]).ToArray();
        }

        /// <summary>The materials as they are, without making copies (what the player's screen reads).</summary>
        internal Material[] Shown => m_Materials;

        private Material OwnCopy(int index)
        {
            var m = m_Materials[index];
            if (m == null || _ownCopies.Contains(m)) return m;
            var copy = Instantiate(m);
            copy.name = m.name + " (Instance)";
            _ownCopies.Add(copy);
            return m_Materials[index] = copy;
        }

        /// <summary>What is drawn, in the object's own space (nothing but its origin unless a mesh says otherwise).</summary>
        internal virtual Bounds LocalBox => new Bounds();

        /// <summary>The world box of what is drawn.</summary>
        public Bounds bounds => Boxes.ToWorld(transform, LocalBox);

        /// <summary>Tells global illumination the emissive materials changed; nothing is lit here.</summary>
        public void UpdateGIMaterials() { }
    }

    [DisallowMultipleComponent]
    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class MeshRenderer : Renderer
    {
        internal override Bounds LocalBox
        {
            get
            {
                var filter = GetComponent<MeshFilter>();
                return filter != null && filter.sharedMesh != null ? filter.sharedMesh.bounds : base.LocalBox;
            }
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
        // Weight per blend-shape index, 0..100; a shape never set weighs 0.
        private List<float> m_Weights = new List<float>();

        internal IReadOnlyList<float> Weights => m_Weights;

        public float GetBlendShapeWeight(int index) => index >= 0 && index < m_Weights.Count ? m_Weights[index] : 0f;

        public void SetBlendShapeWeight(int index, float value)
        {
            if (index < 0) throw new ArgumentOutOfRangeException(nameof(index));
            while (m_Weights.Count <= index) m_Weights.Add(0f);
            m_Weights[index] = value;
        }

        internal override Bounds LocalBox => sharedMesh != null ? sharedMesh.bounds : base.LocalBox;

        /// <summary>Copies the mesh as it is drawn now, deformed by its blend shapes, into the given one.</summary>
        public void BakeMesh(Mesh mesh)
        {
            mesh.Clear();
            if (sharedMesh == null) return;
            mesh.vertices = sharedMesh.Blend(GetBlendShapeWeight);
            mesh.normals = sharedMesh.normals;
            mesh.uv = sharedMesh.uv;
            mesh.triangles = sharedMesh.triangles;
            if (mesh.vertices.Length > 0) mesh.RecalculateBounds();
            else mesh.bounds = sharedMesh.bounds;
        }
    }

    public class LineRenderer : Renderer
    {
        // Two points at first, as a new line in the engine has.
        private List<Vector3> m_Points = new List<Vector3> { Vector3.zero, Vector3.forward };
        public float startWidth = 1f;
        public float endWidth = 1f;

        /// <summary>How many points the line has; new points start at the origin.</summary>
        public int positionCount
        {
            get => m_Points.Count;
            set
            {
                var count = Math.Max(0, value);
                if (count < m_Points.Count) m_Points.RemoveRange(count, m_Points.Count - count);
                while (m_Points.Count < count) m_Points.Add(Vector3.zero);
            }
        }

        internal IReadOnlyList<Vector3> Points => m_Points;

        public void SetPosition(int index, Vector3 position) => m_Points[index] = position;
        public Vector3 GetPosition(int index) => m_Points[index];

        /// <summary>Sets the first points from the array, as many as the line has.</summary>
        public void SetPositions(Vector3[] positions)
        {
            for (var i = 0; i < positions.Length && i < m_Points.Count; i++) m_Points[i] = positions[i];
        }

        public void SetWidth(float start, float end)
        {
            startWidth = start;
            endWidth = end;
        }
    }

    /// <summary>A trail behind a moving object; nothing is drawn, so no trail points are kept.</summary>
    public class TrailRenderer : Renderer
    {
        public void Clear() { }
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
        public float range = 10f;
    }

    /// <summary>The legacy animation player: poses are not computed, so playing a clip changes nothing.</summary>
    public sealed class Animation : Behaviour
    {
        public void Play(string animation) { }
    }

    // Realtime global illumination: nothing is lit here, so there is nothing to recompute.
    public static class DynamicGI
    {
        public static void UpdateEnvironment() { }
    }

    // The editor's scene-view drawing: the matrix is kept, lines are not drawn.
    public static class Gizmos
    {
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    // Low-level drawing state: kept, nothing is drawn.
    public static class GL
    {
        public static bool invertCulling { get; set; }
    }

    // The immediate-mode GUI, drawn from OnGUI each frame: what the last frame drew is kept for the
    // player's screen.
    public static class GUI
    {
        internal static readonly List<(Rect position, Texture image)> Drawn = new List<(Rect, Texture)>();

        public static void DrawTexture(Rect position, Texture image) => Drawn.Add((position, image));
    }
}
