/*
 * Copies the global simulation flag every frame into an observed value. Its handler hides _root
 * while simulation runs and shows it otherwise, and it is detached on destroy.
 */
using Default;
using DG.Tweening;
using Substance.Game;
using UnityEngine;

namespace Default
{
    public class ItemRestriciton : MonoBehaviour
    {
        [SerializeField] private GameObject _root;
        
        private ObservedValue<bool> OnChangeRestriction;
        void Start()
        {
            OnChangeRestriction = new ObservedValue<bool>(true);
            OnChangeRestriction.OnValueChanged += OnChangeRestriction_OnValueChanged;
        }

        private void OnChangeRestriction_OnValueChanged(bool isActive)
        {
            _root.SetActive(!isActive);
        }

        void Update()
        {
            // The value is assigned every frame; reacting to changes is left to the observed
            // value.
            OnChangeRestriction.Value = SimulationManager.IsEnableSimulation;
        }

        private void OnDestroy()
        {
            OnChangeRestriction.OnValueChanged -= OnChangeRestriction_OnValueChanged;
        }
    }
}
