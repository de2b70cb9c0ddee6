/*
 * Tints the attached Image with the theme color at elementId whenever the skin is updated.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FlexibleUI.Components
{
    [RequireComponent(typeof(Image))]
    public class ColorTargetImage : FlexibleUIBase
    {
        [SerializeField]
        private Image m_Image;
        
        
        public override void OnSkinUIUpdate()
        {
            base.OnSkinUIUpdate();
            
            // The Image is found lazily. With no Image, no theme, or an id past the last color,
            // nothing is changed. With three colors, ids 0 to 2 are applied.
            if(m_Image == null)
                m_Image = GetComponent<Image>();
            
            if (m_Image == null)
                return;
            
            if (uiTheme == null)
                return;

            if (elementId > uiTheme.Colors.Length - 1)
                return;
            
            m_Image.color = uiTheme.Colors[elementId].color;
        }
    }
}
