/*
 * Forwards clicks on a back button and an info button as the OnClickBack and OnInfoClick events,
 * and lets callers show or hide the back button and set its caption.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Default
{
    public class BackElmnt : MonoBehaviour
    {
        [SerializeField] private Button _button;
        [SerializeField] private Button _infoButton;
        
        public event Action OnClickBack;
        public event Action OnInfoClick;

        private void Start()
        {
            _button.onClick.AddListener((() =>
            {
                OnClickBack?.Invoke();
            }));
            
            
            _infoButton.onClick.AddListener((() =>
            {
                OnInfoClick?.Invoke();
            }));
        }

        public void SetActiveElmnt(bool value)
        {
            // Only the back button's object is toggled; the info button keeps its current state.
            _button.gameObject.SetActive(value);
        }

        public void SetText(string text)
        {
            // Writes to the first legacy Text component found under the back button.
            _button.GetComponentInChildren<Text>().text = text;
        }
    }
}
