/*
 * A button for the inventory action pop-up: it shows a caption set through SetText and passes each
 * click of its button on to OnClick subscribers.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Event = System.Action;

namespace Default
{
    public class BtnInventoryElmnt : MonoBehaviour
    {
        [SerializeField] private Button _button;
        [SerializeField] private TextMeshProUGUI _text;

        public event Event OnClick;

        private void Start()
        {
            _button.onClick.AddListener(() =>
            {
                OnClick?.Invoke();
            });
        }

        public void SetText(string text)
        {
            _text.text = text;
        }
    }
}
