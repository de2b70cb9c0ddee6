/*
 * Start is empty, so the component adds no behaviour of its own.
 */
using UnityEngine;


public class CanvasWorldRaycastCamAdj : MonoBehaviour
{

    private void Start()
    {

    }
}
