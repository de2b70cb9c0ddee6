/*
 * Tests whether a world position lies strictly inside the current camera's viewport and in front
 * of it (positive depth).
 */
using UnityEngine;

namespace SplineMesh
{
    public static class CameraUtility
    {
        public static bool IsOnScreen(Vector3 position)
        {
            Vector3 screenPoint = Camera.current.WorldToViewportPoint(position);
            return screenPoint.z > 0 && screenPoint.x > 0 && screenPoint.y > 0 && screenPoint.x < 1 && screenPoint.y < 1;
        }
    }
}
