// Stand-in for the spline mesh library (SplineMesh), the parts that src/SplineMesh does not hold:
// the spline component, a chain of nodes with a cubic Bezier curve between each two neighbours.
// A node is a point (in the spline's local space) with a direction handle, the point the curve
// leaves the node towards; moving a node changes the curves that use it. The program never adds
// or removes nodes, so nothing raises NodeListChanged. (src/SplineMesh/ListChangeType.cs declares
// the handler delegate; this assembly cannot see it, so the event is an EventHandler.)
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SplineMesh
{
    [DisallowMultipleComponent]
    public class Spline : MonoBehaviour
    {
        /// <summary>The nodes in order (a new spline has two, one unit apart along z).</summary>
        public List<SplineNode> nodes = new List<SplineNode>
        {
            new SplineNode(new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0.5f)),
            new SplineNode(new Vector3(0f, 0f, 1f), new Vector3(0f, 0f, 1.5f)),
        };

        [NonSerialized] private List<CubicBezierCurve> _curves = new List<CubicBezierCurve>();

        public event EventHandler<ListChangedEventArgs<SplineNode>> NodeListChanged;

        /// <summary>The curves between neighbouring nodes, first to last.</summary>
        public List<CubicBezierCurve> GetCurves()
        {
            var same = _curves.Count == nodes.Count - 1;
            for (var i = 0; same && i < _curves.Count; i++)
                same = _curves[i].n1 == nodes[i] && _curves[i].n2 == nodes[i + 1];
            if (!same)
            {
                foreach (var curve in _curves) curve.Detach();
                _curves = new List<CubicBezierCurve>();
                for (var i = 0; i + 1 < nodes.Count; i++) _curves.Add(new CubicBezierCurve(nodes[i], nodes[i + 1]));
            }
            return _curves;
        }
    }

    /// <summary>What changed in a list of nodes.</summary>
    public class ListChangedEventArgs<T> : EventArgs { }

    [Serializable]
    public class SplineNode
    {
        [SerializeField] private Vector3 position;
        [SerializeField] private Vector3 direction;

        /// <summary>Raised when the position or direction changes.</summary>
        public event Action Changed;

        private SplineNode() { }

        public SplineNode(Vector3 position, Vector3 direction)
        {
            this.position = position;
            this.direction = direction;
        }

        public Vector3 Position
        {
            get => position;
            set
            {
                position = value;
                Changed?.Invoke();
            }
        }

        internal Vector3 Direction => direction;
    }

    /// <summary>The cubic Bezier curve between two nodes: the first node's position and handle, the
    /// mirror of the second node's handle about that node, and the second node's position. Its
    /// length is measured along a fine polyline.</summary>
    public class CubicBezierCurve
    {
        internal readonly SplineNode n1, n2;

        /// <summary>Raised when one of the curve's nodes changes.</summary>
        internal event Action Changed;

        public float Length { get; private set; }

        internal CubicBezierCurve(SplineNode n1, SplineNode n2)
        {
            this.n1 = n1;
            this.n2 = n2;
            n1.Changed += NodeChanged;
            n2.Changed += NodeChanged;
            Measure();
        }

        internal void Detach()
        {
            n1.Changed -= NodeChanged;
            n2.Changed -= NodeChanged;
        }

        private void NodeChanged()
        {
            Measure();
            Changed?.Invoke();
        }

        private Vector3 P0 => n1.Position;
        private Vector3 P1 => n1.Direction;
        private Vector3 P2 => 2f * n2.Position - n2.Direction;
        private Vector3 P3 => n2.Position;

        /// <summary>The point at parameter t (0 at the first node, 1 at the second).</summary>
        internal Vector3 GetLocation(float t)
        {
            var u = 1f - t;
            return u * u * u * P0 + 3f * u * u * t * P1 + 3f * u * t * t * P2 + t * t * t * P3;
        }

        /// <summary>The unit direction of the curve at parameter t.</summary>
        internal Vector3 GetTangent(float t)
        {
            var u = 1f - t;
            var d = 3f * u * u * (P1 - P0) + 6f * u * t * (P2 - P1) + 3f * t * t * (P3 - P2);
            if (d.sqrMagnitude < 1e-12f) d = P3 - P0;
            return d.sqrMagnitude < 1e-12f ? Vector3.forward : d.normalized;
        }

        private void Measure()
        {
            Length = 0f;
            for (var i = 1; i <= 64; i++) Length += Vector3.Distance(GetLocation((i - 1) / 64f), GetLocation(i / 64f));
        }
    }
}
