// Stand-in for the spline mesh library (SplineMesh), the parts that src/SplineMesh does not hold:
// a spline node. A node is a point of the spline (in the spline's local space) with a direction
// handle (a point the curve leaves the node towards) and an up vector; changing one of them tells
// the curves that use the node.
using System;
using UnityEngine;

namespace SplineMesh
{
    [Serializable]
    public class SplineNode
    {
        [SerializeField] private Vector3 position;
        [SerializeField] private Vector3 direction;
        [SerializeField] private Vector3 up = Vector3.up;

        /// <summary>Raised when the position, direction or up vector changes.</summary>
        public event EventHandler Changed;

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
                if (position.Equals(value)) return;
                position = value;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>The handle: the point the curve heads for when it leaves this node.</summary>
        public Vector3 Direction
        {
            get => direction;
            set
            {
                if (direction.Equals(value)) return;
                direction = value;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        public Vector3 Up
        {
            get => up;
            set
            {
                if (up.Equals(value)) return;
                up = value;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
