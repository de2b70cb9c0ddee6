/*
 * Syringe item driven by simulation-mode menu actions. While enabled and empty, and only if
 * GetInventory(37) exists, it offers to draw 20, 40 or 60; this animates blend shape 0 to that
 * weight and stores it as the drop count. Once filled it offers dripping, which spawns one drop
 * every 0.5 seconds, lowers the fill one step per drop and shows a running count. _isWater and
 * _isDripping decide which actions the menu lists.
 */
using System.Collections;
using System.Collections.Generic;
using Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Default
{
    public class ThermoSyringe : ItemBase
    {
        private bool _isEnabled;
        public SkinnedMeshRenderer _mesh;
        public GameObject _drop;
        private int _waterAmount;
        public Text _text;
        private bool _isWater;
        private bool _isDripping;
        
        /// <summary>
        /// Parents to the holder without keeping world position, places it at the holder's first
        /// connector offset by minus Pivots[1]'s local position, and turns it 90° about z.
        /// </summary>
        public override void SetParentAndSetPosRelativeToIt(ItemBase itemBase, RaycastHit hit)
        {
            itemData.Transform.SetParent(itemBase.itemData.ChildsContainer, false);
            itemData.Transform.localPosition = itemBase.itemData.Connectors[0].localPosition 
                                               - itemData.Pivots[1].localPosition;
            itemData.Transform.localRotation = Quaternion.Euler(0, 0, 90);
        }

        public override void EnableSimulation()
        {
            itemData.InventoryActionsSimModePanel.ActionsMenu.SetActive(true);
            _isEnabled = true;
        }

        public override void DisableSimulation()
        {
            itemData.InventoryActionsSimModePanel.ActionsMenu.SetActive(false);
            _isEnabled = false;
        }

        /// <summary>
        /// Builds a fresh list on each call; while disabled the list is empty.
        /// </summary>
        public override List<IItemAction> GetInventoryActions()
        {
            string draw20Text = LocalizationSettings.GetLocalizedString(5029);
            string draw40Text = LocalizationSettings.GetLocalizedString(5044);
            string draw60Text = LocalizationSettings.GetLocalizedString(5053);
            string dripText = LocalizationSettings.GetLocalizedString(5060);
            
            InventoryAct = new List<IItemAction>();

            if (_isEnabled)
            {
                if (itemData.CreatedInventory.GetInventory(37) != null)
                {
                    if (!_isWater)
                    {
                        InventoryAct.Add(new ButtonItemFactory(draw20Text, () =>
                        {
                            StartCoroutine(CoroutineSetWater(20f));
                            
                        }));
                        InventoryAct.Add(new ButtonItemFactory(draw40Text, () =>
                        {
                            StartCoroutine(CoroutineSetWater(40f));
                        }));
                        InventoryAct.Add(new ButtonItemFactory(draw60Text, () =>
                        {
                            StartCoroutine(CoroutineSetWater(60f));
                                                    
                        }));
                    }
                }
                
                if (_isWater)
                {
                    InventoryAct.Add(new ButtonItemFactory(dripText, () =>
                    {
                        StartCoroutine(CoroutineInstantiateDrop());
                    }));
                }
            }
    
            return InventoryAct;
        }

        private IEnumerator CoroutineSetWater(float targetAmount)
        {
            // Set at the start, so a menu built during the fill already lists the drip action.
            _isWater = true;
            _waterAmount = (int) targetAmount;
            // Lerps from the current weight over 0.5 s, then writes the exact target after the
            // loop.
            for (float duration = 0.5f, actualAmount = _mesh.GetBlendShapeWeight(0), t = 0; t < 1; t += Time.deltaTime / duration)
            {
                var flLerp = Mathf.Lerp(actualAmount, targetAmount, t);
                _mesh.SetBlendShapeWeight(0, flLerp);
                yield return null;
            }
            
            _mesh.SetBlendShapeWeight(0,  targetAmount);
        }

        private IEnumerator CoroutineInstantiateDrop()
        {
            // A press while drops are still falling starts nothing.
            if (_isDripping)
                yield break;
            _isDripping = true;

            var dropsAmount = _waterAmount;

            
            for (int i = 0; i < dropsAmount; i++)
            {
                // With 20 drops the weight steps 19, 18, … 0 and the text counts 1 to 20 over
                // about 10 seconds; each call also sets _waterAmount to the bound, leaving it at
                // 0.
                int bound = dropsAmount - i - 1;
                StartCoroutine(CoroutineSetWater(bound));
                InstantiateDrop();
                _text.enabled = true;
                _text.text =  (i + 1).ToString();
                yield return new WaitForSeconds(0.5f);
            }

            // Cleared only after the last drop, so the drip action stays offered meanwhile.
            _isWater = false;
            _isDripping = false;
        }

        private void InstantiateDrop()
        {
            // Spawned at Pivots[2] with no rotation, as a root object not parented to the syringe.
            Instantiate(_drop, itemData.Pivots[2].position, Quaternion.Euler(0, 0, 0));
        }
    }
}
