// Stand-in for the spline mesh library (SplineMesh): the mesh of one curve of a spline, made by
// sweeping a 2D profile (the shape vertices, a closed loop) along the curve. Rings of the profile
// are placed at even steps of the curve parameter, about SampleSpacing apart, each turned to the
// curve's direction with world up as up; neighbouring rings are joined by quads. The texture's v
// coordinate is the distance along the spline (TextureOffset plus the distance in the curve)
// times TextureScale. The mesh goes to the MeshFilter (and a MeshCollider if there is one), and is
// made again when the curve changes.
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

        public List<Vertex> ShapeVertices { get; set; } = new List<Vertex>();
        public float TextureScale { get; set; } = 1f;
        public float TextureOffset { get; set; }
        public float SampleSpacing { get; set; } = 0.1f;

        /// <summary>Sweeps the profile along this curve (now, and again whenever the curve changes).</summary>
        public void SetInterval(CubicBezierCurve curve)
        {
            if (_curve != null) _curve.Changed -= CurveChanged;
            _curve = curve;
            _curve.Changed += CurveChanged;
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
            var profile = ShapeVertices ?? new List<Vertex>();
            var steps = Math.Max(1, Mathf.CeilToInt(_curve.Length / (SampleSpacing > 0f ? SampleSpacing : 0.1f)));
            var vertices = new List<Vector3>();
            var normals = new List<Vector3>();
            var uvs = new List<Vector2>();
            var distance = 0f;
            var previous = _curve.GetLocation(0f);
            for (var i = 0; i <= steps; i++)
            {
                var t = (float)i / steps;
                var location = _curve.GetLocation(t);
                distance += Vector3.Distance(previous, location);
                previous = location;
                var forward = _curve.GetTangent(t);
                var right = Vector3.Cross(Vector3.up, forward);
                if (right.sqrMagnitude < 1e-12f) right = Vector3.Cross(Vector3.right, forward);
                right = right.normalized;
                var up = Vector3.Cross(forward, right).normalized;
                foreach (var v in profile)
                {
                    vertices.Add(location + right * v.point.x + up * v.point.y);
                    normals.Add((right * v.normal.x + up * v.normal.y).normalized);
                    uvs.Add(new Vector2(v.uCoord, (TextureOffset + distance) * TextureScale));
                }
            }

            var triangles = new List<int>();
            var count = profile.Count;
            if (count >= 2)
                for (var i = 0; i < steps; i++)
                    for (var j = 0; j < count; j++)
                    {
                        int a = i * count + j, b = i * count + (j + 1) % count;
                        triangles.AddRange(new[] { a, a + count, b, b, a + count, b + count });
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
