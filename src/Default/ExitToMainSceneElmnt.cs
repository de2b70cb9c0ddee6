/*
 * Forwards each click of its button as the argument-less OnExit event; the listener is attached in
 * Start.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Default
{
    public class ExitToMainSceneElmnt : MonoBehaviour
    {
        [SerializeField] private Button _button;
        
        public event Action OnExit;

        private void Start()
        {
            _button.onClick.AddListener(() =>
            {
                OnExit?.Invoke();
            });
        }
    }
}
