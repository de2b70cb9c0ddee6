using System.Collections.Generic;
using UnityEngine;

namespace Default
{
    /// <summary>
    /// Height readout beside a support while the simulation runs: one callout per item, the
    /// support first, each showing the item's name and its height above the support's base
    /// (pivot 0, where it stands on the table), refreshed every frame as the items move.
    /// </summary>
    public class BenchHelper : MonoBehaviour
    {
        [SerializeField] private GameObject _prefabCallout;
        [SerializeField] private RectTransform _container;

        private readonly List<BenchCallout> _callouts = new List<BenchCallout>();
        private ItemBase[] _items = new ItemBase[0];
        private Canvas _canvas;

        /// <summary>
        /// In the order of the items given to Init; index 0 is the support itself.
        /// </summary>
        public List<BenchCallout> Callouts => _callouts;

        private void Awake()
        {
            _canvas = GetComponent<Canvas>();
        }

        private void Update()
        {
            Refresh();
        }

        /// <summary>
        /// Replaces the callouts with one per item; items[0] is the support the heights are
        /// measured from.
        /// </summary>
        public void Init(ItemBase[] items)
        {
            Deactivate();
            _items = items;

            foreach (var item in items)
            {
                BenchCallout callout = GameObject.Instantiate(_prefabCallout, _container, false).GetComponent<BenchCallout>();
                callout.Init(item);
                _callouts.Add(callout);
            }

            Refresh();
        }

        /// <summary>
        /// Moves the readout to the other side of the support by mirroring its local x.
        /// </summary>
        public void SwapSide()
        {
            Vector3 position = transform.localPosition;
            position.x = -position.x;
            transform.localPosition = position;
        }

        /// <summary>
        /// Removes every callout and forgets the items, so nothing is refreshed until the next
        /// Init.
        /// </summary>
        public void Deactivate()
        {
            foreach (var callout in _callouts)
            {
                GameObject.Destroy(callout.gameObject);
            }
            _callouts.Clear();
            _items = new ItemBase[0];
        }

        private void Refresh()
        {
            float baseY = _items[0].itemData.Pivots[0].position.y;

            for (int i = 0; i < _items.Length; i++)
            {
                float height = i == 0 ? 0f : _items[i].itemData.Transform.position.y - baseY;
                _callouts[i].SetHeight(height, _canvas.scaleFactor);
            }
        }
    }
}
