/*
 * A toggle for one item action. Constructor sets its starting state and passes value changes on to
 * OnClick. The caption shows texts[0] when the toggle is off and texts[1] when it is on.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Default
{
    public class TglInventoryElmnt : MonoBehaviour
    {
        [SerializeField] private Toggle _toggle;
        [SerializeField] private TextMeshProUGUI _text;

        private string[] _texts;

        public event Action<bool> OnClick;

        public void Constructor(bool state)
        {
            _toggle.isOn = state;
            _toggle.onValueChanged.AddListener((value) =>
            {
                if (OnClick != null)
                {
                    OnClick.Invoke(value);
                    // The caption changes only while OnClick has a listener.
                    _text.text = !_toggle.isOn ? _texts[0] : _texts[1] ;
                }
            });
        }

        public void SetText(string[] texts)
        {
            _texts = texts;

            _text.text = !_toggle.isOn ? texts[0] : texts[1];
        }
    }
}
