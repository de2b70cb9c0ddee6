/*
 * A mode button that reports its launch mode. SetType stores the mode, and each click raises
 * OnClick with the mode stored at the time of the click. SetInteractable turns the button on or
 * off and paints it the matching colour, and SetColor then leaves a disabled button's colour
 * alone.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Default
{
    public class LaunchItemElmnt : MonoBehaviour
    {
        [SerializeField] private Button _button;
        [SerializeField] private Image _imgBackground;

        private EInventoryLaunchMode _eItemLaunchMode;
        public event Action<EInventoryLaunchMode> OnClick;

        private void Start()
        {
            _button.onClick.AddListener(() =>
            {
                OnClick?.Invoke(_eItemLaunchMode);
            });
        }

        public void SetType(EInventoryLaunchMode eItemLaunchMode)
        {
            _eItemLaunchMode = eItemLaunchMode;
        }

        /// <summary>
        /// Метод для установки цвета кнопки
        /// </summary>
        public void SetColor(Color color)
        {
            // A disabled button keeps the inactive colour that SetInteractable gave it.
            if (_button.interactable)
            {
                _button.image.color = color;
            }
        }

        public void SetSprite(Sprite sprite)
        {
            _imgBackground.sprite = sprite;
        }

        public void SetInteractable(bool value, Color colorActive, Color colorInActive)
        {
            _button.interactable = value;

            if (value)
            {
                _button.image.color = colorActive;
            }
            else
            {
                _button.image.color = colorInActive;
            }
        }
    }
}
