// Stand-in for the engine's art assets (UnityEngine): Shader (a name, and one number per property
// name), Material (property values stored by name, keywords), Texture/Texture2D (a size), Sprite,
// Mesh (vertex data kept, bounds worked out, blend-shape names) and Font. Nothing goes to a GPU.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering
{
    public enum IndexFormat { UInt16, UInt32 }
}

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly List<string> PropertyNames = new List<string>();

        /// <summary>A shader of that name (no shader is compiled, so every name is found).</summary>
        public static Shader Find(string name) => string.IsNullOrEmpty(name) ? null : new Shader { name = name };

        /// <summary>The same number for the same property name all through the run.</summary>
        public static int PropertyToID(string name)
        {
            lock (PropertyNames)
            {
                var id = PropertyNames.IndexOf(name);
                if (id < 0)
                {
                    PropertyNames.Add(name);
                    id = PropertyNames.Count - 1;
                }
                return id;
            }
        }

        internal static string NameOf(int id)
        {
            lock (PropertyNames) return PropertyNames[id];
        }
    }

    public class Material : Object
    {
        // One stored property; a class marked serializable so that a copied material copies them.
        [Serializable]
        private sealed class Value
        {
            public string name;
            public float number;
            public Color color;
            public Texture texture;
            public Vector2 textureScale = Vector2.one;
            public Vector2 textureOffset;
            // What the scripts set on it last: a number, a colour or the texture's tiling (0 none yet).
            public char set;
        }

        private List<Value> m_Values = new List<Value>();
        private List<string> m_Keywords = new List<string>();

        internal Material() { }

        /// <summary>A new material named after its shader (no shader runs here, so only the name is taken).</summary>
        public Material(Shader shader) { name = shader != null ? shader.name : ""; }

        private Value Get(string property) => m_Values.FirstOrDefault(v => v.name == property);

        private Value Slot(string property)
        {
            var v = Get(property);
            if (v == null) m_Values.Add(v = new Value { name = property });
            return v;
        }

        private Value Set(string property, char kind = 'f')
        {
            var v = Slot(property);
            v.set = kind;
            return v;
        }

        /// <summary>The values set, for the player's screen: a number, a colour, or a texture's tiling as (scale, offset).</summary>
        internal IEnumerable<(string name, object value)> Shown() =>
            m_Values.Where(v => v.set != 0).Select(v => (v.name,
                v.set == 'f' ? v.number : v.set == 'c' ? (object)v.color : (v.textureScale, v.textureOffset)));

        public void SetFloat(string name, float value) => Set(name).number = value;
        public float GetFloat(string name) => Get(name)?.number ?? 0f;

        public void SetColor(string name, Color value) => Set(name, 'c').color = value;
        public void SetColor(int nameID, Color value) => SetColor(Shader.NameOf(nameID), value);
        /// <summary>The stored colour; a colour never set is clear black.</summary>
        public Color GetColor(string name) => Get(name)?.color ?? new Color(0f, 0f, 0f, 0f);

        /// <summary>How often the texture repeats over the surface.</summary>
        public void SetTextureScale(string name, Vector2 value) => Set(name, 't').textureScale = value;
        public void SetTextureOffset(string name, Vector2 value) => Set(name, 't').textureOffset = value;

        /// <summary>The texture of the shader's main texture property.</summary>
        public Texture mainTexture { set => Slot("_MainTex").texture = value; }

        public void EnableKeyword(string keyword)
        {
            if (!m_Keywords.Contains(keyword)) m_Keywords.Add(keyword);
        }
    }

    public class Texture : Object
    {
        public int width = 1;
        public int height = 1;
    }

    public sealed class Texture2D : Texture
    {
        internal Texture2D() { }
    }

    public sealed class Sprite : Object
    {
        internal Sprite() { }
    }

    public sealed class Font : Object { }

    public sealed class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private Vector3[] m_Normals = new Vector3[0];
        private int[] m_Triangles = new int[0];
        // Texture coordinates: channel 0 is uv, 1..7 are uv2..uv8.
        private Vector2[][] m_Uvs = Enumerable.Range(0, 8).Select(_ => new Vector2[0]).ToArray();
        // Each blend shape: its name, and the offsets of its frame's vertices at the frame's weight.
        private List<(string name, float weight, Vector3[] deltas)> m_BlendShapes = new List<(string, float, Vector3[])>();

        public Rendering.IndexFormat indexFormat { get; set; }
        public Bounds bounds { get; set; }

        public Vector3[] vertices { get => m_Vertices.ToArray(); set => m_Vertices = Copy(value); }
        public Vector3[] normals { get => m_Normals.ToArray(); set => m_Normals = Copy(value); }
        public int[] triangles { get => m_Triangles.ToArray(); set => m_Triangles = Copy(value); }
        public Vector2[] uv { get => m_Uvs[0].ToArray(); set => m_Uvs[0] = Copy(value); }
        public Vector2[] uv2 { get => m_Uvs[1].ToArray(); set => m_Uvs[1] = Copy(value); }
        public Vector2[] uv3 { get => m_Uvs[2].ToArray(); set => m_Uvs[2] = Copy(value); }
        public Vector2[] uv4 { get => m_Uvs[3].ToArray(); set => m_Uvs[3] = Copy(value); }
        public Vector2[] uv5 { get => m_Uvs[4].ToArray(); set => m_Uvs[4] = Copy(value); }
        public Vector2[] uv6 { get => m_Uvs[5].ToArray(); set => m_Uvs[5] = Copy(value); }
        public Vector2[] uv7 { get => m_Uvs[6].ToArray(); set => m_Uvs[6] = Copy(value); }
        public Vector2[] uv8 { get => m_Uvs[7].ToArray(); set => m_Uvs[7] = Copy(value); }

        private static T[] Copy<T>(T[] values) => values == null ? new T[0] : values.ToArray();

        public void Clear()
        {
            m_Vertices = new Vector3[0];
            m_Normals = new Vector3[0];
            m_Triangles = new int[0];
            for (var i = 0; i < m_Uvs.Length; i++) m_Uvs[i] = new Vector2[0];
            bounds = new Bounds();
        }

        /// <summary>The box around the vertices.</summary>
        public void RecalculateBounds()
        {
            var box = m_Vertices.Length > 0 ? new Bounds(m_Vertices[0], Vector3.zero) : new Bounds();
            foreach (var v in m_Vertices) box.Encapsulate(v);
            bounds = box;
        }

        /// <summary>Tangents only serve shading, which is not done here.</summary>
        public void RecalculateTangents() { }

        public int blendShapeCount => m_BlendShapes.Count;

        /// <summary>Adds a blend shape's frame; one frame a shape is kept, and only its vertex offsets.</summary>
        public void AddBlendShapeFrame(string shapeName, float frameWeight, Vector3[] deltaVertices, Vector3[] deltaNormals,
            Vector3[] deltaTangents)
        {
            if (m_BlendShapes.All(s => s.name != shapeName)) m_BlendShapes.Add((shapeName, frameWeight, Copy(deltaVertices)));
        }

        /// <summary>The vertices with each blend shape's offsets added in the share of its weight.</summary>
        internal Vector3[] Blend(Func<int, float> weight)
        {
            var blended = vertices;
            for (var i = 0; i < m_BlendShapes.Count; i++)
            {
                var (_, frameWeight, deltas) = m_BlendShapes[i];
                if (deltas.Length != blended.Length) continue;
                for (var k = 0; k < blended.Length; k++) blended[k] += deltas[k] * (weight(i) / frameWeight);
            }
            return blended;
        }
    }
}
