/*
 * Reads the JSON content file, takes its ExpressionCellData array and deserializes it into
 * ExpressionCellData objects for callers such as TableManager.Init.
 */
using System.Collections.Generic;
using ExpressionCells.Components;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Utilities;

namespace ExpressionCells.Data
{
    [CreateAssetMenu(fileName = "ExpressionCellDatabaseGenerator", 
        menuName = "ExpressionCellData", order = 0)]
    public class ExpressionCellDataGenerator : ScriptableObject
    {
        /// <summary>
        /// Load is static and neither reads nor fills this list.
        /// </summary>
        public List<ExpressionCellData> expressionCellsData = new List<ExpressionCellData>();

        public static List<ExpressionCellData> Load()
        {
            FileHandler.ReadTextFile(global::Data.PathData.MainBase, out var text);
            
            var mainObject = JObject.Parse(text);

            var expressionCellsDataObject = mainObject["ExpressionCellData"];
            // The token is turned back into text and parsed again before Newtonsoft maps it onto
            // the list.
            var expressionCellsDataArray = JArray.Parse(expressionCellsDataObject.ToString());
            
            return JsonConvert.DeserializeObject<List<ExpressionCellData>>(expressionCellsDataArray.ToString());
        }
    }
}
