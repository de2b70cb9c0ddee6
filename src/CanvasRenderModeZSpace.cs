/*
 * Start does nothing, so the component adds no behaviour of its own.
 */
using UnityEngine;

public class CanvasRenderModeZSpace : MonoBehaviour
{
    private void Start()
    {
    }
}
