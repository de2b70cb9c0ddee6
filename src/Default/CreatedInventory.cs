/*
 * Keeps a list of the ItemBase objects made so far and finds them by the Id in their itemData.
 * When several items share an Id, the first one added is the one returned.
 */
using System.Collections.Generic;
using System.Linq;

namespace Default
{
    public class CreatedInventory
    {
        public List<ItemBase> Inventories { get; set; }

        public CreatedInventory()
        {
            Inventories = new List<ItemBase>();
        }
        
        public void Add(ItemBase inventory) => Inventories.Add(inventory);

        public void Remove(ItemBase inventory)
        {
            // List.Remove takes out only the first occurrence, and an item that is not in the list
            // leaves it unchanged.
            if (Inventories.Contains(inventory))
            {
                Inventories.Remove(inventory);
            }
        }

        public ItemBase GetInventory(int inventoryId)
        {
            var inventory = Inventories.Where(x => x.itemData.Id == inventoryId).FirstOrDefault();
            
            if (inventory != null)
            {
                return inventory;
            }

            return null;
        }

        public bool IsContains(int inventoryId)
        {
            // This is the same first-match search as GetInventory, reduced to whether a match
            // exists.
            var inventory = Inventories.Where(x => x.itemData.Id == inventoryId).FirstOrDefault();

            return inventory!=null;
        }
    }
}
