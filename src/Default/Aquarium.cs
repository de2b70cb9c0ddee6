/*
 * Runs an aquarium experiment. Once simulation is on and the item's experiment id is 21, the menu
 * first offers a button that spawns a float. After that it offers a wave button and a slider for
 * the float's position. The wave button drops a ball into the tank and, 0.2 seconds later, starts
 * a ten-second ramp of the substance's "waveWay" input together with a seven-second stopwatch that
 * a mouse click freezes. SetWater animates the water level through a blend shape. Coroutines share
 * this component, so starting waves stops every other coroutine on it, including a running water
 * fill.
 */
using System.Collections;
using System.Collections.Generic;
using Default;
using DG.Tweening;
using Localization;
using Substance.Game;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

namespace Default
{
    public class Aquarium : ItemBase
    {
        public SubstanceGraph _wavesMaterial;
        public Text _timer;
        private bool _isEnabled;

        private float _waterAmount;
        private bool _isWaterAded;
        private bool _isFloatAded;

        public GameObject _ball;
        public GameObject _float;

        private Transform _floatTransform;
        /// <summary>
        /// Slider start value and the last chosen float distance; 70 puts the float at local x
        /// -0.3, where InstantiateFloat first places it.
        /// </summary>
        private float _length = 70;

        public override void EnableSimulation()
        {
            _isEnabled = true;
            itemData.InventoryActionsSimModePanel.ActionsMenu.SetActive(true);
        }

        public override void DisableSimulation()
        {
            _isEnabled = false;
            itemData.InventoryActionsSimModePanel.ActionsMenu.SetActive(false);
        }

        public override List<IItemAction> GetInventoryActions()
        {
            // The list is rebuilt on each call, so the menu reflects _isFloatAded and _length at
            // the moment it is asked for; outside simulation or for another experiment it comes
            // back empty.
            InventoryAct = new List<IItemAction>();
            var instAquariumKit = LocalizationSettings.GetLocalizedString(5001);
            var generateWaterWaves = LocalizationSettings.GetLocalizedString(5002);
            var changeFloatPosition = LocalizationSettings.GetLocalizedString(5003);
            var lengthCM = LocalizationSettings.GetLocalizedString(5004);

            if (_isEnabled && itemData.ExperimentId == 21)
            {
                if (!_isFloatAded)
                {
                    InventoryAct.Add(new ButtonItemFactory(instAquariumKit, InstantiateFloat));
                }
                else
                {
                    InventoryAct.Add(new ButtonItemFactory(generateWaterWaves,
                        () => StartCoroutine(CoroutineInstantiateBall())));
                    // The slider starts at the current _length and allows 40 to 80; each change
                    // goes to SetFloatPosition.
                    InventoryAct.Add(new SliderItemFactory(new[] { changeFloatPosition, lengthCM },
                        SetFloatPosition, new SliderSettings(_length, 40, 80)));
                }
            }

            return InventoryAct;
        }

        public void SetWater(float change)
        {
            _isWaterAded = true;
            // The change is added to the running total before the coroutine starts, so the target
            // is cumulative: two calls of 20 from 0 aim at 20, then 40.
            StartCoroutine(CoroutineSetWater(_waterAmount += change, 1.5f));
        }

        private IEnumerator CoroutineSetWater(float targetAmount, float duration)
        {
            // Starts from the current weight of blend shape 0 on the second skinned mesh, so a new
            // fill continues from wherever a previous one stopped.
            float actualAmount = itemData.SkinnedMeshRenderers[1].GetBlendShapeWeight(0);
            float t = 0;
            while (t < 1)
            {
                float amount = Mathf.Lerp(actualAmount, targetAmount, t);
                itemData.SkinnedMeshRenderers[1].SetBlendShapeWeight(0, amount);
                yield return null;
                t += Time.deltaTime / duration;
            }

            // The loop exits once t reaches or passes 1 without applying that step's value, so the
            // exact target is set here.
            itemData.SkinnedMeshRenderers[1].SetBlendShapeWeight(0, targetAmount);
        }

        private void SetWaves()
        {
            _isTimer = true;
            // This stops every coroutine on the component, including the ball drop that called it
            // and any water fill, so repeated drops restart the waves and the timer from zero.
            StopAllCoroutines();
            _timerCoroutine = CoroutineSetSeconds(7);
            StartCoroutine(_timerCoroutine);
            StartCoroutine(CoroutineSetWaves(1, 10));
        }

        private IEnumerator CoroutineSetWaves(float targetAmount, float duration)
        {
            // Waves always ramp from 0 rather than from the material's current value, rising to 1
            // over 10 seconds.
            float actualAmount = 0;
            float t = 0;
            while (t < 1)
            {
                float amount = Mathf.Lerp(actualAmount, targetAmount, t);
                _wavesMaterial.SetInputFloat("waveWay", amount);
                // The graph is queued and rendered again on every frame of the ramp so that the
                // texture follows the input.
                _wavesMaterial.QueueForRender();
                Substance.Game.Substance.RenderSubstancesAsync();
                yield return null;
                t += Time.deltaTime / duration;
            }

            _wavesMaterial.SetInputFloat("waveWay", targetAmount);
            _wavesMaterial.QueueForRender();
            Substance.Game.Substance.RenderSubstancesAsync();
        }

        private bool _isTimer;
        private IEnumerator _timerCoroutine;

        private IEnumerator CoroutineSetSeconds(float targetAmount)
        {
            _timer.enabled = true;
            float time = 0;
            // Counts in 0.1-second steps and shows one decimal while the counter is below
            // targetAmount minus 0.1; the text stays visible after the loop ends.
            while (time < targetAmount - 0.1f)
            {
                yield return new WaitForSeconds(0.1f);
                time += 0.1f;
                _timer.text = time.ToString("F1");
            }
        }

        private IEnumerator CoroutineInstantiateBall()
        {
            var ball = Instantiate(_ball).GetComponent<KinematicSphere>();
            ball.itemData.Transform.SetParent(itemData.Transform);
            // The ball is dropped from local (0.4, 0.5, 0). With kinematic off it falls under
            // physics, and the 0.2-second wait lets it fall before the waves start.
            ball.itemData.Transform.localPosition = new Vector3(0.4f, 0.5f, 0);
            ball.itemData.Rigidbody.isKinematic = false;
            yield return new WaitForSeconds(0.2f);
            SetWaves();
        }

        private void InstantiateFloat()
        {
            var mechanicFloat = Instantiate(_float).GetComponent<MechanicFloat>();
            _floatTransform = mechanicFloat.itemData.Transform;
            _floatTransform.SetParent(itemData.Transform);
            _floatTransform.localPosition = new Vector3(-0.3f, 0.11f, 0);

            _isFloatAded = true;
        }

        private void SetFloatPosition(float length)
        {
            _length = length;
            // Float x is 0.4 minus length/100, so length measures the x gap to the ball's drop
            // point at 0.4: 70 gives -0.3, 40 gives 0 and 80 gives -0.4. InstantiateFloat must
            // have run first; the slider is offered only after it has.
            float targetAmount = 0.4f - (length / 100);
            _floatTransform.localPosition = new Vector3(targetAmount, _floatTransform.localPosition.y, _floatTransform.localPosition.z);
        }

        private void Update()
        {
            // A left click while the timer runs stops only the stopwatch and freezes the shown
            // time; the waves keep going.
            if (_isTimer && Input.GetMouseButtonDown(0))
            {
                StopCoroutine(_timerCoroutine);
                _isTimer = false;
            }
        }
    }
}
