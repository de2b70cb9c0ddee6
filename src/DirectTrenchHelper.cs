/*
 * Shows a straight-line distance readout. SetStartPos puts the first axis 0.04 units along a
 * transform's right direction, and SetPos stretches the second axis to a world position and labels
 * it with a localized unit. Start copies the first axis size to the third.
 */
using Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DirectTrenchHelper : MonoBehaviour
{
    [SerializeField] private RectTransform _axis1;
    [SerializeField] private RectTransform _axis2;
    [SerializeField] private RectTransform _axis3;
    [SerializeField] private Text _txtDistance;
    [SerializeField] private Canvas _canvas;

    private void Start()
    {
        _axis3.sizeDelta = new Vector2(_axis1.rect.width, _axis1.rect.height);
    }

    public void SetPos(Vector3 pos)
    {
        var text = LocalizationSettings.GetLocalizedString(5005);
        var dist = Vector3.Distance(pos, _axis2.position);
        // World distance × 1000 over the canvas scale factor gives the bar length in canvas units.
        _axis2.sizeDelta = new Vector2(_axis2.rect.width, dist * 1000 / _canvas.scaleFactor);
        _txtDistance.text = dist.ToString("0.00")+text;
    }

    public void SetStartPos(Transform trans)
    {
        _axis1.position = trans.position + trans.right * 0.04f;
    }
}
