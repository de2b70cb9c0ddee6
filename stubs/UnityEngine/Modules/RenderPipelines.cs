// Stand-in for the engine's render-pipeline settings (UnityEngine.Rendering and
// UnityEngine.Rendering.Universal): the post-processing Volume with its profile and components,
// and the pipeline's per-camera data. Settings are kept; nothing is rendered.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering
{
    // A setting of a volume component that is only applied when overridden.
    [Serializable]
    public class VolumeParameter<T>
    {
        [SerializeField] private bool m_OverrideState;
        [SerializeField] private T m_Value;

        public VolumeParameter() { }
        public VolumeParameter(T value, bool overrideState = false)
        {
            m_Value = value;
            m_OverrideState = overrideState;
        }

        public bool overrideState { get => m_OverrideState; set => m_OverrideState = value; }
        public T value { get => m_Value; set => m_Value = value; }
        public void Override(T x)
        {
            m_OverrideState = true;
            m_Value = x;
        }

        public static implicit operator T(VolumeParameter<T> prop) => prop.m_Value;
    }

    public class VolumeComponent : ScriptableObject
    {
        public bool active = true;
        public string displayName { get; protected set; } = "";

        public virtual void SetAllOverridesTo(bool state)
        {
            foreach (var f in GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public))
            {
                var p = f.GetValue(this);
                p?.GetType().GetProperty("overrideState")?.SetValue(p, state);
            }
        }
    }

    public sealed class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();
        public bool isDirty = true;

        public T Add<T>(bool overrides = false) where T : VolumeComponent => (T)Add(typeof(T), overrides);

        public VolumeComponent Add(Type type, bool overrides = false)
        {
            if (Has(type)) throw new InvalidOperationException("Component already exists in the volume");
            var c = (VolumeComponent)ScriptableObject.CreateInstance(type);
            c.SetAllOverridesTo(overrides);
            components.Add(c);
            isDirty = true;
            return c;
        }

        public void Remove<T>() where T : VolumeComponent => Remove(typeof(T));
        public void Remove(Type type)
        {
            components.RemoveAll(c => c != null && c.GetType() == type);
            isDirty = true;
        }

        public bool Has<T>() where T : VolumeComponent => Has(typeof(T));
        public bool Has(Type type) => components.Any(c => c != null && c.GetType() == type);

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            component = components.OfType<T>().FirstOrDefault();
            return component != null;
        }

        public bool TryGet<T>(Type type, out T component) where T : VolumeComponent
        {
            component = components.FirstOrDefault(c => c != null && c.GetType() == type) as T;
            return component != null;
        }

        public void Reset() => isDirty = true;
    }

    public class Volume : MonoBehaviour
    {
        public bool isGlobal = true;
        public float priority;
        public float blendDistance;
        public float weight = 1f;
        public VolumeProfile sharedProfile;
        [NonSerialized] private VolumeProfile _instance;

        /// <summary>This volume's own copy of its shared profile, made on first read.</summary>
        public VolumeProfile profile
        {
            get
            {
                if (_instance == null)
                {
                    _instance = sharedProfile != null ? Instantiate(sharedProfile) : ScriptableObject.CreateInstance<VolumeProfile>();
                    _instance.components = _instance.components.Select(c => c != null ? Instantiate(c) : null).ToList();
                }
                return _instance;
            }
            set => _instance = value;
        }

        public bool HasInstantiatedProfile() => _instance != null;
    }
}

namespace UnityEngine.Rendering.Universal
{
    public enum CameraRenderType { Base, Overlay }
    public enum AntialiasingMode { None, FastApproximateAntialiasing, SubpixelMorphologicalAntiAliasing }
    public enum AntialiasingQuality { Low, Medium, High }
    public enum CameraOverrideOption { Off, On, UsePipelineSettings }

    [DisallowMultipleComponent]
    public class UniversalAdditionalCameraData : MonoBehaviour
    {
        public bool renderPostProcessing;
        public bool renderShadows = true;
        public CameraRenderType renderType;
        public AntialiasingMode antialiasing;
        public AntialiasingQuality antialiasingQuality = AntialiasingQuality.High;
        public bool stopNaN;
        public bool dithering;
        public LayerMask volumeLayerMask = 1;
        public Transform volumeTrigger;
        public CameraOverrideOption requiresDepthOption = CameraOverrideOption.UsePipelineSettings;
        public CameraOverrideOption requiresColorOption = CameraOverrideOption.UsePipelineSettings;
        public List<Camera> cameraStack = new List<Camera>();

        public bool requiresDepthTexture
        {
            get => requiresDepthOption == CameraOverrideOption.On;
            set => requiresDepthOption = value ? CameraOverrideOption.On : CameraOverrideOption.Off;
        }

        public bool requiresColorTexture
        {
            get => requiresColorOption == CameraOverrideOption.On;
            set => requiresColorOption = value ? CameraOverrideOption.On : CameraOverrideOption.Off;
        }
    }
}
