// Stand-in for the engine's Camera (UnityEngine): settings are kept and the projections between
// world, viewport (0..1 from the bottom left) and screen (pixels) are worked out from the camera's
// transform (it looks along its forward axis), its vertical field of view and the screen size.
// Camera.main is the first enabled camera tagged "MainCamera". Nothing is rendered.
using System;
using System.Linq;

namespace UnityEngine
{
    [DisallowMultipleComponent]
    public class Camera : Behaviour
    {
        /// <summary>Vertical field of view in degrees.</summary>
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        [NonSerialized] private Matrix4x4? _projection;

        /// <summary>The first enabled camera tagged "MainCamera", or null.</summary>
        public static Camera main =>
            FindObjectsOfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera"));

        /// <summary>The camera drawing now; only the main camera would draw here.</summary>
        public static Camera current => main;

        private static float Aspect => (float)Screen.width / Math.Max(1, Screen.height);

        // Half the width and height of the view one unit in front of the camera.
        private Vector2 HalfView
        {
            get
            {
                var tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
                return new Vector2(tan * Aspect, tan);
            }
        }

        /// <summary>The usual perspective matrix of the settings, unless one was set.</summary>
        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (_projection != null) return _projection.Value;
                float n = nearClipPlane, f = farClipPlane;
                var half = HalfView;
                return new Matrix4x4
                {
                    m00 = 1f / half.x,
                    m11 = 1f / half.y,
                    m22 = (f + n) / (n - f),
                    m23 = 2f * f * n / (n - f),
                    m32 = -1f
                };
            }
            set => _projection = value;
        }

        public void ResetProjectionMatrix() => _projection = null;

        /// <summary>The view always follows the transform here; there is no other matrix to drop.</summary>
        public void ResetWorldToCameraMatrix() { }

        /// <summary>x, y in the viewport and z the distance in front of the camera in world units.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            var depth = Mathf.Abs(local.z) < 1e-7f ? 1e-7f : local.z;
            var half = HalfView;
            return new Vector3(0.5f + 0.5f * local.x / (depth * half.x), 0.5f + 0.5f * local.y / (depth * half.y), local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        // The direction through the screen point, in the camera's own space, one unit deep.
        private Vector3 Through(Vector3 screen)
        {
            var half = HalfView;
            return new Vector3((2f * screen.x / Screen.width - 1f) * half.x, (2f * screen.y / Screen.height - 1f) * half.y, 1f);
        }

        /// <summary>The world point at the screen point, z world units in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) =>
            transform.position + transform.rotation * (Through(position) * position.z);

        /// <summary>The ray from the near plane through the screen point (z is ignored).</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            var direction = transform.rotation * Through(position);
            return new Ray(transform.position + direction * nearClipPlane, direction);
        }
    }
}
