/*
 * Describes one table column as read from JSON: its symbol, its layout size and position as
 * strings, whether it skips layout, its cell type, a TeX name and a list of values.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ExpressionCells.Components
{
    [Serializable]
    public class ColumnVariable
    {
        [JsonProperty("symbol")]
        public string symbol;
        
        [JsonProperty("size")]
        public List<string> size;
        
        [JsonProperty("position")]
        public List<string> position;
        
        [JsonProperty("ignoreLayout")]
        public bool ignoreLayout;
        
        [JsonProperty("type")]
        public CellType type;
        
        [JsonProperty("texName")]
        public string texName;
        
        [JsonProperty("values")]
        public List<string> values;
    }
}
