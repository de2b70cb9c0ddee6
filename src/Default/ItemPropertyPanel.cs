/*
 * An empty component with no fields or behaviour of its own.
 */
using UnityEngine;

namespace Default
{
    public class ItemPropertyPanel : MonoBehaviour
    {
    }
}
