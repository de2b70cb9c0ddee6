/*
 * JSON-mapped experiment task: numeric id, name dictionaries, and string ids of a formula, a table
 * and an image, read from capitalized keys such as "Formula_id".
 */
using System.Collections.Generic;
using Core;
using Newtonsoft.Json;
using UnityEngine;
using Utilities;

namespace Default
{
    [System.Serializable]
    public class ExperimentTask
    {
        [JsonProperty("Id")]
        public int id;
        [JsonProperty("name")]
        public List<Dictionary<string, string>> name;
        [JsonProperty("Formula_id")]
        public string formulaId;
        [JsonProperty("Table_id")]
        public string tableId;
        [JsonProperty("Image_id")]
        public string imageId;
    }
}
