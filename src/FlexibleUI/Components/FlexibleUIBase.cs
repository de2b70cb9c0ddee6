/*
 * Base of the themed UI components: the theme and the element id they read their look from.
 * The theme is applied once when the component wakes; OnSkinUIUpdate applies it again on demand.
 */
using FlexibleUI.ScriptableObjects;
using UnityEngine;

namespace FlexibleUI.Components
{
    public class FlexibleUIBase : MonoBehaviour
    {
        public UITheme uiTheme;

        /// <summary>
        /// Index of the theme entry (a color, for most components) this element uses.
        /// </summary>
        [HideInInspector]
        public int elementId;

        protected virtual void Awake()
        {
            OnSkinUIUpdate();
        }

        /// <summary>
        /// Applies the theme; each component overrides this to set its own colors or style.
        /// </summary>
        public virtual void OnSkinUIUpdate()
        {
        }
    }
}
