/*
 * Shows the horizontal and vertical distances from two axis markers to a tracked point, each as a
 * stretched bar and a localized label. OnDisable collapses both bars and clears the labels. The
 * canvas is taken from the same object in Start.
 */
using Localization;
using UnityEngine;
using UnityEngine.UI;

public class CurvedTrenchHelper : MonoBehaviour
{
	[SerializeField] private RectTransform _axisX;
	[SerializeField] private RectTransform _axisY;
	[SerializeField] private Text _txtAxisX;
	[SerializeField] private Text _txtAxisY;
	private Canvas _canvas;

	private void Start()
	{
		_canvas = GetComponent<Canvas>();
	}
	
	private void OnDisable()
	{
		_axisX.sizeDelta = new Vector2(_axisX.rect.width, 0);
		_axisY.sizeDelta = new Vector2(_axisY.rect.width, 0);
		_txtAxisX.text = _txtAxisY.text = "";
	}

	public void SetPos(Vector3 pos)
	{
		// The readout updates only while the point is below the vertical marker; above it, the
		// last values stay.
		if (_axisY.position.y > pos.y)
		{
			var text = LocalizationSettings.GetLocalizedString(5005);
			var distX = Vector3.Distance(new Vector3(pos.x, 0, 0), new Vector3(_axisX.position.x, 0, 0));
			_axisX.sizeDelta = new Vector2(_axisX.rect.width, distX * 1000 / _canvas.scaleFactor);
			_txtAxisX.text = distX.ToString("0.00") + text;

			var distY = Vector3.Distance(new Vector3(0, pos.y, 0), new Vector3(0, _axisY.position.y, 0));
			// The vertical bar adds 0.04 before scaling, but its label shows the plain distance.
			_axisY.sizeDelta = new Vector2(_axisY.rect.width, (distY + 0.04f) * 1000 / _canvas.scaleFactor);
			_txtAxisY.text = distY.ToString("0.00") + text;
		}
	}
}
