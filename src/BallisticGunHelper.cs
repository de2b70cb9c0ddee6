/*
 * Draws an on-screen distance readout. SetStartPos places the first axis 0.04 units along a
 * transform's right direction, and SetPos stretches the second axis toward a world position and
 * prints the distance with a localized unit. Start sizes the third axis like the first and hides
 * Helper2.
 */
using Localization;
using UnityEngine;
using UnityEngine.UI;

public class BallisticGunHelper : MonoBehaviour
{
	public BallisticGunRotator Rotator;
	[SerializeField] private RectTransform _axis1;
	[SerializeField] private RectTransform _axis2;
	[SerializeField] private RectTransform _axis3;
	[SerializeField] private Text _txtDistance;
	[SerializeField] private Canvas _canvas;
	public GameObject Helper2;

	private void Start()
	{
		_axis3.sizeDelta = new Vector2(_axis1.rect.width, _axis1.rect.height);
		Helper2.SetActive(false);
	}

	public void SetPos(Vector3 pos)
	{
		var dist = Vector3.Distance(pos, _axis2.position);
		// Bar length is the world distance × 1000 divided by the canvas scale factor, so 0.5 units
		// at scale 2 gives 250.
		_axis2.sizeDelta = new Vector2(_axis2.rect.width, dist * 1000 / _canvas.scaleFactor);
		var unitText = LocalizationSettings.GetLocalizedString(5005);
		_txtDistance.text = dist.ToString("0.00") + unitText;
	}
	
	public void SetStartPos(Transform trans)
	{
		_axis1.position = trans.position + trans.right * 0.04f;
	}
}
