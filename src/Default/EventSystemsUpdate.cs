/*
 * In Start, deactivates and then reactivates _root, running its OnDisable and OnEnable; _root ends
 * up active whatever its earlier state.
 */
using UnityEngine;

namespace Default
{
    public class EventSystemsUpdate : MonoBehaviour
    {
        [SerializeField] private GameObject _root;

        void Start()
        {
            SetActive(false);
            SetActive(true);
        }

        private void SetActive(bool value)
        {
            _root.SetActive(value);
        }
    }
}
