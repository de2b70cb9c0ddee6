/*
 * Keeps the tables built from the JSON content and answers formula variables by reading their
 * cells. Init loads every content entry, picks the one with the given id and wraps it in a
 * UnityDataTable placed under the parent with the three prefabs. Each Get method splits a variable
 * into table, column and row ids, finds the table with GetTable and reads a value, a dropdown id
 * or a dropdown option. A table's variables can be read only after Init has added that table, and
 * Shutdown forgets every table.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ExpressionCells.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

namespace ExpressionCells
{
    public class TableManager : MonoBehaviour
    {
        [SerializeField] private GameObject textPrefab;
        [SerializeField] private GameObject inputPrefab;
        [SerializeField] private GameObject dropdownPrefab;

        private CultureInfo _culture;
        private readonly List<UnityDataTable> _unityDataTables = new List<UnityDataTable>();
        
        public void Init(string id, Transform parent)
        {
            // en-GB formatting, which GetNumericValue uses, reads '.' as the decimal point.
            _culture = CultureInfo.CreateSpecificCulture("en-GB");
            
            // Each call reloads and parses the whole content file, and only the first entry with
            // this id is used.
            var data = ExpressionCellDataGenerator.Load().FirstOrDefault(a => a.id == id);
            
            if (data == null) return;

            // Calling Init twice with one id adds two tables, and GetTable returns the first.
            _unityDataTables.Add(new UnityDataTable(data.id, data, parent, textPrefab, inputPrefab, dropdownPrefab));
        }

        public UnityDataTable GetTable(string id)
        {
            return _unityDataTables.FirstOrDefault(a => a.Id == id);
        }

        public void Shutdown()
        {
            _unityDataTables.Clear();
        }

        public float GetNumericValue(string variable)
        {
            // Each id is the text after the first 't', 'c' or 'r' anywhere in the variable, so an
            // earlier letter moves it. The row id runs to the end, and int.Parse throws if it is
            // not a whole number.
            var tableId = variable.Substring(variable.IndexOf("t") + 1);
            tableId = tableId.GetUntilOrEmpty("_");
            var cellId = variable.Substring(variable.IndexOf("c") + 1);
            cellId = cellId.GetUntilOrEmpty("_");
            var rowId = variable.Substring(variable.IndexOf("r") + 1);
            
            var cId = int.Parse(cellId);
            var rId = int.Parse(rowId);
            
            // Text that is not a number, including an empty cell, reads as 0.
            return float.TryParse(GetTable(tableId).GetValue(cId, rId), NumberStyles.Float, _culture, out var value) ? value : 0;
        }

        public Tuple<string, string> GetTextValue(string variable)
        {
            var tableId = variable.Substring(variable.IndexOf("t") + 1);
            tableId = tableId.GetUntilOrEmpty("_");
            var cellId = variable.Substring(variable.IndexOf("c") + 1);
            cellId = cellId.GetUntilOrEmpty("_");
            var rowId = variable.Substring(variable.IndexOf("r") + 1);
            
            var cId = int.Parse(cellId);
            var rId = int.Parse(rowId);
            
            var result = new Tuple<string, string>(GetTable(tableId).GetDropdownId(cId, rId), GetTable(tableId).GetValue(cId, rId));
            
            // Null means both the dropdown id and the text are empty.
            return result.Item1 == "" && result.Item2 == "" ? null : result;
        }

        public string GetDropdownValueById(string variable, int id)
        {
            var tableId = variable.Substring(variable.IndexOf("t") + 1);
            tableId = tableId.GetUntilOrEmpty("_");
            var cellId = variable.Substring(variable.IndexOf("c") + 1);
            cellId = cellId.GetUntilOrEmpty("_");
            var rowId = variable.Substring(variable.IndexOf("r") + 1);
            
            var cId = int.Parse(cellId);
            var rId = int.Parse(rowId);
            
            return GetTable(tableId).GetDropdownValue(cId, rId, id);
        }
    }
}
