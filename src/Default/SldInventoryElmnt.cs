/*
 * A slider control for one item action. SetSettings sets its range and starting value, and SetText
 * takes the action name in texts[0] and the unit in texts[1]. Each value change goes to OnClick
 * and is shown as the value with one decimal, followed by the unit. When a zCore object is in the
 * scene, the slider also gets a box collider and a CanvasColliderAdjuster.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Default
{
    public class SldInventoryElmnt : MonoBehaviour
    {
        [SerializeField] private Slider _slider;
        [SerializeField] private TextMeshProUGUI _txtActionName;
        [SerializeField] private TextMeshProUGUI _txtMeasure;

        private string[] _actionNames;

        public event Action<float> OnClick;

        private void Start()
        {
            _slider.onValueChanged.AddListener((value) =>
            {
                if (OnClick != null)
                {
                    OnClick.Invoke(value);
                    // The text is refreshed only while someone listens. For value 2.34 and unit
                    // "cm" it reads "2.3 cm".
                    _txtMeasure.text = $"{_slider.value.ToString("0.0")} {_actionNames[1]}";
                }
            });

            if (GameObject.Find("zCore") != null)
            {
                gameObject.AddComponent<BoxCollider>();
                BoxCollider boxCollider = gameObject.GetComponent<BoxCollider>();
                boxCollider.size = new Vector3(boxCollider.size.x, boxCollider.size.y, -0.5f);
                gameObject.AddComponent<CanvasColliderAdjuster>();
            }
        }

        public void SetSettings(SliderSettings settings)
        {
            _slider.minValue = settings.Min;
            _slider.maxValue = settings.Max;
            _slider.value = settings.Value;
        }

        public void SetText(string[] texts)
        {
            _actionNames = texts;

            _txtActionName.text = _actionNames[0];
            _txtMeasure.text = $"{_slider.value.ToString("0.0")} {_actionNames[1]}";
        }
    }
}
