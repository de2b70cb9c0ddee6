/*
 * Wraps one button so that a click raises the argument-less OnClick. SetText writes to the legacy
 * UI Text found among the button's children.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Default
{
    public class CheckExperimentElmnt : MonoBehaviour
    {
        [SerializeField] private Button _button;
        
        public event Action OnClick;

        private void Start()
        {
            _button.onClick.AddListener(() => { OnClick?.Invoke(); });
        }

        public void SetText(string text)
        {
            _button.GetComponentInChildren<Text>().text = text;
        }
    }
}
