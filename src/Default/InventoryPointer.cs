/*
 * Tracks which ItemBase the pointer is on. SetPointerItem stores the component and, when one is
 * found, copies the object's name into a static field shared by all instances, which keeps the
 * last name even after SetNullPointerItem.
 */
using System;
using UnityEngine;

namespace Default
{
    public class InventoryPointer
    {
        public static string currentInventory;
        public ItemBase CurrentItem { get; set; }
        
        public event Action<string> OnItemSettings;
        
        public void SetPointerItem(GameObject item)
        {
            CurrentItem = item.GetComponent<ItemBase>();

            // A GameObject without an ItemBase clears CurrentItem but leaves currentInventory at
            // the previous name.
            if (CurrentItem == null) return;
            
            currentInventory = CurrentItem.gameObject.name;
        }

        public ItemBase GetPointedItem(GameObject item)
        {
            return item.GetComponent<ItemBase>();
        }
        
        public void SetNullPointerItem() => CurrentItem = null;

        public bool IsItemNull()
        {
            return CurrentItem == null;
        }
    }
}
