/*
 * Rescales the object every frame in proportion to its distance from the camera plane.
 */
using UnityEngine;

public class ScaleRelativeToCamera : MonoBehaviour
{
    public Camera cam;
    public float objectScale = 1;

    private Vector3 initialScale;
    void Start()
    {
        initialScale = transform.localScale;

        // If no camera is assigned, it falls back to the main camera once, at Start.
        if (cam == null)
        {
            cam = Camera.main;
        }
    }

    void Update()
    {
        Plane p = new Plane(cam.transform.forward, cam.transform.position);
        float distance = p.GetDistanceToPoint(transform.position);
        // With an initial scale of 1, a distance of 4 and an objectScale of 0.5, the scale becomes
        // 2.
        transform.localScale = initialScale * distance * objectScale;
    }
}
