/*
 * Switches the post-processing volume and the camera's post-processing flag together, following
 * the stored AppData setting. They are set once at Start and again on each
 * SettingsView.OnPPChanged until the object is destroyed.
 */
using UI.Views;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using Volume = UnityEngine.Rendering.Volume;

public class PostProccessingSettings : MonoBehaviour
{
    [SerializeField] private UniversalAdditionalCameraData universalAdditionalCameraData;
    [SerializeField] private Volume volume;

    // Start is called before the first frame update
    private void Start()
    {
        SetPP();
        // The handler is registered on a static event and removed in OnDestroy, so a destroyed
        // object receives no further calls.
        SettingsView.OnPPChanged += SetPP;
    }

    private void SetPP()
    {
        volume.enabled = Data.AppData.PostProcessing.BoolValue;
        universalAdditionalCameraData.renderPostProcessing = Data.AppData.PostProcessing.BoolValue;
    }

    private void OnDestroy()
    {
        SettingsView.OnPPChanged -= SetPP;
    }
}
