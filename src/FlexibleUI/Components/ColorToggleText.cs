/*
 * Colors a toggle's label from the theme. The label uses the normal color while the toggle is off
 * and the selected color while it is on. SetActive(false) puts the disabled color in place of the
 * normal one. OnSkinUIUpdate checks all three ids against the color count and then applies the
 * active state, and each value change applies the colors again.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace FlexibleUI.Components
{
	/// <summary>
	/// Colored Toggle with a Text object.
	/// </summary>
	[RequireComponent(typeof(Toggle))]
	public class ColorToggleText : FlexibleUIBase
	{
		[SerializeField]
		private Toggle toggle;
		[SerializeField]
		private TextMeshProUGUI text;

		[HideInInspector]
		public int normalColorId;
		[HideInInspector]
		public int selectedColorId;
		[HideInInspector]
		public int disabledColorId;

		private bool _isColorActive = true;

		private Color _normalColor;

		public override void OnSkinUIUpdate()
		{
			base.OnSkinUIUpdate();

			if (text == null)
				return;
			
			if (uiTheme == null)
				return;

			if (normalColorId > uiTheme.Colors.Length - 1)
				return;

			if (selectedColorId > uiTheme.Colors.Length - 1)
				return;

			if (disabledColorId > uiTheme.Colors.Length - 1)
				return;
			
			SetActive(true);
		}

		/// <summary>
		/// OnValueChanged indexes uiTheme.Colors without a null check, so a theme must be assigned
		/// before the toggle changes.
		/// </summary>
		private void OnEnable()
		{
			toggle.onValueChanged.AddListener(OnValueChanged);
		}

		private void OnDisable()
		{
			toggle.onValueChanged.RemoveListener(OnValueChanged);
		}

		private void OnValueChanged(bool value)
		{
			if (_isColorActive == true)
			{
				SetColorToActive();
			}
			else
			{
				SetColorToDisabled();
			}

			if (text != null)
			{
				// When the toggle is on, the selected color is used even if the toggle was set
				// inactive. When it is off, _normalColor gives the normal or the disabled color.
				text.color = value == true ? 
					uiTheme.Colors[selectedColorId].color : 
					_normalColor;
			}
		}

		/// <summary>
		/// Picks the base color from the active flag and applies it at once; a toggle that is on
		/// keeps the selected color, as OnValueChanged gives it.
		/// </summary>
		public void SetActive(bool value)
		{
			_isColorActive = value;

			if (_isColorActive == true)
			{
				SetColorToActive();
			}
			else
			{
				SetColorToDisabled();
			}

			text.color = toggle.isOn ? uiTheme.Colors[selectedColorId].color : _normalColor;
		}

		private void SetColorToDisabled()
		{
			_normalColor = uiTheme.Colors[disabledColorId].color;
		}
		
		private void SetColorToActive()
		{
			_normalColor = uiTheme.Colors[normalColorId].color;
		}
	}
}
