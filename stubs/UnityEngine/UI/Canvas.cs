// Stand-in for the engine's UI canvas types: Canvas, CanvasGroup and RectTransformUtility
// (namespace UnityEngine), CanvasScaler and GraphicRaycaster (namespace UnityEngine.UI, as in the
// engine). Nothing is drawn: they keep their settings; CanvasGroup's alpha, interactable and
// blocksRaycasts are read by the UI components beneath it; GraphicRaycaster hit-tests the
// rectangles of the graphics beneath its canvas in screen space.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    [Flags]
    public enum AdditionalCanvasShaderChannels
    {
        None = 0, TexCoord1 = 1, TexCoord2 = 2, TexCoord3 = 4, Normal = 8, Tangent = 16
    }

    [RequireComponent(typeof(RectTransform))]
    [DisallowMultipleComponent]
    public sealed class Canvas : Behaviour
    {
        [SerializeField] private RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
        [SerializeField] private Camera m_Camera;
        [SerializeField] private float m_PlaneDistance = 100f;
        [SerializeField] private bool m_PixelPerfect;
        [SerializeField] private bool m_OverrideSorting;
        [SerializeField] private int m_SortingOrder;
        [SerializeField] private int m_SortingLayerID;
        [SerializeField] private string m_SortingLayerName = "Default";
        [SerializeField] private int m_TargetDisplay;
        [SerializeField] private float m_ScaleFactor = 1f;
        [SerializeField] private float m_ReferencePixelsPerUnit = 100f;
        [SerializeField] private AdditionalCanvasShaderChannels m_AdditionalShaderChannelsFlag;

        public RenderMode renderMode { get => m_RenderMode; set => m_RenderMode = value; }
        public Camera worldCamera { get => m_Camera; set => m_Camera = value; }
        public float planeDistance { get => m_PlaneDistance; set => m_PlaneDistance = value; }
        public bool pixelPerfect { get => m_PixelPerfect; set => m_PixelPerfect = value; }
        public bool overrideSorting { get => m_OverrideSorting; set => m_OverrideSorting = value; }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
        public int sortingLayerID { get => m_SortingLayerID; set => m_SortingLayerID = value; }
        public string sortingLayerName { get => m_SortingLayerName; set => m_SortingLayerName = value ?? ""; }
        public int targetDisplay { get => m_TargetDisplay; set => m_TargetDisplay = value; }
        public float referencePixelsPerUnit { get => m_ReferencePixelsPerUnit; set => m_ReferencePixelsPerUnit = value; }
        public AdditionalCanvasShaderChannels additionalShaderChannels
        {
            get => m_AdditionalShaderChannelsFlag;
            set => m_AdditionalShaderChannelsFlag = value;
        }

        /// <summary>The scale of canvas units to screen pixels (set by a CanvasScaler).</summary>
        public float scaleFactor
        {
            get => m_ScaleFactor;
            set => m_ScaleFactor = value > 0f ? value : m_ScaleFactor;
        }

        public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;

        /// <summary>The outermost canvas this one is nested in (itself when a root).</summary>
        public Canvas rootCanvas
        {
            get
            {
                var result = this;
                for (var t = transform.parent; t != null; t = t.parent)
                {
                    var c = t.GetComponent<Canvas>();
                    if (c != null && c.enabled) result = c;
                }
                return result;
            }
        }

        public Rect pixelRect
        {
            get
            {
                if (m_RenderMode == RenderMode.WorldSpace && transform is RectTransform wr)
                {
                    var r = wr.rect;
                    return new Rect(0, 0, r.width, r.height);
                }
                return new Rect(0, 0, Screen.width, Screen.height);
            }
        }

        public static void ForceUpdateCanvases() => willRenderCanvases?.Invoke();

        public delegate void WillRenderCanvases();
        public static event WillRenderCanvases willRenderCanvases;
    }

    /// <summary>Fades and blocks a branch of UI: the controls beneath read interactable and blocksRaycasts.</summary>
    [DisallowMultipleComponent]
    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_BlocksRaycasts = true;
        [SerializeField] private bool m_IgnoreParentGroups;

        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }

        public bool interactable
        {
            get => m_Interactable;
            set
            {
                if (m_Interactable == value) return;
                m_Interactable = value;
                UI.Selectable.GroupsChanged(gameObject);
            }
        }

        public bool blocksRaycasts { get => m_BlocksRaycasts; set => m_BlocksRaycasts = value; }

        public bool ignoreParentGroups
        {
            get => m_IgnoreParentGroups;
            set
            {
                if (m_IgnoreParentGroups == value) return;
                m_IgnoreParentGroups = value;
                UI.Selectable.GroupsChanged(gameObject);
            }
        }

        public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) => blocksRaycasts;

        // The groups above an object, nearest first, up to one that ignores its parents.
        internal static IEnumerable<CanvasGroup> Above(GameObject go)
        {
            for (var t = go != null ? go.transform : null; t != null; t = t.parent)
            {
                var stop = false;
                foreach (var g in t.gameObject.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    yield return g;
                    if (g.ignoreParentGroups) stop = true;
                }
                if (stop) yield break;
            }
        }

        /// <summary>Whether the groups above allow interaction with the object.</summary>
        internal static bool AllowsInteraction(GameObject go) => Above(go).All(g => g.interactable);

        /// <summary>Whether the groups above let raycasts hit the object.</summary>
        internal static bool AllowsRaycasts(GameObject go) => Above(go).All(g => g.blocksRaycasts);

        /// <summary>The alpha the object is seen with: the product of the groups above.</summary>
        internal static float EffectiveAlpha(GameObject go) => Above(go).Aggregate(1f, (a, g) => a * g.alpha);
    }

    public static class RectTransformUtility
    {
        // The four world corners of a rect transform.
        private static Vector3[] Corners(RectTransform rect)
        {
            var corners = new Vector3[4];
            rect.GetWorldCorners(corners);
            return corners;
        }

        private static bool Overlay(Camera cam) => cam == null;

        /// <summary>Whether the screen point lies in the rectangle. A null camera means an
        /// overlay canvas, where world units are screen pixels.</summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) =>
            RectangleContainsScreenPoint(rect, screenPoint, null);

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            if (rect == null) return false;
            if (!ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var local)) return false;
            return rect.rect.Contains(local);
        }

        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam,
            out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            if (rect == null) return false;
            if (Overlay(cam))
            {
                var plane = new Plane(rect.rotation * Vector3.back, rect.position);
                var ray = new Ray(new Vector3(screenPoint.x, screenPoint.y, -1000f), Vector3.forward);
                if (!plane.Raycast(ray, out var d)) return false;
                worldPoint = ray.GetPoint(d);
                return true;
            }
            var camRay = cam.ScreenPointToRay(screenPoint);
            var p = new Plane(rect.rotation * Vector3.back, rect.position);
            if (!p.Raycast(camRay, out var dist)) return false;
            worldPoint = camRay.GetPoint(dist);
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam,
            out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out var world)) return false;
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) =>
            Overlay(cam) ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);

        public static Ray ScreenPointToRay(Camera cam, Vector2 screenPos) =>
            Overlay(cam) ? new Ray(new Vector3(screenPos.x, screenPos.y, 0f), Vector3.forward) : cam.ScreenPointToRay(screenPos);

        /// <summary>The bounds of the target's corners in the space of the given transform.</summary>
        public static Bounds CalculateRelativeRectTransformBounds(Transform root, Transform child)
        {
            var rects = child.GetComponentsInChildren<RectTransform>(false);
            if (rects.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
            var min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            var max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            foreach (var r in rects)
                foreach (var corner in Corners(r))
                {
                    var p = root.InverseTransformPoint(corner);
                    min = Vector3.Min(min, p);
                    max = Vector3.Max(max, p);
                }
            var b = new Bounds(min, Vector3.zero);
            b.Encapsulate(max);
            return b;
        }

        public static Bounds CalculateRelativeRectTransformBounds(Transform trans) =>
            CalculateRelativeRectTransformBounds(trans, trans);

        public static Rect PixelAdjustRect(RectTransform rectTransform, Canvas canvas) => rectTransform.rect;
        public static Vector2 PixelAdjustPoint(Vector2 point, Transform elementTransform, Canvas canvas) => point;
    }
}

namespace UnityEngine.UI
{
    /// <summary>Sets the canvas's scale factor from the screen size and its reference resolution.</summary>
    [RequireComponent(typeof(Canvas))]
    [DisallowMultipleComponent]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight = 0, Expand = 1, Shrink = 2 }
        public enum Unit { Centimeters, Millimeters, Inches, Points, Picas }

        [SerializeField] private ScaleMode m_UiScaleMode = ScaleMode.ConstantPixelSize;
        [SerializeField] private float m_ReferencePixelsPerUnit = 100f;
        [SerializeField] private float m_ScaleFactor = 1f;
        [SerializeField] private Vector2 m_ReferenceResolution = new Vector2(800, 600);
        [SerializeField] private ScreenMatchMode m_ScreenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
        [SerializeField] private float m_MatchWidthOrHeight;
        [SerializeField] private Unit m_PhysicalUnit = Unit.Points;
        [SerializeField] private float m_FallbackScreenDPI = 96f;
        [SerializeField] private float m_DefaultSpriteDPI = 96f;
        [SerializeField] private float m_DynamicPixelsPerUnit = 1f;

        public ScaleMode uiScaleMode { get => m_UiScaleMode; set { m_UiScaleMode = value; Handle(); } }
        public float referencePixelsPerUnit { get => m_ReferencePixelsPerUnit; set => m_ReferencePixelsPerUnit = value; }
        public float scaleFactor { get => m_ScaleFactor; set { m_ScaleFactor = Mathf.Max(0.01f, value); Handle(); } }
        public Vector2 referenceResolution { get => m_ReferenceResolution; set { m_ReferenceResolution = value; Handle(); } }
        public ScreenMatchMode screenMatchMode { get => m_ScreenMatchMode; set { m_ScreenMatchMode = value; Handle(); } }
        public float matchWidthOrHeight { get => m_MatchWidthOrHeight; set { m_MatchWidthOrHeight = value; Handle(); } }
        public Unit physicalUnit { get => m_PhysicalUnit; set => m_PhysicalUnit = value; }
        public float fallbackScreenDPI { get => m_FallbackScreenDPI; set => m_FallbackScreenDPI = value; }
        public float defaultSpriteDPI { get => m_DefaultSpriteDPI; set => m_DefaultSpriteDPI = Mathf.Max(1, value); }
        public float dynamicPixelsPerUnit { get => m_DynamicPixelsPerUnit; set => m_DynamicPixelsPerUnit = value; }

        protected override void OnEnable()
        {
            base.OnEnable();
            Handle();
        }

        private void Update() => Handle();

        /// <summary>Applies the scale to the canvas, as the engine does each frame.</summary>
        protected virtual void Handle()
        {
            var canvas = GetComponent<Canvas>();
            if (canvas == null || !canvas.isRootCanvas || canvas.renderMode == RenderMode.WorldSpace) return;
            switch (m_UiScaleMode)
            {
                case ScaleMode.ConstantPixelSize:
                    canvas.scaleFactor = m_ScaleFactor;
                    break;
                case ScaleMode.ScaleWithScreenSize:
                    var w = Screen.width / m_ReferenceResolution.x;
                    var h = Screen.height / m_ReferenceResolution.y;
                    float scale;
                    switch (m_ScreenMatchMode)
                    {
                        case ScreenMatchMode.Expand: scale = Mathf.Min(w, h); break;
                        case ScreenMatchMode.Shrink: scale = Mathf.Max(w, h); break;
                        default:
                            // Interpolated in log space between width and height.
                            var logW = Mathf.Log(w) / Mathf.Log(2);
                            var logH = Mathf.Log(h) / Mathf.Log(2);
                            scale = Mathf.Pow(2, Mathf.Lerp(logW, logH, m_MatchWidthOrHeight));
                            break;
                    }
                    canvas.scaleFactor = scale;
                    break;
                case ScaleMode.ConstantPhysicalSize:
                    var dpi = Screen.dpi > 0 ? Screen.dpi : m_FallbackScreenDPI;
                    float per;
                    switch (m_PhysicalUnit)
                    {
                        case Unit.Centimeters: per = 2.54f; break;
                        case Unit.Millimeters: per = 25.4f; break;
                        case Unit.Inches: per = 1f; break;
                        case Unit.Picas: per = 6f; break;
                        default: per = 72f; break;
                    }
                    canvas.scaleFactor = dpi / per;
                    break;
            }
        }
    }

    /// <summary>Hits the graphics of its canvas whose screen rectangle holds the pointer.</summary>
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        public enum BlockingObjects { None = 0, TwoD = 1, ThreeD = 2, All = 3 }

        [SerializeField] private bool m_IgnoreReversedGraphics = true;
        [SerializeField] private BlockingObjects m_BlockingObjects = BlockingObjects.None;

        public bool ignoreReversedGraphics { get => m_IgnoreReversedGraphics; set => m_IgnoreReversedGraphics = value; }
        public BlockingObjects blockingObjects { get => m_BlockingObjects; set => m_BlockingObjects = value; }

        private Canvas canvas => GetComponent<Canvas>();

        public override int sortOrderPriority =>
            canvas != null && canvas.renderMode == RenderMode.ScreenSpaceOverlay ? canvas.sortingOrder : base.sortOrderPriority;

        public override int renderOrderPriority =>
            canvas != null && canvas.renderMode == RenderMode.ScreenSpaceOverlay ? canvas.rootCanvas.sortingOrder : base.renderOrderPriority;

        public Camera eventCamera =>
            canvas == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera;

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var c = canvas;
            if (c == null) return;
            var cam = eventCamera;
            var graphics = gameObject.GetComponentsInChildren<Graphic>(false);
            var hits = new List<(Graphic g, int depth)>();
            for (var i = 0; i < graphics.Length; i++)
            {
                var g = graphics[i];
                if (!g.raycastTarget || !g.isActiveAndEnabled || g.canvas != c) continue;
                if (!CanvasGroup.AllowsRaycasts(g.gameObject)) continue;
                if (!RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, eventData.position, cam)) continue;
                hits.Add((g, i));
            }
            // Later in the hierarchy is drawn on top: the deepest first.
            foreach (var (g, depth) in hits.OrderByDescending(h => h.depth))
            {
                var distance = cam == null ? 0f : Vector3.Dot(cam.transform.forward, g.transform.position - cam.transform.position);
                if (cam != null && distance < 0) continue;
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = g.gameObject,
                    module = this,
                    distance = distance,
                    screenPosition = eventData.position,
                    displayIndex = c.targetDisplay,
                    index = resultAppendList.Count,
                    depth = depth,
                    sortingLayer = c.sortingLayerID,
                    sortingOrder = c.sortingOrder,
                    worldPosition = g.transform.position,
                    worldNormal = -g.transform.forward
                });
            }
        }
    }
}
