// Stand-in for the engine's rendering assets (UnityEngine): Material (property values stored per
// name, keywords), Shader (names and stable property ids), Texture/Texture2D/RenderTexture (size
// and pixels kept), Sprite, Mesh (vertices, bounds, blend-shape names), Font and TextAsset. Nothing
// is uploaded to a GPU or drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine.Rendering
{
    public enum IndexFormat { UInt16 = 0, UInt32 = 1 }
}

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> Ids = new Dictionary<string, int>();
        private static readonly List<string> Names = new List<string>();
        private static readonly Dictionary<string, Shader> Found = new Dictionary<string, Shader>();

        public int renderQueue { get; set; } = 2000;
        public bool isSupported => true;

        /// <summary>The shader registered under that name; every name is known here (no shader is compiled).</summary>
        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            lock (Found)
            {
                if (!Found.TryGetValue(name, out var shader) || !IsAlive(shader))
                    Found[name] = shader = new Shader { name = name };
                return shader;
            }
        }

        /// <summary>A stable id per property name, the same for the whole run.</summary>
        public static int PropertyToID(string name)
        {
            lock (Ids)
            {
                if (!Ids.TryGetValue(name ?? "", out var id))
                {
                    Names.Add(name ?? "");
                    Ids[name ?? ""] = id = Names.Count;
                }
                return id;
            }
        }

        internal static string IdToName(int id)
        {
            lock (Ids) return id >= 1 && id <= Names.Count ? Names[id - 1] : "";
        }
    }

    public class Material : Object
    {
        // A stored property value: its kind says which of the value fields holds it.
        [Serializable]
        internal sealed class Property
        {
            public string name;
            public int kind; // 0 float, 1 color, 2 vector, 3 texture, 4 int
            public float number;
            public Color color;
            public Vector4 vector;
            public Texture texture;
            public Vector2 textureScale = Vector2.one;
            public Vector2 textureOffset;
        }

        private Shader m_Shader;
        private List<Property> m_Properties = new List<Property>();
        private List<string> m_Keywords = new List<string>();
        public int renderQueue = -1;
        public bool enableInstancing;
        public MaterialGlobalIlluminationFlags globalIlluminationFlags;

        internal Material() { }

        public Material(Shader shader)
        {
            m_Shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            name = source.name;
            CopyFrom(source);
        }

        public Shader shader { get => m_Shader; set => m_Shader = value; }

        // The main colour and texture are the shader's main properties: the render pipeline's
        // names when the material holds them, else the classic ones.
        private string MainColorName => Find("_BaseColor") != null && Find("_Color") == null ? "_BaseColor" : "_Color";
        private string MainTextureName => Find("_BaseMap") != null && Find("_MainTex") == null ? "_BaseMap" : "_MainTex";

        public Color color
        {
            get { var p = Find(MainColorName); return p != null ? p.color : Color.white; }
            set => SetColor(MainColorName, value);
        }

        public Texture mainTexture { get => GetTexture(MainTextureName); set => SetTexture(MainTextureName, value); }
        public Vector2 mainTextureScale { get => GetTextureScale(MainTextureName); set => SetTextureScale(MainTextureName, value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset(MainTextureName); set => SetTextureOffset(MainTextureName, value); }

        public string[] shaderKeywords { get => m_Keywords.ToArray(); set => m_Keywords = (value ?? new string[0]).Distinct().ToList(); }
        public int passCount => 1;

        private Property Find(string propertyName) => m_Properties.FirstOrDefault(p => p.name == propertyName);

        private Property Slot(string propertyName, int kind)
        {
            var p = Find(propertyName);
            if (p == null)
            {
                p = new Property { name = propertyName };
                m_Properties.Add(p);
            }
            p.kind = kind;
            return p;
        }

        public bool HasProperty(string propertyName) => Find(propertyName) != null;
        public bool HasProperty(int nameID) => HasProperty(Shader.IdToName(nameID));

        public void SetFloat(string propertyName, float value) => Slot(propertyName, 0).number = value;
        public void SetFloat(int nameID, float value) => SetFloat(Shader.IdToName(nameID), value);
        public float GetFloat(string propertyName) { var p = Find(propertyName); return p == null ? 0f : p.kind == 4 ? (int)p.number : p.number; }
        public float GetFloat(int nameID) => GetFloat(Shader.IdToName(nameID));

        public void SetInt(string propertyName, int value) => Slot(propertyName, 4).number = value;
        public void SetInt(int nameID, int value) => SetInt(Shader.IdToName(nameID), value);
        public int GetInt(string propertyName) => (int)GetFloat(propertyName);
        public int GetInt(int nameID) => GetInt(Shader.IdToName(nameID));

        public void SetColor(string propertyName, Color value) => Slot(propertyName, 1).color = value;
        public void SetColor(int nameID, Color value) => SetColor(Shader.IdToName(nameID), value);
        public Color GetColor(string propertyName)
        {
            var p = Find(propertyName);
            if (p == null) return new Color(0, 0, 0, 0);
            return p.kind == 2 ? new Color(p.vector.x, p.vector.y, p.vector.z, p.vector.w) : p.color;
        }
        public Color GetColor(int nameID) => GetColor(Shader.IdToName(nameID));

        public void SetVector(string propertyName, Vector4 value) => Slot(propertyName, 2).vector = value;
        public void SetVector(int nameID, Vector4 value) => SetVector(Shader.IdToName(nameID), value);
        public Vector4 GetVector(string propertyName)
        {
            var p = Find(propertyName);
            if (p == null) return Vector4.zero;
            return p.kind == 1 ? (Vector4)p.color : p.vector;
        }
        public Vector4 GetVector(int nameID) => GetVector(Shader.IdToName(nameID));

        public void SetTexture(string propertyName, Texture value) => Slot(propertyName, 3).texture = value;
        public void SetTexture(int nameID, Texture value) => SetTexture(Shader.IdToName(nameID), value);
        public Texture GetTexture(string propertyName) => Find(propertyName)?.texture;
        public Texture GetTexture(int nameID) => GetTexture(Shader.IdToName(nameID));

        public void SetTextureScale(string propertyName, Vector2 value)
        {
            var p = Find(propertyName) ?? Slot(propertyName, 3);
            p.textureScale = value;
        }
        public Vector2 GetTextureScale(string propertyName) => Find(propertyName)?.textureScale ?? Vector2.one;
        public void SetTextureOffset(string propertyName, Vector2 value)
        {
            var p = Find(propertyName) ?? Slot(propertyName, 3);
            p.textureOffset = value;
        }
        public Vector2 GetTextureOffset(string propertyName) => Find(propertyName)?.textureOffset ?? Vector2.zero;

        public void EnableKeyword(string keyword) { if (!m_Keywords.Contains(keyword)) m_Keywords.Add(keyword); }
        public void DisableKeyword(string keyword) => m_Keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => m_Keywords.Contains(keyword);

        /// <summary>The names of the properties this material holds a value for.</summary>
        public string[] GetTexturePropertyNames() => m_Properties.Where(p => p.kind == 3).Select(p => p.name).ToArray();

        public void CopyPropertiesFromMaterial(Material source) => CopyFrom(source);

        public void Lerp(Material start, Material end, float t)
        {
            foreach (var p in start.m_Properties)
            {
                var q = end.Find(p.name);
                if (q == null || q.kind != p.kind) continue;
                switch (p.kind)
                {
                    case 0: SetFloat(p.name, Mathf.Lerp(p.number, q.number, t)); break;
                    case 1: SetColor(p.name, Color.Lerp(p.color, q.color, t)); break;
                }
            }
        }

        private void CopyFrom(Material source)
        {
            m_Shader = source.m_Shader;
            renderQueue = source.renderQueue;
            enableInstancing = source.enableInstancing;
            globalIlluminationFlags = source.globalIlluminationFlags;
            m_Keywords = source.m_Keywords.ToList();
            m_Properties = source.m_Properties.Select(p => new Property
            {
                name = p.name, kind = p.kind, number = p.number, color = p.color, vector = p.vector,
                texture = p.texture, textureScale = p.textureScale, textureOffset = p.textureOffset
            }).ToList();
        }
    }

    [Flags]
    public enum MaterialGlobalIlluminationFlags { None = 0, RealtimeEmissive = 1, BakedEmissive = 2, EmissiveIsBlack = 4, AnyEmissive = 3 }

    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGBAFloat = 20 }

    public class Texture : Object
    {
        [SerializeField] private int m_Width = 1;
        [SerializeField] private int m_Height = 1;
        public FilterMode filterMode = FilterMode.Bilinear;
        public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
        public int anisoLevel = 1;

        public virtual int width { get => m_Width; set => m_Width = Math.Max(1, value); }
        public virtual int height { get => m_Height; set => m_Height = Math.Max(1, value); }
        public Vector2 texelSize => new Vector2(1f / width, 1f / height);
    }

    public sealed class Texture2D : Texture
    {
        private Color[] m_Pixels;
        public TextureFormat format = TextureFormat.RGBA32;

        internal Texture2D() : this(1, 1) { }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
            m_Pixels = Enumerable.Repeat(Color.white, this.width * this.height).ToArray();
        }

        public static Texture2D whiteTexture => new Texture2D(4, 4) { name = "white" };
        public static Texture2D blackTexture
        {
            get
            {
                var t = new Texture2D(4, 4) { name = "black" };
                t.SetPixels(Enumerable.Repeat(Color.black, 16).ToArray());
                return t;
            }
        }

        private Color[] Pixels => m_Pixels ?? (m_Pixels = Enumerable.Repeat(Color.white, width * height).ToArray());

        public Color GetPixel(int x, int y) => Pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= width || y >= height) return;
            Pixels[y * width + x] = color;
        }
        public Color[] GetPixels() => Pixels.ToArray();
        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != width * height)
                throw new ArgumentException("Array size must be at least width*height");
            m_Pixels = colors.ToArray();
        }
        public Color32[] GetPixels32() => Pixels.Select(c => (Color32)c).ToArray();
        public void SetPixels32(Color32[] colors) => SetPixels(colors.Select(c => (Color)c).ToArray());
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }

        public bool Reinitialize(int w, int h)
        {
            width = w;
            height = h;
            m_Pixels = Enumerable.Repeat(Color.white, width * height).ToArray();
            return true;
        }
    }

    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, Default = 7, DefaultHDR = 9 }

    public class RenderTexture : Texture
    {
        public int depth;
        public RenderTextureFormat format;

        internal RenderTexture() { }

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.format = format;
        }

        public static RenderTexture active { get; set; }
        public bool IsCreated() => true;
        public bool Create() => true;
        public void Release() { }
    }

    public sealed class Sprite : Object
    {
        private Texture2D m_Texture;
        private Rect m_Rect = new Rect(0, 0, 1, 1);
        private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        private float m_PixelsPerUnit = 100f;
        private Vector4 m_Border;

        internal Sprite() { }

        public Texture2D texture => m_Texture;
        public Rect rect => m_Rect;
        public Rect textureRect => m_Rect;
        /// <summary>The pivot in pixels from the rect's bottom-left corner, as the engine gives it.</summary>
        public Vector2 pivot => new Vector2(m_Pivot.x * m_Rect.width, m_Pivot.y * m_Rect.height);
        public float pixelsPerUnit => m_PixelsPerUnit;
        public Vector4 border => m_Border;
        public Bounds bounds => new Bounds(
            new Vector3((0.5f - m_Pivot.x) * m_Rect.width / m_PixelsPerUnit, (0.5f - m_Pivot.y) * m_Rect.height / m_PixelsPerUnit, 0f),
            new Vector3(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit, 0f));

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            Create(texture, rect, pivot, pixelsPerUnit, 0, SpriteMeshType.Tight, Vector4.zero);

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude,
            SpriteMeshType meshType, Vector4 border)
        {
            if (texture == null) return null;
            if (rect.xMax > texture.width || rect.yMax > texture.height || rect.x < 0 || rect.y < 0)
                throw new ArgumentException("Could not create sprite: the rect is outside the texture.");
            return new Sprite
            {
                name = texture.name,
                m_Texture = texture,
                m_Rect = rect,
                m_Pivot = pivot,
                m_PixelsPerUnit = pixelsPerUnit,
                m_Border = border
            };
        }
    }

    public enum SpriteMeshType { FullRect, Tight }

    public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }

    public sealed class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private Vector3[] m_Normals = new Vector3[0];
        private Vector2[] m_Uv = new Vector2[0];
        // Texture coordinate channels 2..8 (channel 1 is m_Uv).
        private List<Vector2[]> m_UvChannels = Enumerable.Range(0, 7).Select(_ => new Vector2[0]).ToList();
        private Vector4[] m_Tangents = new Vector4[0];
        private Color[] m_Colors = new Color[0];
        private int[] m_Triangles = new int[0];
        private Bounds m_Bounds;
        private List<string> m_BlendShapeNames = new List<string>();
        public bool isReadable = true;

        public Mesh() { }

        public Vector3[] vertices { get => m_Vertices.ToArray(); set { m_Vertices = (value ?? new Vector3[0]).ToArray(); RecalculateBounds(); } }
        public Vector3[] normals { get => m_Normals.ToArray(); set => m_Normals = (value ?? new Vector3[0]).ToArray(); }
        public Vector2[] uv { get => m_Uv.ToArray(); set => m_Uv = (value ?? new Vector2[0]).ToArray(); }
        public Vector2[] uv2 { get => Channel(2); set => SetChannel(2, value); }
        public Vector2[] uv3 { get => Channel(3); set => SetChannel(3, value); }
        public Vector2[] uv4 { get => Channel(4); set => SetChannel(4, value); }
        public Vector2[] uv5 { get => Channel(5); set => SetChannel(5, value); }
        public Vector2[] uv6 { get => Channel(6); set => SetChannel(6, value); }
        public Vector2[] uv7 { get => Channel(7); set => SetChannel(7, value); }
        public Vector2[] uv8 { get => Channel(8); set => SetChannel(8, value); }
        public Rendering.IndexFormat indexFormat { get; set; } = Rendering.IndexFormat.UInt16;
        public Vector4[] tangents { get => m_Tangents.ToArray(); set => m_Tangents = (value ?? new Vector4[0]).ToArray(); }
        public Color[] colors { get => m_Colors.ToArray(); set => m_Colors = (value ?? new Color[0]).ToArray(); }
        public int[] triangles { get => m_Triangles.ToArray(); set => m_Triangles = (value ?? new int[0]).ToArray(); }
        public int vertexCount => m_Vertices.Length;
        public int subMeshCount { get; set; } = 1;
        public Bounds bounds { get => m_Bounds; set => m_Bounds = value; }
        public int blendShapeCount => m_BlendShapeNames.Count;

        public void SetVertices(List<Vector3> inVertices) => vertices = inVertices.ToArray();
        public void SetNormals(List<Vector3> inNormals) => normals = inNormals.ToArray();
        public void SetUVs(int channel, List<Vector2> uvs)
        {
            if (channel == 0) uv = uvs.ToArray();
            else SetChannel(channel + 1, uvs.ToArray());
        }

        private Vector2[] Channel(int n)
        {
            if (m_UvChannels == null || m_UvChannels.Count < 7) m_UvChannels = Enumerable.Range(0, 7).Select(_ => new Vector2[0]).ToList();
            return (m_UvChannels[n - 2] ?? new Vector2[0]).ToArray();
        }

        private void SetChannel(int n, Vector2[] values)
        {
            Channel(n);
            m_UvChannels[n - 2] = (values ?? new Vector2[0]).ToArray();
        }
        public void SetTriangles(int[] inTriangles, int submesh) => triangles = inTriangles;
        public void SetTriangles(List<int> inTriangles, int submesh) => triangles = inTriangles.ToArray();
        public void SetIndices(int[] indices, MeshTopology topology, int submesh) => triangles = indices;
        public void GetVertices(List<Vector3> result) { result.Clear(); result.AddRange(m_Vertices); }

        public void Clear() => Clear(true);

        public void Clear(bool keepVertexLayout)
        {
            m_Vertices = new Vector3[0];
            m_Normals = new Vector3[0];
            m_Uv = new Vector2[0];
            m_UvChannels = Enumerable.Range(0, 7).Select(_ => new Vector2[0]).ToList();
            m_Tangents = new Vector4[0];
            m_Colors = new Color[0];
            m_Triangles = new int[0];
            m_Bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { m_Bounds = new Bounds(); return; }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (var v in m_Vertices) b.Encapsulate(v);
            m_Bounds = b;
        }

        // Face normals accumulated per vertex.
        public void RecalculateNormals()
        {
            var n = new Vector3[m_Vertices.Length];
            for (var i = 0; i + 2 < m_Triangles.Length; i += 3)
            {
                int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
                var face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                n[a] += face;
                n[b] += face;
                n[c] += face;
            }
            m_Normals = n.Select(v => v.normalized).ToArray();
        }

        public void RecalculateTangents() { }
        public void MarkDynamic() { }
        public void UploadMeshData(bool markNoLongerReadable) { if (markNoLongerReadable) isReadable = false; }

        /// <summary>Adds a blend shape; the engine keeps its frames, here its name and index.</summary>
        public void AddBlendShapeFrame(string shapeName, float frameWeight, Vector3[] deltaVertices, Vector3[] deltaNormals,
            Vector3[] deltaTangents)
        {
            if (!m_BlendShapeNames.Contains(shapeName)) m_BlendShapeNames.Add(shapeName);
        }

        public string GetBlendShapeName(int shapeIndex) => m_BlendShapeNames[shapeIndex];
        public int GetBlendShapeIndex(string blendShapeName) => m_BlendShapeNames.IndexOf(blendShapeName);
        public void ClearBlendShapes() => m_BlendShapeNames.Clear();
    }

    public sealed class Font : Object
    {
        public int fontSize = 14;
        public bool dynamic = true;

        public Font() { }
        public Font(string name) { this.name = name; }

        public static Font CreateDynamicFontFromOSFont(string fontname, int size) => new Font(fontname) { fontSize = size };
        public static string[] GetOSInstalledFontNames() => new[] { "Arial" };
        public bool HasCharacter(char c) => !char.IsControl(c);
    }

    public class TextAsset : Object
    {
        private byte[] m_Bytes = new byte[0];

        public TextAsset() { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }

        public string text => Encoding.UTF8.GetString(m_Bytes);
        public byte[] bytes => m_Bytes.ToArray();
        public long dataSize => m_Bytes.Length;
        public override string ToString() => text;

        /// <summary>The host: makes a text asset holding these bytes.</summary>
        public static TextAsset FromBytes(string name, byte[] data) => new TextAsset { name = name, m_Bytes = data.ToArray() };
    }
}
