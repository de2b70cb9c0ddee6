/*
 * Builds a pop-up of controls for one item's inventory actions. Activate asks the item for its
 * actions, puts a single reused container under the given parent, clears the previous controls and
 * creates a button, slider or toggle for each action. Each control passes its input to the
 * action's delegate. Buttons also close the pop-up through Deactivate, which hides the view,
 * destroys the controls and raises OnDeactivatePanel. IsShowingActions tells callers whether the
 * pop-up is open.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Event = System.Action;

namespace Default
{
    public class InventoryActPanel : View
    {
        [SerializeField] private GameObject _prefBtnInventoryElmnt;
        [SerializeField] private GameObject _prefSldInventoryElmnt;
        [SerializeField] private GameObject _prefTglInventoryElmnt;
        [SerializeField] private GameObject _containerPrefab;
        /// <summary>
        /// Created from _containerPrefab on the first Activate, then moved to the new parent on
        /// later calls. Code in this class does not destroy it.
        /// </summary>
        private Transform _container;
        /// <summary>
        /// The current pop-up's controls, kept in one list per kind so that DestroyElmnts can
        /// remove them.
        /// </summary>
        private List<BtnInventoryElmnt> _buttons = new List<BtnInventoryElmnt>();
        private List<SldInventoryElmnt> _sliders = new List<SldInventoryElmnt>();
        private List<TglInventoryElmnt> _toggles = new List<TglInventoryElmnt>();
        private float _angle = 360f;
        private float _distance = 200f;
        [SerializeField] private Canvas _canvas;
        private bool _isShowingActions;
        /// <summary>
        /// The item whose actions were shown last. Activate sets it and Deactivate does not clear
        /// it.
        /// </summary>
        public ItemBase currentItem;

        public bool IsShowingActions => _isShowingActions;
        public Transform Container => _container;

        public event Event OnDeactivatePanel;

        public void Activate(ItemBase item, Transform parent)
        {
            // The enumeration is copied to an array so the length check and the indexing below
            // work on one fixed set.
            IItemAction[] actions = item.GetInventoryActions().ToArray();

            // An item with no actions leaves the panel, the current item and any open controls as
            // they were.
            if (actions.Length == 0)
            {
                return;
            }

            _isShowingActions = true;

            currentItem = item;
            if (_container == null)
            {
                _container = GameObject.Instantiate(_containerPrefab).transform;
            }
            // Passing false keeps the container's local layout relative to the new parent instead
            // of its old world position.
            _container.SetParent(parent, false);
            // The previous item's controls are removed before the new ones are made.
            DestroyElmnts();
            Show();
            _buttons = new List<BtnInventoryElmnt>();
            _sliders = new List<SldInventoryElmnt>();
            _toggles = new List<TglInventoryElmnt>();

            float radian = _angle * Mathf.Deg2Rad;

            for (int i = 1; i < actions.Length + 1; i++)
            {
                float x = Mathf.Cos(radian / actions.Length * i) * _distance; // Умножаем на Radius для регулирования
                float y = Mathf.Sin(radian / actions.Length * i) * _distance;

                Vector3 position = new Vector3(x, y, 0);

                // Actions of any other type get no control.
                switch (actions[i - 1].Type)
                {
                    case EInventoryActionType.Button: CreateButton(actions[i - 1]); break;
                    case EInventoryActionType.Slider: CreateSlider(actions[i - 1]); break;
                    case EInventoryActionType.Toggle: CreateToggle(actions[i - 1]); break;
                    default: break;
                }
            }
        }

        public void Deactivate()
        {
            _isShowingActions = false;

            Hide();
            DestroyElmnts();
            // Raised on every close, whether it comes from a button press or from an outside call.
            OnDeactivatePanel?.Invoke();
        }

        private void CreateButton(IItemAction button)
        {
            BtnInventoryElmnt btn = GameObject.Instantiate(_prefBtnInventoryElmnt, _container).GetComponent<BtnInventoryElmnt>();
            btn.SetText(button.Button.ActionName);
            // Because of the subscription order, the action runs before Deactivate closes the
            // pop-up and destroys this button.
            btn.OnClick += button.Button.Action;
            btn.OnClick += Deactivate;

            _buttons.Add(btn);
        }

        private void CreateSlider(IItemAction slider)
        {
            SldInventoryElmnt sld = GameObject.Instantiate(_prefSldInventoryElmnt, _container).GetComponent<SldInventoryElmnt>();
            sld.SetSettings(slider.Slider.Settings);
            sld.SetText(slider.Slider.ActionName);
            // Unlike buttons, sliders and toggles leave the pop-up open, so several values can be
            // changed in one opening.
            sld.OnClick += slider.Slider.Action;

            _sliders.Add(sld);
        }

        private void CreateToggle(IItemAction toggle)
        {
            TglInventoryElmnt tgl = GameObject.Instantiate(_prefTglInventoryElmnt, _container).GetComponent<TglInventoryElmnt>();
            tgl.Constructor(toggle.Toggle.State);
            tgl.SetText(toggle.Toggle.ActionName);
            tgl.OnClick += toggle.Toggle.Action;

            _toggles.Add(tgl);
        }

        private void DestroyElmnts()
        {
            // Unity's Destroy takes effect at the end of the frame, so the objects still exist
            // until then. The lists are cleared at once so they hold no references to them.
            if (_buttons.Count > 0)
            {
                foreach (var button in _buttons)
                {
                    GameObject.Destroy(button.gameObject);
                }
            }
            _buttons.Clear();

            if (_sliders.Count > 0)
            {
                foreach (var slider in _sliders)
                {
                    GameObject.Destroy(slider.gameObject);
                }
            }
            _sliders.Clear();

            if (_toggles.Count > 0)
            {
                foreach (var toggle in _toggles)
                {
                    GameObject.Destroy(toggle.gameObject);
                }
            }
            _toggles.Clear();
        }
    }
}
