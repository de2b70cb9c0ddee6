// Stand-in for the render pipeline's scene components (UnityEngine.Rendering and
// UnityEngine.Rendering.Universal): a post-processing volume that is switched on and off, and the
// camera's pipeline settings. Settings are kept; nothing is rendered.
namespace UnityEngine.Rendering
{
    /// <summary>A post-processing volume; it applies while enabled.</summary>
    public class Volume : MonoBehaviour
    {
    }
}

namespace UnityEngine.Rendering.Universal
{
    [DisallowMultipleComponent]
    public class UniversalAdditionalCameraData : MonoBehaviour
    {
        public bool renderPostProcessing;
    }
}
