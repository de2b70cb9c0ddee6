/*
 * Shows the vertical drop from an axis marker. SetStartPos sets the marker's height. Both SetPos
 * overloads stretch the bar by the vertical gap while the point is below the marker, one labelling
 * it with a localized distance and the other with caller text. OnDisable collapses the bar, and
 * OnDestroy destroys the GameObject that SetPos creates.
 */
using Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MechanicSpringHelper : MonoBehaviour
{
	[SerializeField] private RectTransform _axisY;
	[SerializeField] private Text _txtAxisY;
	private Canvas _canvas;
	private GameObject gO;

	private void Start()
	{
		_canvas = GetComponent<Canvas>();
	}

	private void OnDestroy()
	{
		if (gO != null)
		{
			Destroy(gO);
		}
	}

	private void OnDisable()
	{
		_axisY.sizeDelta = new Vector2(_axisY.rect.width, 0);
		_txtAxisY.text = "";
	}
	
	public void SetStartPos(Vector3 pos)
	{
		_axisY.position = new Vector3(_axisY.position.x, pos.y, _axisY.position.z);
	}

	public void SetPos(Vector3 pos)
	{
		var text = LocalizationSettings.GetLocalizedString(5005);
		// A new GameObject is created the first time a position is set and is otherwise unused;
		// it goes with the helper.
		if (gO == null)
		{
			gO = new GameObject();
		}
		if (_axisY.position.y > pos.y)
		{
			var distY = Vector3.Distance(new Vector3(0, pos.y, 0), new Vector3(0, _axisY.position.y, 0));
			// The canvas is fetched in Start, so calls before Start leave the readout unchanged.
			if (_canvas != null)
			{
				_axisY.sizeDelta = new Vector2(_axisY.rect.width, distY * 1000 / _canvas.scaleFactor);
				_txtAxisY.text = distY.ToString("0.00") + text;
			}
		}
	}
	
	public void SetPos(Vector3 pos, string text)
	{
		if (gO == null)
		{
			gO = new GameObject();
		}
		if (_axisY.position.y > pos.y)
		{
			var distY = Vector3.Distance(new Vector3(0, pos.y, 0), new Vector3(0, _axisY.position.y, 0));
			if (_canvas != null)
			{
				_axisY.sizeDelta = new Vector2(_axisY.rect.width, distY * 1000 / _canvas.scaleFactor);
				// Overflow lets longer caller text extend past the label's height.
				_txtAxisY.verticalOverflow = VerticalWrapMode.Overflow;
				_txtAxisY.text = text;
			}
		}
	}
}
