using DG.Tweening;
using UnityEngine;

namespace Default
{
    /// <summary>
    /// Panel that only switches its root on and off.
    /// </summary>
    public class FormulaPanel : MonoBehaviour, IActivationPanel
    {
        [SerializeField] public GameObject _root;

        public void SetActivePanel(bool value)
        {
            _root.SetActive(value);
        }
    }
}
