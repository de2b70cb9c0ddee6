/*
 * Loads all inventory entries from the main data file into a shared static list. It then builds a
 * per-instance lookup, keyed by item id, of the entries that belong to one physics category.
 */
using Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using Networking;
using UnityEngine;
using Utilities;

namespace Default.Data
{
    public class InventoryData
    {
        public static List<Inventory> Inventories { get; private set; } = new List<Inventory>();
        public Dictionary<int, Inventory> InventoryItems { get; set; }

        public void Constructor(int physicsCategoryId)
        {
            FileHandler.ReadTextFile(PathData.MainBase, out string text);
            JObject jResult = JObject.Parse(text);
            Inventories = JsonConvert.DeserializeObject<List<Inventory>>
                    (JArray.Parse(jResult["Inventory"].ToString()).ToString());
            // Entries with no category list are left out, as are entries whose list lacks this
            // category.
            Inventory[] categoryInventories = Inventories.Where(x => x.physicsCategoryId != null &&
                                                                     x.physicsCategoryId.Contains(physicsCategoryId)).ToArray();

            InventoryItems = new Dictionary<int, Inventory>();

            foreach (var item in categoryInventories)
            {
                // Dictionary.Add throws ArgumentException if two matching entries share an id.
                InventoryItems.Add(item.id, item);
            }
        }
    }
}
