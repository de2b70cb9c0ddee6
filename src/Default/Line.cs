using UnityEngine;

namespace Assets.Scripts
{
    /// <summary>
    /// A height mark on a support. An item set on the mark becomes its child, so a mark with a
    /// child is the occupied one; tripodHeight is its height on the support, from 0 to 0.52.
    /// </summary>
    public class Line : MonoBehaviour
    {
        public float tripodHeight;
    }
}
