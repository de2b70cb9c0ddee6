// Stand-in for the spline mesh library (SplineMesh): the spline component, a chain of nodes with
// a cubic Bezier curve between each two neighbours. Adding, inserting or removing nodes raises
// NodeListChanged; moving a node changes the curves that use it and the spline's length.
// (src/SplineMesh/ListChangeType.cs declares the handler delegate and the change-kind enum; this
// assembly cannot see them, so the event is an EventHandler of the same signature and the event
// arguments tell the change by their item lists and indexes.)
using System;
using System.Collections.Generic;
using System.Linq;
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

        [NonSerialized] private List<CubicBezierCurve> _curves;

        public event EventHandler<ListChangedEventArgs<SplineNode>> NodeListChanged;

        /// <summary>The length of the whole spline, curve by curve along the curves.</summary>
        public float Length => GetCurves().Sum(c => c.Length);

        /// <summary>The curves between neighbouring nodes, first to last.</summary>
        public List<CubicBezierCurve> GetCurves()
        {
            if (_curves == null || _curves.Count != Math.Max(0, nodes.Count - 1) ||
                _curves.Where((c, i) => c.n1 != nodes[i] || c.n2 != nodes[i + 1]).Any())
                RefreshCurves();
            return _curves;
        }

        public void AddNode(SplineNode node)
        {
            nodes.Add(node);
            RefreshCurves();
            NodeListChanged?.Invoke(this, new ListChangedEventArgs<SplineNode>
            {
                newItems = new List<SplineNode> { node },
                insertIndex = nodes.Count - 1,
            });
        }

        public void InsertNode(int index, SplineNode node)
        {
            nodes.Insert(index, node);
            RefreshCurves();
            NodeListChanged?.Invoke(this, new ListChangedEventArgs<SplineNode>
            {
                newItems = new List<SplineNode> { node },
                insertIndex = index,
            });
        }

        public void RemoveNode(SplineNode node)
        {
            var index = nodes.IndexOf(node);
            if (index < 0) throw new ArgumentException("The node is not in this spline.");
            if (nodes.Count <= 2) throw new InvalidOperationException("A spline keeps at least two nodes.");
            nodes.RemoveAt(index);
            RefreshCurves();
            NodeListChanged?.Invoke(this, new ListChangedEventArgs<SplineNode>
            {
                removedItems = new List<SplineNode> { node },
                removeIndex = index,
            });
        }

        private void RefreshCurves()
        {
            if (_curves != null)
                foreach (var curve in _curves) curve.Detach();
            _curves = new List<CubicBezierCurve>();
            for (var i = 0; i + 1 < nodes.Count; i++)
                _curves.Add(new CubicBezierCurve(nodes[i], nodes[i + 1]));
        }
    }

    /// <summary>What changed in a list: the items added (at insertIndex) or removed (from
    /// removeIndex); an index is -1 when nothing was added or removed.</summary>
    public class ListChangedEventArgs<T> : EventArgs
    {
        public List<T> newItems = new List<T>();
        public List<T> removedItems = new List<T>();
        public int insertIndex = -1;
        public int removeIndex = -1;
    }
}
