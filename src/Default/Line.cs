using Default;
using UnityEngine;

namespace Assets.Scripts
{
    /// <summary>
    /// A height mark on a support, carried by what holds an item on it (a stand clip's child
    /// container). The item held becomes its child, so a mark with a child is the occupied one;
    /// tripodHeight is its height above the support's foot, kept as the clip slides (0 to 0.52 on
    /// the rod).
    /// </summary>
    public class Line : MonoBehaviour
    {
        public float tripodHeight;

        private void Update()
        {
            var support = GetComponentInParent<MechanicSupport>();
            if (support != null)
            {
                tripodHeight = transform.position.y - support.transform.position.y;
            }
        }
    }
}
