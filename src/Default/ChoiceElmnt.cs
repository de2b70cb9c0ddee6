/*
 * One menu choice button that reports its id through OnClickChoice and shows an underline while
 * the pointer hovers over it.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Default
{
    public class ChoiceElmnt : MonoBehaviour
    {
        [SerializeField] private Button _button;
        [SerializeField] private GameObject _line;

        private int _idElmnt;

        public event Action<int> OnClickChoice;

        private void Start()
        {
            EventTrigger eventTrigger = _button.gameObject.GetEventTrigger();
            // Pointer enter and exit toggle the line independently of the button's click.
            eventTrigger.AddEventListener(EventTriggerType.PointerEnter, ((b) => SetActiveLine(true)));
            eventTrigger.AddEventListener(EventTriggerType.PointerExit, ((b) => SetActiveLine(false)));
            
            _button.onClick.AddListener((() => OnClickChoice?.Invoke(_idElmnt))); 
            
            // Invoking the click here raises OnClickChoice once at start with the id set by SetID,
            // so SetID must be called before Start.
            _button.onClick.Invoke();
        }

        public void SetText(string text)
        {
            _button.GetComponentInChildren<Text>().text = text;
        }

        public void SetID(int idElmnt)
        {
            _idElmnt = idElmnt;
        }

        public void SetActiveLine(bool value)
        {
            _line.SetActive(value);
        }
    }
}
