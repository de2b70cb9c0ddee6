/*
 * JSON-mapped inventory item: id, the physics categories it belongs to as an array, whether it may
 * stay on the table, connector parent ids as strings, and localized names.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Default
{
    // data for loading to get data of Experiment and Inventory
    public class Inventory
    {
        [JsonProperty("Id")]
        public int id;
        [JsonProperty("PhysicsCategoryId")]
        public int[] physicsCategoryId;
        [JsonProperty("canStayOnTable")]
        public bool canStayOnTable;
        [JsonProperty("parent_Id_connector")]
        public List<string> parent_Id_connector;
        [JsonProperty("name")]
        public List<Dictionary<string, string>> name;
    }
}
