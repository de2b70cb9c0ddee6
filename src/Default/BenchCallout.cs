using System.Linq;
using Default.Data;
using Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Default
{
    /// <summary>
    /// One line of the BenchHelper: the item's name and height. Clicking an interactable callout
    /// shows or hides a bar from the support's base up to the item.
    /// </summary>
    public class BenchCallout : MonoBehaviour
    {
        [SerializeField] private Text _txtName;
        [SerializeField] private Text _txtHeight;
        [SerializeField] private Button _button;
        [SerializeField] private RectTransform _axisY;

        private bool _isAxisShown;
        private float _height;
        private float _scaleFactor = 1f;

        private void Awake()
        {
            _button.onClick.AddListener(() =>
            {
                _isAxisShown = !_isAxisShown;
                SetHeight(_height, _scaleFactor);
            });
        }

        public void Init(ItemBase item)
        {
            _txtName.text = InventoryData.Inventories.First(x => x.id == item.itemData.Id).name[0][LocalizationSettings.SelectedLocale.Identifier.Code];
            _isAxisShown = false;
        }

        /// <summary>
        /// A callout that is not interactable cannot be clicked and hides its bar.
        /// </summary>
        public void SetInteractable(bool value)
        {
            _button.interactable = value;
            if (!value)
            {
                _isAxisShown = false;
                SetHeight(_height, _scaleFactor);
            }
        }

        /// <summary>
        /// Height in metres, shown with two decimals followed by the length unit (string 5005);
        /// the bar is 1000 canvas units per metre, as in the other helpers.
        /// </summary>
        public void SetHeight(float height, float scaleFactor)
        {
            _height = height;
            _scaleFactor = scaleFactor;

            var text = LocalizationSettings.GetLocalizedString(5005);
            _txtHeight.text = height.ToString("0.00") + text;
            _axisY.sizeDelta = new Vector2(_axisY.rect.width, _isAxisShown ? Mathf.Abs(height) * 1000 / scaleFactor : 0);
        }
    }
}
