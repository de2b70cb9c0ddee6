/*
 * Feeds a bench helper with this support and its children while simulation runs, then deactivates
 * and hides the helper afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Default
{
    public class MechanicSupport : ItemBase
    {
        [SerializeField] private BenchHelper _helper;
        public BenchHelper helper { get => _helper; set => _helper = value; }

        public override void Initialize()
        {
            InventoryAct = new List<IItemAction>();
            _helper.SwapSide();
        }

        public override void EnableSimulation()
        {
            _helper.gameObject.SetActive(true);

            // Children with id 37 are left out and the rest are sorted from lowest to highest
            // local y, with the support itself at index 0. The first callout is then made
            // non-interactive.
            var items = ItemChilds.Where(x => x.itemData.Id != 37).OrderBy(x => x.transform.localPosition.y).ToList();
            items.Insert(0, this);
            
            _helper.Init(items.ToArray());
            _helper.Callouts[0].SetInteractable(false);
        }

        public override void DisableSimulation()
        {
            _helper.Deactivate();
            _helper.gameObject.SetActive(false);
        }
    }
}
