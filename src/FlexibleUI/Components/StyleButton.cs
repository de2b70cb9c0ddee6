/*
 * Colors up to three optional images of a button from the ButtonStyle chosen by styleId.
 * OnSkinUIUpdate reads the nine normal, hover and active colors from the theme, caches them and
 * paints the normal set. The pointer handlers then switch between the cached sets. Enter shows
 * hover and down shows active. Both exit and up go back to normal, so releasing over the button
 * shows the normal colors, not hover.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace FlexibleUI.Components
{
    /// <summary>
    /// Reference to ButtonStyle by index.
    /// </summary>
	public class StyleButton : FlexibleUIBase, 
		IPointerEnterHandler, 
		IPointerExitHandler, 
		IPointerDownHandler, 
		IPointerUpHandler
	{
		public Image background;
		
		public Image border;
		
		public Image icon;

		[HideInInspector]
		public int styleId;
		
		/// <summary>
		/// The cached colors stay default(Color), all zero, until OnSkinUIUpdate gets past its
		/// checks, so a pointer event before that paints the images with zero alpha.
		/// </summary>
		private Color _backgroundColor;
		
		private Color _borderColor;
		
		private Color _iconColor;
		
		private Color _hoverBackgroundColor;
		
		private Color _hoverBorderColor;

		private Color _hoverIconColor;
		
		private Color _activeBackgroundColor;
		
		private Color _activeBorderColor;
		
		private Color _activeIconColor;


		public override void OnSkinUIUpdate()
		{
			base.OnSkinUIUpdate();
			
			if (uiTheme == null)
				return;
			
			if (uiTheme.ButtonStyles == null)
				return;
			
			// styleId must lie within ButtonStyles. The color ids inside the style are not checked
			// and must be valid indices into Colors.
			if (styleId > uiTheme.ButtonStyles.Count - 1)
				return;
			
			if (styleId < 0)
				return;
			
			_backgroundColor = uiTheme.Colors[uiTheme.ButtonStyles[styleId].backgroundColorId].color;
			_borderColor = uiTheme.Colors[uiTheme.ButtonStyles[styleId].borderColorId].color;
			_iconColor = uiTheme.Colors[uiTheme.ButtonStyles[styleId].iconColorId].color;
			_hoverBackgroundColor = uiTheme.Colors[uiTheme.ButtonStyles[styleId].hoverBackgroundColorId].color;
			_hoverBorderColor = uiTheme.Colors[uiTheme.ButtonStyles[styleId].hoverBorderColorId].color;
			_hoverIconColor = uiTheme.Colors[uiTheme.ButtonStyles[styleId].hoverIconColorId].color;
			_activeBackgroundColor = uiTheme.Colors[uiTheme.ButtonStyles[styleId].activeBackgroundColorId].color;
			_activeBorderColor = uiTheme.Colors[uiTheme.ButtonStyles[styleId].activeBorderColorId].color;
			_activeIconColor = uiTheme.Colors[uiTheme.ButtonStyles[styleId].activeIconColorId].color;
			
			// Each image is optional: Unity's bool conversion skips unassigned or destroyed ones.
			if(background)
				background.color = uiTheme.Colors[uiTheme.ButtonStyles[styleId].backgroundColorId].color;

			if (border)
				border.color = uiTheme.Colors[uiTheme.ButtonStyles[styleId].borderColorId].color;

			if (icon)
				icon.color = uiTheme.Colors[uiTheme.ButtonStyles[styleId].iconColorId].color;
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			SetColors(_hoverBackgroundColor, _hoverBorderColor, _hoverIconColor);
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			SetColors(_backgroundColor, _borderColor, _iconColor);
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			SetColors(_activeBackgroundColor, _activeBorderColor, _activeIconColor);
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			SetColors(_backgroundColor, _borderColor, _iconColor);
		}

		/// <summary>
		/// The in parameters pass the colors by read-only reference.
		/// </summary>
		private void SetColors(in Color backgroundColor, in Color borderColor, in Color iconColor)
		{
			if(background)
				background.color = backgroundColor;

			if (border)
				border.color = borderColor;

			if (icon)
				icon.color = iconColor;
		}
	}
}
