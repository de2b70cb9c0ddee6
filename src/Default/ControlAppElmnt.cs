/*
 * Button that reports which EControlApp action it stands for: SetType stores the value, and each
 * click raises OnClick with whatever value is stored at click time.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Default
{
    public class ControlAppElmnt : MonoBehaviour
    {
        [SerializeField] private Button _button;

        private EControlApp _controlApp;

        public event Action<EControlApp> OnClick;

        private void Start()
        {
            _button.onClick.AddListener(() => { OnClick?.Invoke(_controlApp); });
        }

        public void SetType(EControlApp controlApp)
        {
            _controlApp = controlApp;
        }

        public void SetText(string text)
        {
            // Looks for a TextMeshProUGUI under the button, not a legacy Text.
            _button.GetComponentInChildren<TextMeshProUGUI>().text = text;
        }
    }
}
