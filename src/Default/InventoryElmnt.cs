/*
 * An inventory list entry that shows an item's localized name and picture. Starting a drag on the
 * entry, not a button click, raises OnClick with the item. An outline glows while the pointer
 * hovers and while a drag lasts. Hover changes are ignored during a drag, so the glow stays until
 * the drag ends.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Default
{
    public class InventoryElmnt : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private Button _button;
        [SerializeField] private Image _imgBackground;
        [SerializeField] private TextMeshProUGUI _txtItemName;
        private Inventory _inventory;
        private Outline _outlineGlow;
        private bool _dragging;

        /// <summary>
        /// Событие нажатия на панель объекта
        /// </summary>
        public event System.Action<Inventory> OnClick;

        private void Start()
        {
            // The Outline is looked up on this object or its children and starts switched off.
            _outlineGlow = GetComponentInChildren<Outline>();
            _outlineGlow.enabled = false;
        }

        public void SetInventory(Inventory item)
        {
            _inventory = item;
            // The first entry of the item's name list is indexed by the code of the selected
            // locale.
            _txtItemName.text = item.name[0][Localization.LocalizationSettings.SelectedLocale.Identifier.Code];
        }

        public void SetColor(Color color)
        {
            _button.image.color = color;
        }

        public void SetSprite(Sprite sprite)
        {
            _imgBackground.sprite = sprite;
        }


        #region EventSystemInterfaces

        /// <summary>
        /// Implementing IDragHandler lets the event system choose this object as the drag target,
        /// so OnBeginDrag and OnEndDrag reach it. The body has nothing to do.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {

        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            // Starting a drag counts as selecting the item.
            OnClick?.Invoke(_inventory);
            _outlineGlow.enabled = true;
            _dragging = true;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            _outlineGlow.enabled = false;
            _dragging = false;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // During a drag, leaving or re-entering does not switch the glow, so it stays on until
            // OnEndDrag.
            if (!_dragging)
            {
                _outlineGlow.enabled = true;
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (!_dragging)
            {
                _outlineGlow.enabled = false;
            }
        }

        #endregion
    }
}
