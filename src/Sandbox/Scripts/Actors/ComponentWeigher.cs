/*
 * Component data for a scale: its collider, the items currently resting on it and the label that
 * shows the reading. The shown text is (CurrentMass + Offset) × 1000, and it is redrawn only from
 * the two property setters. So the label changes only when one of those values actually changes.
 * ProcessorMeasureMass keeps objectsOn up to date and assigns CurrentMass every tick.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Pixeye.Actors;
using UnityEngine;
using UnityEngine.UI;

namespace Sandbox.Scripts.Actors
{
    [Serializable]
    public class ComponentWeigher
    {
        public Collider collider;

        [ReadOnly] public List<Default.ItemBase> objectsOn = new List<Default.ItemBase>();

        [SerializeField]
        private Text massText;

        private float _offset;
        public float Offset
        {
            get => _offset;
            set
            {
                // Assigning the same value again returns early and skips the text update.
                if (Math.Abs(_offset - value) < float.Epsilon)
                {
                    return;
                }
                _offset = value;
                UpdateText();
            }
        }

        /// <summary>
        /// Starting at -1 rather than 0 means the first assignment of 0 still counts as a change
        /// and draws the label.
        /// </summary>
        private float _currentMass = -1;
        public float CurrentMass
        {
            get => _currentMass;
            set
            {
                if (Math.Abs(_currentMass - value) < float.Epsilon)
                {
                    return;
                }
                _currentMass = value;
                UpdateText();
            }
        }

        private void UpdateText()
        {
            float mass = (_currentMass + Offset) * 1000;
            // Negative readings are shown as magnitude with an "N " prefix: a sum of -0.01 gives
            // -10 and displays "N 10", while 0.25 displays "250".
            string text = mass >= 0
                ? mass.ToString(CultureInfo.InvariantCulture)
                : "N " + Mathf.Abs(mass).ToString(CultureInfo.InvariantCulture);
            massText.text = text;
        }
        
    }

    sealed class StorageWeigher : Storage<ComponentWeigher>
    {
        public override ComponentWeigher Create() => new ComponentWeigher();

        public override void Dispose(indexes disposed)
        {
            foreach (var id in disposed)
            {
                ref var component = ref components[id];
            }
        }
    }
}
