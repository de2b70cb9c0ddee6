/*
 * Mirrors the rendered image left to right when flipHorizontal is set, by negating x in the
 * projection each frame and inverting face culling only while this camera renders.
 */
using UnityEngine;
using UnityEngine.Rendering;

[RequireComponent(typeof(Camera))]
[UnityEngine.ExecuteInEditMode()]
public class MirrorFlipCamera : MonoBehaviour
{

    Camera camera;

    public bool flipHorizontal = false;


    void Awake()
    {
        camera = GetComponent<Camera>();
    }

    void OnPreCull()
    {
        // Resetting first keeps the flip from compounding on every frame.
        camera.ResetWorldToCameraMatrix();
        camera.ResetProjectionMatrix();
        Vector3 scale = new Vector3(flipHorizontal ? -1 : 1, 1, 1);
        camera.projectionMatrix = camera.projectionMatrix * Matrix4x4.Scale(scale);
    }

    void OnPreRender()
    {
        GL.invertCulling = flipHorizontal;
    }

    void OnPostRender()
    {
        GL.invertCulling = false;
    }
}
