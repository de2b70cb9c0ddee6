/*
 * A side panel that lists the inventory. InitPanel creates one entry per item under the scroll
 * content. A drag on an entry raises OnClickElmnt and paints that entry in the select colour,
 * while the previous entry goes back to the source colour. The nested ManageSettings slides the
 * panel out by its own width, or back to zero, and turns the arrow image. Its button toggles the
 * panel, Tab only collapses it, and Hide always leaves it collapsed.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Default
{
    public class InventoryPanel : View
    {
        [SerializeField] private ManageSettings _settings;
        /// <summary>
        /// Префаб элемента инвентаря
        /// </summary>
        [SerializeField] private GameObject _prefInventoryElmnt;
        [SerializeField] private Color _source;
        [SerializeField] private Color _select;
        private string _pathItems = "ImgItems/sprt_btn_inv_";
        /// <summary>
        /// Keyed like the data passed to InitPanel. SelectElmnt looks entries up by item id, so
        /// those keys must equal the items' ids or the dictionary indexer throws.
        /// </summary>
        private Dictionary<int, InventoryElmnt> _inventoryElmnts;
        /// <summary>
        /// -1 means no entry is highlighted yet.
        /// </summary>
        private int _currentElmntId = -1;

        public event Action<Inventory> OnClickElmnt;

        private void Start()
        {
            // Constructor must run before the button can toggle, because it caches the root
            // transform and the width the slide uses.
            _settings.Constructor();
            _settings.btnShowHide.onClick.AddListener(ShowHidePanel);
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Tab))
            {
                HidePanel();
            }
        }

        /// <summary>
        /// Метод для иниициализации данных в панели
        /// </summary>
        /// <param name="data"></param>
        public void InitPanel(Dictionary<int, Inventory> data)
        {
            _inventoryElmnts = new Dictionary<int, InventoryElmnt>();
            foreach (var inventoryItem in data)
            {
                InventoryElmnt elmdInventoryItem = GameObject.Instantiate(_prefInventoryElmnt, _settings.scrollRect.content, false)
                                            .GetComponent<InventoryElmnt>();
                elmdInventoryItem.SetInventory(inventoryItem.Value);
                elmdInventoryItem.SetColor(_source);

                // The path is the prefix followed by the id as formatted by ToInventoryNameId.
                // Resources.Load returns null when no sprite is at that path.
                Sprite sprt = Resources.Load<Sprite>($"{_pathItems}{ConvertIntToStringFormat.ToInventoryNameId(inventoryItem.Value.id)}");
                elmdInventoryItem.SetSprite(sprt);
                elmdInventoryItem.OnClick += Elmnt_OnClick;
                _inventoryElmnts.Add(inventoryItem.Key, elmdInventoryItem);
            }
        }

        private void Elmnt_OnClick(Inventory item)
        {
            OnClickElmnt?.Invoke(item);
            SelectElmnt(item.id);
        }

        private void SelectElmnt(int elmntId)
        {
            if (_currentElmntId != -1)
            {
                _inventoryElmnts[_currentElmntId].SetColor(_source);
            }
            _inventoryElmnts[elmntId].SetColor(_select);
            _currentElmntId = elmntId;
        }

        private void ShowHidePanel()
        {
            _settings.ShowHidePanel();
        }

        private void HidePanel()
        {
            // statePanel true means the panel is already collapsed, so Tab can only close it,
            // never open it.
            if (_settings.statePanel) return;

            _settings.ShowHidePanel();
        }

        public override void Hide()
        {
            base.Hide();
            // Setting the flag to false before the toggle means the toggle always ends collapsed,
            // whatever the state was before.
            _settings.statePanel = false;
            _settings.ShowHidePanel();
        }

        [Serializable]
        public class ManageSettings
        {
            public GameObject root;
            public ScrollRect scrollRect;
            public Button btnShowHide;
            public Image imgShowHide;
            public bool statePanel; // true - hide, false - open
            private const float DampTime = 0.5f;
            private RectTransform rootTransform;
            /// <summary>
            /// The root's width, read once in Constructor. A width of 300 slides the collapsed
            /// panel to x = -300.
            /// </summary>
            private float maxPos;

            public void Constructor()
            {
                rootTransform = root.transform as RectTransform;

                if (rootTransform != null)
                {
                    maxPos = rootTransform.rect.width;
                }
            }

            public void ShowHidePanel()
            {
                statePanel = !statePanel;
                var posValue = statePanel ? -maxPos : 0;

                // The arrow turns to 0 degrees on Y when collapsed and to -180 when open, and
                // keeps its X and Z.
                if (statePanel)
                {
                    Vector3 local = imgShowHide.transform.localEulerAngles;
                    imgShowHide.transform.DOLocalRotate(new Vector3(local.x, 0, local.z), DampTime);
                }
                else
                {
                    Vector3 local = imgShowHide.transform.localEulerAngles;
                    imgShowHide.transform.DOLocalRotate(new Vector3(local.x, -180, local.z), DampTime);
                }

                // Only X is animated and Y keeps its current anchored value. Both tweens last
                // DampTime, 0.5 s.
                rootTransform.DOAnchorPos(new Vector2(posValue, rootTransform.anchoredPosition.y), DampTime).SetEase(Ease.OutQuart);
            }
        }
    }
}
