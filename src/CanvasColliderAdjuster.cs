/*
 * On Start, resets the cached size to zero and then disables this component.
 */
using UnityEngine;

public class CanvasColliderAdjuster : MonoBehaviour
{
    private Vector2 m_SizeCache;

    private void Start()
    {
        m_SizeCache = Vector2.zero;
        enabled = false;
    }
}
