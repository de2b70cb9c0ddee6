/*
 * Builds inventory items in the scene from Inventory records and tears them down again. Create
 * turns the record's connector strings into two parallel id lists, spawns a prefab through the
 * actor layer, fills in the ItemBase data, registers the item in the shared CreatedInventory and
 * attaches a sim-mode panel when the item has a camera view or a UI anchor. Start has to run
 * before Create, because it makes the registry and loads the panel prefab. Delete detaches an item
 * from its parent, then removes it and its children recursively.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pixeye.Actors;
using UnityUIKit;
using UnityEngine;

namespace Default
{
    public class InventoryCreator : MonoBehaviour
    {
        private string _pathItem = "Items/mdl_inv_";
        private string _nameItem = "mdl_inv_";
        private GameObject _inventoryActionsSimModePanelPref;
        /// <summary>
        /// parentId and connectId are parallel lists: the entries at index i in both come from the
        /// same connector string.
        /// </summary>
        public List<int> parentId = new List<int>();
        public List<int> connectId = new List<int>();

        public CreatedInventory CreatedInventory { get; set; }
        public ItemBase CurrentItem { get; set; }
        
        /// <summary>
        /// This is raised at the start of Create, before any list or item state changes.
        /// </summary>
        public event Action OnCreate;
        
        private void Start()
        {
            CreatedInventory = new CreatedInventory();
            _inventoryActionsSimModePanelPref = Resources.Load<GameObject>("InventoryActionsSimModePanel");
        }

        public ItemBase Create(Inventory item, int experimentId)
        {
            OnCreate?.Invoke();
            
            // The lists are cleared for every item, so an item without connectors gets empty ones.
            parentId.Clear();
            connectId.Clear();
            if (item.parent_Id_connector != null)
            {
                for (var i = 0; i < item.parent_Id_connector.Count; i++)
                {
                    // Each entry reads "parent,connect", so "4,2" adds 4 to parentId and 2 to
                    // connectId. Any parts after the second are ignored, and a missing or
                    // non-numeric part throws before anything is spawned.
                    string[] parts = item.parent_Id_connector[i].Split(',');
                    int parent = int.Parse(parts[0]);
                    int connect = int.Parse(parts[1]);
                    parentId.Add(parent);
                    connectId.Add(connect);
                }
            }
            
            // The prefab path is _pathItem plus the formatted id, and the object is spawned at the
            // origin.
            var loadedItemObject = Layer<LayerLab>.Actor.Create(_pathItem + ConvertIntToStringFormat.ToInventoryNameId(item.id), Vector3.zero);
            
            SetItem(loadedItemObject.gameObject);
            
            // The item is registered before its data is filled in. The list holds the reference,
            // so the assignments that follow are visible through the registry.
            CreatedInventory.Add(CurrentItem);

            CurrentItem.itemData.Id = item.id;
            CurrentItem.itemData.Name = _nameItem +  ConvertIntToStringFormat.ToInventoryNameId(item.id);
            // A copy is stored, so a later Create that clears the list leaves this item's parentId.
            CurrentItem.itemData.parentId = new List<int>(parentId);
            
            // FreezeAll locks position and rotation, while isKinematic false leaves the body under
            // physics simulation.
            CurrentItem.itemData.Rigidbody.constraints = RigidbodyConstraints.FreezeAll;
            
            CurrentItem.itemData.Rigidbody.isKinematic = false;
            CurrentItem.itemData.CanStayOnTable = item.canStayOnTable;
            CurrentItem.itemData.ExperimentId = experimentId;

            CurrentItem.itemData.CreatedInventory = CreatedInventory;
            
            // Every new item starts at (0, -5, 0), whatever its record says.
            CurrentItem.itemData.Transform.position = new Vector3(0, -5, 0);
            
            // Initialize runs after all itemData fields are set. The panel is built afterwards, so
            // ActionsMenu.Constructor gets a fully initialized item.
            CurrentItem.Initialize();
            InitInventoryActionsSimModePanel();
            
            return CurrentItem;
        }

        public bool IsItemNull()
        {
            return CurrentItem == null;
        }

        private void InitInventoryActionsSimModePanel()
        {
            InventoryActionsSimModePanel panel;
            // A panel is made when the item has a nonzero camera distance or an anchor. The two
            // checks below then set up only the parts that apply.
            if (Math.Abs(CurrentItem.itemData.CameraView.Distance) > float.Epsilon || CurrentItem.itemData.AnchorUI != null)
            {
                panel = Instantiate(_inventoryActionsSimModePanelPref)
                    .GetComponent<InventoryActionsSimModePanel>();

                panel.SetParent(CurrentItem.itemData.AnchorUI);
                CurrentItem.itemData.InventoryActionsSimModePanel = panel;
            }
            else return;

            if (Math.Abs(CurrentItem.itemData.CameraView.Distance) > float.Epsilon)
            {
                panel.CamView.Constructor(CurrentItem.itemData.CameraView);
            }
            if (CurrentItem.itemData.AnchorUI != null)
            {
                panel.ActionsMenu.Constructor(CurrentItem);
            }
        }

        public void Delete(ItemBase item)
        {
            DeleteFromParent(item);
            DeleteItem(item);
        }

        private void DeleteItem(ItemBase item)
        {
            // Item id 39 also destroys the first scene object found with this name.
            if (item.itemData.Id == 39)
            {
                Destroy(GameObject.Find("Hose(Clone)"));
            }
            
            if (item.ItemChilds.Count > 0)
            {
                // A copy is walked, because a 103 grandchild's parent is taken out of this list by
                // DeleteFromParent during the recursion.
                foreach (var itemChild in item.ItemChilds.ToList())
                {
                    if (itemChild != null)
                    {
                        DeleteItem(itemChild);
                    }
                }
            }
            
            CreatedInventory.Remove(item);
            // An item whose entity still exists is released through the actor system. Any other
            // item is destroyed as a plain GameObject.
            if (item.entity.exist)
            {
                // For id 103 the parent goes too: its entity is released here, or in the else
                // branch it is detached from its own parent and destroyed.
                if (item.itemData.Id == 103)
                {
                    item.ItemParent.entity.Release();
                }
                item.entity.Release();
            }
            else
            {
                if (item.itemData.Id == 103)
                {
                    DeleteFromParent(item.ItemParent);
                    Destroy(item.ItemParent.gameObject);
                }
                Destroy(item.gameObject);
            }
        }
        
        private void DeleteFromParent(ItemBase inventory)
        {
            if (inventory.ItemParent != null)
            {
                inventory.ItemParent.ItemChilds.Remove(inventory);
            }
        }

        private void SetItem(GameObject item)
        {
            CurrentItem = item.GetComponent<ItemBase>();
        }
    }
}
