/*
 * Groups a menu button and a camera-view button for simulation mode. SetParent moves the panel
 * under a UI parent and keeps its local layout, and SetActive switches its root object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Default
{
    public class InventoryActionsSimModePanel : MonoBehaviour
    {
        [SerializeField] private GameObject Root;
        public ElmntInventoryActionSimModeMenu ActionsMenu;
        public ElmntInventoryActionSimModeCamView CamView;

        private Camera uiRaycastCam;

        public void SetParent(Transform parent)
        {
            this.transform.SetParent(parent, false);
        }

        public void SetActive(bool value)
        {
            Root.SetActive(value);
        }

        private void Start()
        {
        }
    }
}
