/*
 * Holds one exercise's JSON entry: its id, its TeX and solver expression lists, its row count and
 * its column descriptions.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace ExpressionCells.Components
{
    [Serializable]
    public class ExpressionCellData
    {
        [JsonProperty("id")]
        public string id;

        [JsonProperty("texExpressions")]
        public List<string> texExpressions;
        
        [JsonProperty("solverExpressions")]
        public List<string> solverExpressions;

        /// <summary>
        /// The row count stays a string, as read from JSON.
        /// </summary>
        [JsonProperty("rowsCount")]
        public string rowsCount;

        /// <summary>
        /// The JSON key is "column", in the singular.
        /// </summary>
        [JsonProperty("column")]
        public List<ColumnVariable> columnVariables;
    }
}
