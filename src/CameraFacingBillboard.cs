/*
 * Each frame, turns the object so its forward and up axes match the main camera's, keeping it
 * parallel to the view plane.
 */
using UnityEngine;

public class CameraFacingBillboard : MonoBehaviour
{
    // Reference
    private Camera m_Camera;
    
    private Camera uiRaycastCam;

    void Start()
    {
        //Fetch the Camera
        m_Camera = Camera.main;
    }

    void Update()
    {
        // The target is one unit along the camera's forward from this object, so the object copies
        // the camera's rotation instead of pointing at the camera.
        transform.LookAt(transform.position + m_Camera.transform.rotation * Vector3.forward, m_Camera.transform.rotation * Vector3.up);
    }
}
