/*
 * Holds a value and notifies subscribers when it changes: the setter compares with Equals and,
 * only on a difference, stores the new value and raises OnValueChange, then OnValueChanged with
 * the new value. Setting an equal value raises nothing.
 */
using System;

namespace Default
{
    public class ObservedValue<T>
    {
        public event Action OnValueChange;
        public event Action<T> OnValueChanged;

        T currentValue;

        public ObservedValue(T initialValue)
        {
            this.currentValue = initialValue;
        }

        public T Value
        {
            get { return this.currentValue; }
            set
            {
                // The stored value's own Equals decides, so for reference types the stored value
                // must be non-null.
                if (!this.currentValue.Equals(value))
                {
                    this.currentValue = value;

                    if (this.OnValueChange != null)
                    {
                        this.OnValueChange();
                    }

                    if (this.OnValueChanged != null)
                    {
                        this.OnValueChanged(this.currentValue);
                    }
                }
            }
        }

        /// <summary>
        /// Just set the value without notifying anyone
        /// </summary>
        public void SetSilently(T value)
        {
            currentValue = value;
        }
    }
}
