/*
 * Applies a theme TextStyle's font, size and color to the attached TextMeshPro text.
 */
using UnityEngine;
using TMPro;

namespace FlexibleUI.Components
{
	/// <summary>
	/// Reference to Text Style by index.
	/// </summary>
	[RequireComponent(typeof(TextMeshProUGUI))]
	public class StyleText : FlexibleUIBase
	{
		private TextMeshProUGUI _textMeshPro;
		
		[HideInInspector]
		public int tmpStyleId;

		public override void OnSkinUIUpdate()
		{
			base.OnSkinUIUpdate();

			// The style is applied only outside Play mode, so at runtime this method changes
			// nothing.
			if (Application.isPlaying)
				return;

			if (_textMeshPro == null)
				_textMeshPro = GetComponent<TextMeshProUGUI>();
				
			if (_textMeshPro == null)
				return;

			if (uiTheme == null)
				return;

			if (uiTheme.TextStyles == null)
				return;

			// tmpStyleId must index TextStyles. The style's colorId is not checked and is used as
			// an index into Colors.
			if (tmpStyleId > uiTheme.TextStyles.Count - 1)
				return;
			
			if (tmpStyleId < 0)
				return;

			_textMeshPro.font = uiTheme.TextStyles[tmpStyleId].font;
			_textMeshPro.fontSize = uiTheme.TextStyles[tmpStyleId].size;
			_textMeshPro.color = uiTheme.Colors[uiTheme.TextStyles[tmpStyleId].colorId].color;
		}
	}
}
