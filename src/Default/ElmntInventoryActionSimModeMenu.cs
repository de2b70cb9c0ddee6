/*
 * A button bound to one item. After Constructor stores the item and subscribes the button, each
 * click raises OnClick with that item and the button's transform, in the order
 * InventoryActPanel.Activate takes an item and a parent.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Default
{
    public class ElmntInventoryActionSimModeMenu : MonoBehaviour
    {
        [SerializeField] public Button _button;
        private ItemBase _inventory;

        /// <summary>
        /// Событие нажатия на кнопку с объектом
        /// </summary>
        public event Action<ItemBase, Transform> OnClick;

        public void Constructor(ItemBase inventory)
        {
            _inventory = inventory;
            _button.onClick.AddListener(() =>
            {
                OnClick?.Invoke(_inventory, _button.transform);
            });
        }

        public void SetActive(bool value)
        {
            _button.gameObject.SetActive(value);
        }
    }
}
