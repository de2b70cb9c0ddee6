using UnityEngine;

namespace Default
{
    /// <summary>
    /// Marks an item as a metal cylinder; a ball that hits an item carrying it counts as landed.
    /// </summary>
    public class MetalCylinder : MonoBehaviour
    {
    }
}
