using UnityEngine;
using UnityEngine.UI;

namespace Default
{
    public class ItemSettingsPanel : MonoBehaviour
    {
        [SerializeField] private GameObject _root;

        /// <summary>
        /// Метод для установки активности панели
        /// </summary>
        /// <param name="value"></param>
        public void SetActivePanel(bool value)
        {
            _root.SetActive(value);
        }
    }
}
