// Stand-in for the engine's Canvas and CanvasGroup (namespace UnityEngine). A canvas keeps its
// scale factor and render mode; a canvas group keeps alpha, interactable and blocksRaycasts, and
// the UI controls and the event system consult the groups above them.
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        /// <summary>Screen pixels per canvas unit.</summary>
        public float scaleFactor = 1f;
        public Camera worldCamera;
        public RenderMode renderMode;
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public sealed class CanvasGroup : Behaviour
    {
        private float opacity = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;

        public float alpha
        {
            get => opacity;
            set => opacity = Mathf.Clamp01(value);
        }

        /// <summary>Whether the groups from go up the parents let the controls on go be used.</summary>
        internal static bool AllowInteraction(GameObject go)
        {
            for (var t = go != null ? go.transform : null; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group == null || !group.enabled) continue;
                if (!group.interactable) return false;
            }
            return true;
        }
    }
}
