/*
 * Shows a vertical distance readout. SetStartPos moves the axis marker to a point's height, SetPos
 * stretches the bar by the vertical gap to a new point, and SetDistText shows a given distance
 * with the bar collapsed. OnDisable resets both, and txtAxisY exposes the label.
 */
using Localization;
using UnityEngine;
using UnityEngine.UI;

public class KinematicSphereSupportHelper : MonoBehaviour
{
	[SerializeField] private RectTransform _axisY;
	[SerializeField] private Text _txtAxisY;
	private Canvas _canvas;

	public Text txtAxisY
	{
		get => _txtAxisY;
		set => _txtAxisY = value;
	}

	private void Awake()
	{
		_canvas = GetComponent<Canvas>();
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
		// Only y counts, so an axis at 1.2 and a point at 0.7 give a bar labelled 0.50.
		var distY = Vector3.Distance(new Vector3(0, pos.y, 0), new Vector3(0, _axisY.position.y, 0));
		_axisY.sizeDelta = new Vector2(_axisY.rect.width, distY * 1000 / _canvas.scaleFactor);
		_txtAxisY.text = distY.ToString("0.00")+text;
	}

	public void SetDistText(float dist)
	{
		var text = LocalizationSettings.GetLocalizedString(5005);
		_axisY.sizeDelta = new Vector2(_axisY.rect.width, 0);
		_txtAxisY.text = dist.ToString("0.00")+text;
	}
}
