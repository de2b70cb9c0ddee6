/*
 * Re-raises Unity's mouse callbacks for this object's collider as parameterless events; each one
 * fires only if it has a subscriber.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Default
{
    public class WireTrigger : MonoBehaviour
    {
        public event Action OnSelectWire;
        public event Action OnEnterWire;
        public event Action OnExitWire;
      
        private void OnMouseUp()
        {
            // Unity calls OnMouseUp on release after a press that began on this collider.
            OnSelectWire?.Invoke();
        }

        private void OnMouseEnter()
        {
            OnEnterWire?.Invoke();
        }

        private void OnMouseExit()
        {
            OnExitWire?.Invoke();
        }

    }
}
