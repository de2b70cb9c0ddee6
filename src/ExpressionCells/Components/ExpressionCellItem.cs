/*
 * Maps a JSON entry holding an id and a list of string-to-string dictionaries.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ExpressionCells.Components
{
    [Serializable]
    public class ExpressionCellItem
    {
        [JsonProperty("id")]
        public string id;
        
        [JsonProperty("item")]
        public List<Dictionary<string, string>> item;
    }
}
