// Stand-in for the spline mesh library (SplineMesh): the mesh of one curve of a spline, made by
// sweeping a 2D profile (the shape vertices, a closed loop) along the curve. Rings of the profile
// are placed every SampleSpacing along the curve, each turned to the curve's direction and up
// vector; neighbouring rings are joined by quads. The texture's v coordinate is the distance along
// the spline (the segment's TextureOffset plus the distance in the curve) times TextureScale. The
// mesh goes to the MeshFilter (and a MeshCollider if there is one), and is made again when the
// curve or a setting changes.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SplineMesh
{
    [RequireComponent(typeof(MeshFilter))]
    public class ExtrusionSegment : MonoBehaviour
    {
        [Serializable]
        public class Vertex
        {
            public Vector2 point;
            public Vector2 normal;
            public float uCoord;

            public Vertex(Vector2 point, Vector2 normal, float uCoord)
            {
                this.point = point;
                this.normal = normal;
                this.uCoord = uCoord;
            }
        }

        [NonSerialized] private CubicBezierCurve _curve;
        [NonSerialized] private Mesh _mesh;
        [NonSerialized] private bool _dirty;
        private List<Vertex> shapeVertices = new List<Vertex>();
        private float textureScale = 1f;
        private float textureOffset;
        private float sampleSpacing = 0.1f;

        public List<Vertex> ShapeVertices { get => shapeVertices; set { shapeVertices = value ?? new List<Vertex>(); _dirty = true; } }
        public float TextureScale { get => textureScale; set { textureScale = value; _dirty = true; } }
        public float TextureOffset { get => textureOffset; set { textureOffset = value; _dirty = true; } }
        public float SampleSpacing { get => sampleSpacing; set { sampleSpacing = value; _dirty = true; } }

        /// <summary>The mesh made for the curve (null before SetInterval).</summary>
        public Mesh Mesh => _mesh;

        /// <summary>Sweeps the profile along this curve (now, and again whenever the curve changes).</summary>
        public void SetInterval(CubicBezierCurve curve)
        {
            if (_curve != null) _curve.Changed -= CurveChanged;
            _curve = curve;
            if (_curve != null) _curve.Changed += CurveChanged;
            Compute();
        }

        private void CurveChanged() => _dirty = true;

        private void Update()
        {
            if (_dirty) Compute();
        }

        private void OnDestroy()
        {
            if (_curve != null) _curve.Changed -= CurveChanged;
        }

        private void Compute()
        {
            _dirty = false;
            if (_curve == null) return;
            var profile = shapeVertices;
            var spacing = sampleSpacing > 0f ? sampleSpacing : 0.1f;
            var steps = Math.Max(1, Mathf.CeilToInt(_curve.Length / spacing));

            var vertices = new List<Vector3>();
            var normals = new List<Vector3>();
            var uvs = new List<Vector2>();
            for (var i = 0; i <= steps; i++)
            {
                var distance = _curve.Length * i / steps;
                var t = _curve.GetTAtDistance(distance);
                var location = _curve.GetLocation(t);
                var forward = _curve.GetTangent(t);
                var up = _curve.GetUp(t);
                var right = Vector3.Cross(up, forward);
                if (right.sqrMagnitude < 1e-12f) right = Vector3.Cross(Vector3.right, forward);
                if (right.sqrMagnitude < 1e-12f) right = Vector3.Cross(Vector3.up, forward);
                right = right.normalized;
                var ringUp = Vector3.Cross(forward, right).normalized;
                foreach (var v in profile)
                {
                    vertices.Add(location + right * v.point.x + ringUp * v.point.y);
                    normals.Add((right * v.normal.x + ringUp * v.normal.y).normalized);
                    uvs.Add(new Vector2(v.uCoord, (textureOffset + distance) * textureScale));
                }
            }

            var triangles = new List<int>();
            var count = profile.Count;
            if (count >= 2)
                for (var i = 0; i < steps; i++)
                    for (var j = 0; j < count; j++)
                    {
                        var a = i * count + j;
                        var b = i * count + (j + 1) % count;
                        var c = a + count;
                        var d = b + count;
                        triangles.AddRange(new[] { a, c, b, b, c, d });
                    }

            if (_mesh == null) _mesh = new Mesh { name = "ExtrusionSegment" };
            _mesh.Clear();
            _mesh.vertices = vertices.ToArray();
            _mesh.normals = normals.ToArray();
            _mesh.uv = uvs.ToArray();
            _mesh.triangles = triangles.ToArray();
            _mesh.RecalculateBounds();
            GetComponent<MeshFilter>().sharedMesh = _mesh;
            var meshCollider = GetComponent<MeshCollider>();
            if (meshCollider != null) meshCollider.sharedMesh = _mesh;
        }
    }
}
