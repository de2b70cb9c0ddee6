/*
 * Turns the object to face the main camera each frame, then overwrites its local rotation so only
 * one axis follows the camera while the other angles keep the values they had at Start, plus a
 * fixed offset.
 */
using UnityEngine;

namespace Default
{
    public class CameraFacingBillboardOnlyYrot2 : MonoBehaviour
    {
        // Componentes de necesidad
        public Camera m_Camera;
        private Vector3 v; // Vector de transform subordinado
        public ActiveAxis axis;

        // Use this for initialization
        void Start()
        {
            m_Camera = Camera.main;

            // These are the starting local angles. Whichever axis is not chosen keeps these values
            // every frame.
            v = transform.localEulerAngles;
        }

        // Update is called once per frame
        void Update()
        {
            transform.LookAt(m_Camera.transform.position, Vector3.up);
            var vecTemp = m_Camera.transform.position - transform.position;
            var qto = Quaternion.LookRotation(vecTemp);
            // In the Y case, yaw comes from the direction to the camera and x and z come from
            // Start, followed by a fixed 180° yaw and -90° roll. The X case puts that same yaw
            // into the x angle. For any other axis value, the LookAt result stays.
            if (axis == ActiveAxis.Y)
            {
                transform.localRotation = Quaternion.Euler(v.x, qto.eulerAngles.y, v.z) * Quaternion.Euler(0, 180, -90);
            }
            else if (axis == ActiveAxis.X)
            {
                transform.localRotation = Quaternion.Euler(qto.eulerAngles.y, v.y, v.z) * Quaternion.Euler(180, 0, -90);
            }
        }
    }
}
