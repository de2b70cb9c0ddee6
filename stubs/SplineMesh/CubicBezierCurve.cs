// Stand-in for the spline mesh library (SplineMesh): the cubic Bezier curve between two spline
// nodes. Its control points are the first node's position and handle, the mirror of the second
// node's handle about that node, and the second node's position. Its length is measured along the
// curve (a fine polyline), and points can be found by curve parameter or by distance along it.
using System;
using UnityEngine;

namespace SplineMesh
{
    public class CubicBezierCurve
    {
        private const int Steps = 64;

        public readonly SplineNode n1, n2;
        // Distance along the curve at each of the Steps+1 evenly spaced parameters.
        private readonly float[] _distances = new float[Steps + 1];

        /// <summary>Raised when one of the curve's nodes changes.</summary>
        public event Action Changed;

        public float Length { get; private set; }

        public CubicBezierCurve(SplineNode n1, SplineNode n2)
        {
            this.n1 = n1 ?? throw new ArgumentNullException(nameof(n1));
            this.n2 = n2 ?? throw new ArgumentNullException(nameof(n2));
            n1.Changed += NodeChanged;
            n2.Changed += NodeChanged;
            Measure();
        }

        /// <summary>Stops listening to the nodes (the curve is no longer used).</summary>
        internal void Detach()
        {
            n1.Changed -= NodeChanged;
            n2.Changed -= NodeChanged;
        }

        private void NodeChanged(object sender, EventArgs e)
        {
            Measure();
            Changed?.Invoke();
        }

        private Vector3 P0 => n1.Position;
        private Vector3 P1 => n1.Direction;
        private Vector3 P2 => 2f * n2.Position - n2.Direction;
        private Vector3 P3 => n2.Position;

        /// <summary>The point at parameter t (0 at the first node, 1 at the second).</summary>
        public Vector3 GetLocation(float t)
        {
            t = Mathf.Clamp01(t);
            var u = 1f - t;
            return u * u * u * P0 + 3f * u * u * t * P1 + 3f * u * t * t * P2 + t * t * t * P3;
        }

        /// <summary>The unit direction of the curve at parameter t.</summary>
        public Vector3 GetTangent(float t)
        {
            t = Mathf.Clamp01(t);
            var u = 1f - t;
            var d = 3f * u * u * (P1 - P0) + 6f * u * t * (P2 - P1) + 3f * t * t * (P3 - P2);
            if (d.sqrMagnitude < 1e-12f) d = P3 - P0;
            return d.sqrMagnitude < 1e-12f ? Vector3.forward : d.normalized;
        }

        /// <summary>The up vector at parameter t, turned from the first node's to the second's.</summary>
        public Vector3 GetUp(float t) => Vector3.Slerp(n1.Up, n2.Up, Mathf.Clamp01(t));

        /// <summary>The parameter of the point at this distance along the curve.</summary>
        public float GetTAtDistance(float distance)
        {
            if (distance <= 0f || Length <= 0f) return 0f;
            if (distance >= Length) return 1f;
            var i = 1;
            while (_distances[i] < distance) i++;
            var segment = _distances[i] - _distances[i - 1];
            var f = segment > 0f ? (distance - _distances[i - 1]) / segment : 0f;
            return (i - 1 + f) / Steps;
        }

        public Vector3 GetLocationAtDistance(float distance) => GetLocation(GetTAtDistance(distance));

        private void Measure()
        {
            _distances[0] = 0f;
            var previous = GetLocation(0f);
            for (var i = 1; i <= Steps; i++)
            {
                var point = GetLocation((float)i / Steps);
                _distances[i] = _distances[i - 1] + Vector3.Distance(previous, point);
                previous = point;
            }
            Length = _distances[Steps];
        }
    }
}
