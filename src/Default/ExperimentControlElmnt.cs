/*
 * Exposes a button's clicks as the OnClick event, attaching the forwarding listener in Start.
 */
using System;
using Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace Default
{
    public class ExperimentControlElmnt : MonoBehaviour
    {
        [SerializeField] private Button _button;

        public event Action OnClick;

        private void Start()
        {
            _button.onClick.AddListener((() =>
            {
                OnClick?.Invoke();
            }));
        }
    }
}
