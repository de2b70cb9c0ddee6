/*
 * Declares camera, canvas and object references, plus a static matrix that negates the Z axis.
 */
using UnityEngine;

public class EventCameraAssigner : MonoBehaviour
{
    readonly static Matrix4x4 s_flipHandednessMap = Matrix4x4.Scale(new Vector4(1f, 1f, -1f));
    Camera mouseCamera;
    GameObject mouseCameraObj;
    GameObject mainCamera;
    Canvas canvas;
}
