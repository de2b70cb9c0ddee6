// Stand-in for the engine's Camera (UnityEngine): its settings are kept and its projections are
// computed from the camera's transform, field of view (vertical, degrees) or orthographic size,
// clip planes and the screen size (screen origin bottom-left). Camera.main is the first enabled
// camera tagged "MainCamera". Nothing is rendered.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

    [DisallowMultipleComponent]
    public class Camera : Behaviour
    {
        public enum MonoOrStereoscopicEye { Left, Right, Mono }

        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public int cullingMask = -1;
        public float depth;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        public RenderTexture targetTexture;
        public int targetDisplay;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        public bool allowHDR = true;
        public bool allowMSAA = true;
        public bool useOcclusionCulling = true;
        public DepthTextureMode depthTextureMode;
        public int eventMask = -1;
        public float stereoSeparation = 0.022f;
        public float stereoConvergence = 10f;
        [NonSerialized] private Matrix4x4? _projection;
        [NonSerialized] private Matrix4x4? _worldToCamera;

        /// <summary>The enabled camera tagged "MainCamera" (the first found), or null.</summary>
        public static Camera main =>
            FindObjectsOfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera"));

        /// <summary>The camera rendering now: the stand-in renders only through the main camera.</summary>
        public static Camera current => main;

        public static Camera[] allCameras => FindObjectsOfType<Camera>().Where(c => c.isActiveAndEnabled).ToArray();
        public static int allCamerasCount => allCameras.Length;

        public int pixelWidth => targetTexture != null ? targetTexture.width : Math.Max(1, (int)(Screen.width * rect.width));
        public int pixelHeight => targetTexture != null ? targetTexture.height : Math.Max(1, (int)(Screen.height * rect.height));
        public Rect pixelRect
        {
            get => new Rect(rect.x * Screen.width, rect.y * Screen.height, pixelWidth, pixelHeight);
            set => rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height);
        }
        public int scaledPixelWidth => pixelWidth;
        public int scaledPixelHeight => pixelHeight;
        public float aspect { get => _aspect ?? (float)pixelWidth / pixelHeight; set => _aspect = value; }
        [NonSerialized] private float? _aspect;
        public void ResetAspect() => _aspect = null;

        public Vector3 velocity => Vector3.zero;

        // --- matrices ------------------------------------------------------------------------

        /// <summary>The world to camera matrix (camera space looks down -z, as the engine's does).</summary>
        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                if (_worldToCamera != null) return _worldToCamera.Value;
                var inverse = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one);
                var flip = Matrix4x4.Scale(new Vector3(1, 1, -1));
                return flip * RigidInverse(inverse);
            }
            set => _worldToCamera = value;
        }

        public Matrix4x4 cameraToWorldMatrix => RigidInverse(worldToCameraMatrix);

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (_projection != null) return _projection.Value;
                var m = new Matrix4x4();
                float n = nearClipPlane, f = farClipPlane;
                if (orthographic)
                {
                    var h = orthographicSize;
                    var w = h * aspect;
                    m.m00 = 1f / w;
                    m.m11 = 1f / h;
                    m.m22 = -2f / (f - n);
                    m.m23 = -(f + n) / (f - n);
                    m.m33 = 1f;
                }
                else
                {
                    var cot = 1f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
                    m.m00 = cot / aspect;
                    m.m11 = cot;
                    m.m22 = -(f + n) / (f - n);
                    m.m23 = -2f * f * n / (f - n);
                    m.m32 = -1f;
                }
                return m;
            }
            set => _projection = value;
        }

        public Matrix4x4 nonJitteredProjectionMatrix { get => projectionMatrix; set => projectionMatrix = value; }
        public void ResetProjectionMatrix() => _projection = null;
        public void ResetWorldToCameraMatrix() => _worldToCamera = null;

        // Inverse of a matrix that is a rotation and translation, with a possible axis flip.
        private static Matrix4x4 RigidInverse(Matrix4x4 m)
        {
            var r = new Matrix4x4();
            for (var i = 0; i < 3; i++)
            for (var j = 0; j < 3; j++)
            {
                var col = new Vector3(m[0, i], m[1, i], m[2, i]);
                var lenSq = Vector3.Dot(col, col);
                r[i, j] = lenSq > 1e-12f ? m[j, i] / lenSq : 0f;
            }
            var t = new Vector3(m.m03, m.m13, m.m23);
            for (var i = 0; i < 3; i++) r[i, 3] = -(r[i, 0] * t.x + r[i, 1] * t.y + r[i, 2] * t.z);
            r.m33 = 1f;
            return r;
        }

        // --- projections ---------------------------------------------------------------------

        // Half extents of the view at one unit of depth (perspective) or in world units (orthographic).
        private Vector2 HalfExtents()
        {
            if (orthographic) return new Vector2(orthographicSize * aspect, orthographicSize);
            var tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(tan * aspect, tan);
        }

        private Vector3 ToCameraLocal(Vector3 world) => Quaternion.Inverse(transform.rotation) * (world - transform.position);
        private Vector3 FromCameraLocal(Vector3 local) => transform.position + transform.rotation * local;

        /// <summary>Viewport (0..1, bottom-left origin) x, y and the depth along the view in world units.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var local = ToCameraLocal(position);
            var half = HalfExtents();
            if (orthographic)
                return new Vector3(local.x / half.x * 0.5f + 0.5f, local.y / half.y * 0.5f + 0.5f, local.z);
            var z = Mathf.Abs(local.z) < 1e-7f ? 1e-7f : local.z;
            return new Vector3(local.x / (z * half.x) * 0.5f + 0.5f, local.y / (z * half.y) * 0.5f + 0.5f, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            var half = HalfExtents();
            var nx = position.x * 2f - 1f;
            var ny = position.y * 2f - 1f;
            var z = position.z;
            var local = orthographic
                ? new Vector3(nx * half.x, ny * half.y, z)
                : new Vector3(nx * half.x * z, ny * half.y * z, z);
            return FromCameraLocal(local);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));
        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            var px = pixelRect;
            return new Vector3((position.x - px.x) / px.width, (position.y - px.y) / px.height, position.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            var px = pixelRect;
            return new Vector3(position.x * px.width + px.x, position.y * px.height + px.y, position.z);
        }

        /// <summary>The ray from the near plane through the viewport point.</summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            var half = HalfExtents();
            var nx = position.x * 2f - 1f;
            var ny = position.y * 2f - 1f;
            if (orthographic)
            {
                var origin = FromCameraLocal(new Vector3(nx * half.x, ny * half.y, nearClipPlane));
                return new Ray(origin, transform.rotation * Vector3.forward);
            }
            var dirLocal = new Vector3(nx * half.x, ny * half.y, 1f);
            var start = FromCameraLocal(dirLocal * nearClipPlane);
            return new Ray(start, transform.rotation * dirLocal);
        }

        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));
        public Ray ScreenPointToRay(Vector3 position, MonoOrStereoscopicEye eye) => ScreenPointToRay(position);

        // --- rendering (nothing is drawn) ----------------------------------------------------

        public void Render() { }
        public void CopyFrom(Camera other)
        {
            if (other == null) return;
            fieldOfView = other.fieldOfView;
            nearClipPlane = other.nearClipPlane;
            farClipPlane = other.farClipPlane;
            orthographic = other.orthographic;
            orthographicSize = other.orthographicSize;
            cullingMask = other.cullingMask;
            depth = other.depth;
            clearFlags = other.clearFlags;
            backgroundColor = other.backgroundColor;
            rect = other.rect;
            targetTexture = other.targetTexture;
            transform.SetPositionAndRotation(other.transform.position, other.transform.rotation);
        }
    }
}
