/*
 * Builds a Unity UI table from an ExpressionCellData description and recomputes its formula cells
 * whenever an input changes. The constructor first parses the solver expressions. It then creates
 * a header row plus the data rows under a vertical layout root, fills each column with text, input
 * or dropdown cells, and finally forces a layout rebuild. Data cells carry their column's symbol,
 * and Evaluate finds operands and result cells by that symbol: it runs plain NCalc formulas row by
 * row first, then the avg and rat aggregates. Header, value and option text can embed $[id]$
 * markers, which are replaced with the current locale's text from the item list loaded into the
 * static ExpressionCellItems. Public getters read values back by column position or by symbol.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ExpressionCells.Components;
using Localization;
using NCalc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Data;
using Utilities;
using Debug = UnityEngine.Debug;

public class UnityDataTable
{
    public string Id { get; private set; }

    /// <summary>
    /// Static, so every table shares it and it is replaced each time any table runs CreateColumns;
    /// all $[id]$ lookups read whatever list was loaded most recently.
    /// </summary>
    public static List<ExpressionCellItem> ExpressionCellItems { get; private set; } = new List<ExpressionCellItem>();
    
    /// <summary>
    /// Index 0 is the header row; indices 1 to rowsCount hold data cells. Each row's Cells list is
    /// in column order, except where a dropdown column with no values leaves its data rows without
    /// a cell.
    /// </summary>
    private readonly List<Row> _rows              = new List<Row>();
    /// <summary>
    /// One entry per solver expression, in the given order; Evaluate walks this list twice, plain
    /// formulas in the first pass and avg/rat in the second.
    /// </summary>
    private readonly List<SolverExpressionData>  _solverExpressionsData = new List<SolverExpressionData>();
	
    private readonly Transform      _root;
    private readonly GameObject     _textPrefabRef;
    private readonly GameObject     _inputPrefabRef;
    private readonly GameObject     _dropdownPrefabRef;
    private readonly ExpressionCellData _expressionCellData;
    /// <summary>
    /// Invariant culture for parsing cell text in Evaluate and formatting in FormatNumber, so the
    /// decimal separator there is always '.' whatever the device locale.
    /// </summary>
    private readonly CultureInfo    _culture;

    private                   const float SpacingValue        = 2f;
    /// <summary>
    /// Fallback column size when a column gives no parsable size; CreateGameObject scales it by the
    /// multipliers below, so a default cell prefers 150 by 65.
    /// </summary>
    private static readonly   float DefaultRowWidth           = 100f;
    private static readonly   float DefaultRowHeight          = 25f;
    /// <summary>
    /// Applied to every cell's preferred size in CreateGameObject, e.g. a size of 80 by 30 becomes
    /// a preferred 120 by 78.
    /// </summary>
    private static readonly   float RowWidthMultiplier        = 1.5f;
    private static readonly   float RowHeightMultiplier       = 2.6f;
    
    public UnityDataTable(string id, ExpressionCellData expressionCellData, Transform parent, GameObject textPrefab, GameObject inputPrefab, GameObject dropdownPrefab)
    {
        Id              = id;
        _textPrefabRef     = textPrefab;
        _inputPrefabRef    = inputPrefab;
        _dropdownPrefabRef = dropdownPrefab;
        _expressionCellData = expressionCellData;
        // The root must exist before CreateRowsRoots parents the rows under it.
        _root      = GenerateBaseObject(id, parent);
        _culture = CultureInfo.InvariantCulture;
        
        // Expressions are parsed before any cell exists, so an Evaluate triggered by input cells
        // during construction already sees the full list.
        if(expressionCellData.solverExpressions != null)
        {
            foreach (var expression in expressionCellData.solverExpressions)
            {
                var argument     = "";
                var resultSymbol = "";
                
                // For tagged forms such as "[avg]M=T", the result symbol is read with
                // Helper.GetUntilOrEmpty from the text after the first ']' (here "M=T") up to '='.
                // The part after '=' ("T") is a column symbol rather than a formula.
                if (expression.Contains("[avg]"))
                {
                    resultSymbol = Helper.GetUntilOrEmpty(expression.Substring(expression.IndexOf(']') + 1), "=");
                    argument = "avg";
                }
                else if (expression.Contains("[rat]"))
                {
                    resultSymbol = Helper.GetUntilOrEmpty(expression.Substring(expression.IndexOf(']') + 1), "=");
                    argument = "rat";
                }
                else
                {
                    // Plain formulas such as "R=[a] * [b]" keep an empty argument, which routes
                    // them to the per-row NCalc pass in Evaluate.
                    resultSymbol = Helper.GetUntilOrEmpty(expression, "=");
                }

                // IndexOf returns -1 when there is no '=', so the whole expression becomes the
                // value.
                var value = expression.Substring(expression.IndexOf('=') + 1);
                
                _solverExpressionsData.Add(new SolverExpressionData(value, resultSymbol, argument));
            }
        }
        
        // Rows must exist before columns, since CreateColumns writes the header into _rows[0] and
        // data cells into rows 1 onward.
        CreateRowsRoots(expressionCellData);
        CreateColumns(expressionCellData);
		
        // Makes the nested layout groups and size fitters compute their sizes now instead of at
        // the next layout pass, so sizes read right after construction reflect the new cells.
        LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)_root.transform);
    }

    /// <summary>
    /// Creates the root as a top-left-pivoted RectTransform whose vertical layout stacks the rows 2
    /// units apart and whose size fitter sizes it to the rows' preferred size.
    /// </summary>
    private Transform GenerateBaseObject(string id, Transform parent)
    {
        var go      = new GameObject($"Table_{id}");
        go.transform.SetParent(parent);
        go.transform.localScale = Vector3.one;

        var rect = go.AddComponent<RectTransform>();
        rect.pivot = new Vector2(0, 1);

        var layout = go.AddComponent<VerticalLayoutGroup>();
        layout.childForceExpandWidth = false;
        layout.childForceExpandHeight = false;
		
        // Child control on with force expand off means each row takes its own preferred size
        // instead of being stretched to the widest row.
        layout.childControlWidth = true;
        layout.childControlHeight = true;
        layout.childScaleWidth = false;
        layout.childScaleHeight = false;
        layout.spacing = SpacingValue;

        var fitter = go.AddComponent<ContentSizeFitter>();
        fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        fitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;

        return go.transform;
    }

    /// <summary>
    /// Creates rowsCount + 1 row objects, the first holding the headers; e.g. rowsCount "3" yields
    /// Row_0 to Row_3. A missing or unparsable count leaves only the header row.
    /// </summary>
    private void CreateRowsRoots(ExpressionCellData expressionCellData)
    {
        var counter = 1;

        if (int.TryParse(expressionCellData.rowsCount, out var count))
        {
            // A count of -1 or lower gives no iterations and no rows at all, while CreateColumns
            // needs _rows[0] to exist.
            counter = count + 1;
        }

        for (int i = 0; i < counter; i++)
        {
            var go = new GameObject(string.Format("Row_{0}", i));

            var rect = go.AddComponent<RectTransform>();
            rect.pivot = new Vector2(0, 1);

            go.transform.SetParent(_root);
            go.transform.localScale = Vector3.one;

            // The horizontal layout places each row's cells in column order at their preferred
            // widths.
            var layout = go.AddComponent<HorizontalLayoutGroup>();
            layout.childForceExpandWidth = false;
            layout.childForceExpandHeight = false;
			
            layout.childControlWidth = true;
            layout.childControlHeight = true;
            layout.childScaleWidth = false;
            layout.childScaleHeight = false;
            layout.spacing = SpacingValue;

            var fitter = go.AddComponent<ContentSizeFitter>();
            fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            fitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
            
            var row = new Row
            {
                root = go.transform
            };
			
            _rows.Add(row);
        }
    }

    /// <summary>
    /// Loads the localized item list, then for each column adds the header cell to row 0 and cells
    /// to the data rows according to the column type. The data cells get the column symbol that
    /// Evaluate and GetValue(rowId, columnSymbol) match on; header cells are given no symbol here.
    /// </summary>
    private void CreateColumns(ExpressionCellData expressionCellData)
    {
        // The main data file is read and parsed again on every table construction, and its
        // "ExpressionCellItem" array replaces the static list for all tables.
        FileHandler.ReadTextFile(PathData.MainBase, out string json);
        var jarray = JObject.Parse(json)["ExpressionCellItem"];

        ExpressionCellItems = JsonConvert.DeserializeObject<List<ExpressionCellItem>>(JArray.Parse(jarray.ToString()).ToString());
        
        for (int i = 0, count = expressionCellData.columnVariables.Count; i < count; i++)
        {
            var name = "";
            string id = "";
            
            var columnVariable = expressionCellData.columnVariables[i];

            // Text containing '$' is split on '$', and each piece containing '[' is treated as an
            // item id. For "$[k1]$ (s)" the pieces are "", "[k1]" and " (s)", and "[k1]" becomes
            // item k1's text for the current locale. An id with no matching item yields null,
            // which string.Join writes as nothing.
            if (columnVariable.texName != null && columnVariable.texName.Contains("$"))
            {
                var splitter      = "$".ToCharArray();
                var parsedStrings = columnVariable.texName.Split(splitter);
                for (int j = 0; j < parsedStrings.Length; j++)
                {
                    if (parsedStrings[j].Contains("["))
                    {
                        id = parsedStrings[j];
                        var trimmer       = "[]".ToCharArray();
                        id = id.Trim(trimmer);
                        parsedStrings[j] = ExpressionCellItems.Where(a => a.id == id).Select(b => b.item[0][LocalizationSettings.SelectedLocale.Identifier.Code]).FirstOrDefault();
                    }
                }

                name = string.Join("", parsedStrings);
            }
            else
            {
                name = columnVariable.texName;
            }

            float columnWidth = DefaultRowWidth;
            // size[0] is the width and size[1] the height; a missing or unparsable entry keeps the
            // default of 100 or 25. These parses use the current thread culture, not _culture.
            if (columnVariable.size?.Count >= 1 && float.TryParse(columnVariable.size[0], out var resultX))
            {
                columnWidth = resultX;
            }
            
            float columnHeight = DefaultRowHeight;
            if (columnVariable.size?.Count >= 2 && float.TryParse(columnVariable.size[1], out var resultY))
            {
                columnHeight = resultY;
            }

            var ignoreLayout = columnVariable.ignoreLayout;
            var positionX = 0f;
            var positionY = 0f;
            var positionZ = 0f;
            // Position is read only when all three entries exist, and each entry that fails to
            // parse becomes 0.
            if (columnVariable.position?.Count >= 3)
            {
                float.TryParse(columnVariable.position[0], out var resX);
                float.TryParse(columnVariable.position[1], out var resY);
                float.TryParse(columnVariable.position[2], out var resZ);
                positionX = resX;
                positionY = resY;
                positionZ = resZ;
            }
            
            // With ignoreLayout the header cell is placed at (positionX, positionY) instead of by
            // the row's layout group.
            var cell = ignoreLayout ? CreateTextElement(name, columnWidth, columnHeight, columnVariable.ignoreLayout, positionX, positionY, _rows[0].root, $"r0_c{i}") : CreateTextElement(name, columnWidth, columnHeight, _rows[0].root, $"r0_c{i}");
            _rows[0].Cells.Add(cell);
            
            switch (columnVariable.type)
            {
                case CellType.Text:
                    // One value applies to every data row, while two or more values are read per
                    // row, values[j-1] for row j, so row 1 takes values[0].
                    for (int j = 1; j < _rows.Count; j++)
                    {
                        if (columnVariable.values != null && columnVariable.values.Count > 0)
                        {
                            var value = "";
                            if (columnVariable.values.Count == 1)
                            {
                                // The same marker replacement as for the header text.
                                if (columnVariable.values[0].Contains('$'))
                                {
                                    var splitter      = "$".ToCharArray();
                                    var parsedStrings = columnVariable.values[0].Split(splitter);
                                    for (int l = 0; l < parsedStrings.Length; l++)
                                    {
                                        if (parsedStrings[l].Contains("["))
                                        {
                                            id = parsedStrings[l];
                                            var trimmer = "[]".ToCharArray();
                                            id      = id.Trim(trimmer);
                                            parsedStrings[l] = ExpressionCellItems.Where(a => a.id == id).Select(b => b.item[0][LocalizationSettings.SelectedLocale.Identifier.Code]).FirstOrDefault();
                                        }
                                    }

                                    value = string.Join("", parsedStrings);
                                }
                                else
                                {
                                    value = columnVariable.values[0];
                                }
                            }
                            else
                            {
                                if (columnVariable.values[j-1].Contains('$'))
                                {
                                    var splitter      = "$".ToCharArray();
                                    var parsedStrings = columnVariable.values[j-1].Split(splitter);
                                    for (int l = 0; l < parsedStrings.Length; l++)
                                    {
                                        if (parsedStrings[l].Contains("["))
                                        {
                                            id = parsedStrings[l];
                                            var trimmer = "[]".ToCharArray();
                                            id      = id.Trim(trimmer);
                                            parsedStrings[l] = ExpressionCellItems.Where(a => a.id == id).Select(b => b.item[0][LocalizationSettings.SelectedLocale.Identifier.Code]).FirstOrDefault();
                                        }
                                    }

                                    value = string.Join("", parsedStrings);
                                }
                                else
                                {
                                    value = columnVariable.values[j-1];
                                }
                            }

                            // A third size entry changes the height of the data cells only, since
                            // the header already exists; an unparsable entry sets the height to 0.
                            if (columnVariable.size.Count >= 3)
                            {
                                float.TryParse(columnVariable.size[2], out var result);
                                columnHeight = result;
                            }
                            
                            // Data cells use positionZ as their y position, whereas the header
                            // cell uses positionY.
                            cell = ignoreLayout ? CreateTextElement(value, columnWidth, columnHeight, columnVariable.ignoreLayout, positionX, positionZ, _rows[j].root, $"r{j}_c{i}") : CreateTextElement(value, columnWidth, columnHeight, _rows[j].root, $"r{j}_c{i}");

                            cell.symbol = columnVariable.symbol;
                            _rows[j].Cells.Add(cell);
                        }
                        else
                        {
                            // Without values, the column still gets an empty text cell in every
                            // data row, so the row keeps one cell per column.
                            cell        = ignoreLayout ? CreateTextElement("", columnWidth, columnHeight, columnVariable.ignoreLayout, positionX, positionZ, _rows[j].root, $"r{j}_c{i}") : CreateTextElement("", columnWidth, columnHeight, _rows[j].root, $"r{j}_c{i}");
                            cell.symbol = columnVariable.symbol;
                            _rows[j].Cells.Add(cell);
                        }
                    }
                    break;
                
                // Input cells resolve their initial text the same way as text cells, but they
                // ignore ignoreLayout, position and the third size entry.
                case CellType.Input:
                    for (int j = 1; j < _rows.Count; j++)
                    {
                        if (columnVariable.values != null && columnVariable.values.Count > 0)
                        {
                            var value = "";
                            if (columnVariable.values.Count == 1)
                            {
                                if (columnVariable.values[0].Contains('$'))
                                {
                                    var splitter      = "$".ToCharArray();
                                    var parsedStrings = columnVariable.values[0].Split(splitter);
                                    for (int l = 0; l < parsedStrings.Length; l++)
                                    {
                                        if (parsedStrings[l].Contains("["))
                                        {
                                            id = parsedStrings[l];
                                            var trimmer = "[]".ToCharArray();
                                            id      = id.Trim(trimmer);
                                            parsedStrings[l] = ExpressionCellItems.Where(a => a.id == id).Select(b => b.item[0][LocalizationSettings.SelectedLocale.Identifier.Code]).FirstOrDefault();
                                        }
                                    }

                                    value = string.Join("", parsedStrings);
                                }
                                else
                                {
                                    value = columnVariable.values[0];
                                }
                            }
                            else
                            {
                                if (columnVariable.values[j-1].Contains('$'))
                                {
                                    var splitter      = "$".ToCharArray();
                                    var parsedStrings = columnVariable.values[j-1].Split(splitter);
                                    for (int l = 0; l < parsedStrings.Length; l++)
                                    {
                                        if (parsedStrings[l].Contains("["))
                                        {
                                            id = parsedStrings[l];
                                            var trimmer = "[]".ToCharArray();
                                            id      = id.Trim(trimmer);
                                            parsedStrings[l] = ExpressionCellItems.Where(a => a.id == id).Select(b => b.item[0][LocalizationSettings.SelectedLocale.Identifier.Code]).FirstOrDefault();
                                        }
                                    }

                                    value = string.Join("", parsedStrings);
                                }
                                else
                                {
                                    value = columnVariable.values[j-1];
                                }
                            }
                            
                            // Each input cell reruns the whole Evaluate on every edit.
                            cell        = CreateInputElement(value, columnWidth, columnHeight, _rows[j].root, $"r{j}_c{i}");
                            cell.symbol = columnVariable.symbol;
                            _rows[j].Cells.Add(cell);
                        }
                        else
                        {
                            cell        = CreateInputElement("", columnWidth, columnHeight, _rows[j].root, $"r{j}_c{i}");
                            cell.symbol = columnVariable.symbol;
                            _rows[j].Cells.Add(cell);
                        }
                    }
                    break;
                
                // Every dropdown in the column gets the whole values list as its options. With no
                // values, data rows get no cell for this column, so positional indices for later
                // columns in those rows shift down by one.
                case CellType.Dropdown:
                    for (int j = 1; j < _rows.Count; j++)
                    {
                        if (columnVariable.values != null && columnVariable.values.Count > 0)
                        {
                            cell        = CreateDropdownElement(columnVariable.values, columnWidth, columnHeight, _rows[j].root, $"r{j}_c{i}");
                            cell.symbol = columnVariable.symbol;
                            _rows[j].Cells.Add(cell);  
                        }
                    }
                    break;
                
                default:
                    // Any type other than Text, Input or Dropdown aborts table construction.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    /// <summary>
    /// Layout-driven text cell whose size comes from the LayoutElement preferences set in
    /// CreateGameObject.
    /// </summary>
    private Cell CreateTextElement(string value, float width, float height, Transform parent, string id)
    {
        var go = CreateGameObject(_textPrefabRef, width, height, parent, id);
        
        var cell = go.GetComponent<Cell>();
        cell.dataObject.GetComponent<TextMeshProUGUI>().text = value;

        return cell;
    }

    /// <summary>
    /// Free-positioned text cell: with ignoreLayout set, the row's layout group skips it, so its
    /// explicit sizeDelta (not scaled by the multipliers) and its anchoredPosition relative to the
    /// row decide where it appears.
    /// </summary>
    private Cell CreateTextElement(string value, float width, float height, bool ignoreLayout, float xPos, float yPos, Transform parent, string id)
    {
        var go = CreateGameObject(_textPrefabRef, width, height, parent, id);
        go.GetComponent<LayoutElement>().ignoreLayout = ignoreLayout;
        go.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
        go.GetComponent<RectTransform>().anchoredPosition = new Vector2(xPos, yPos);
        
        var cell = go.GetComponent<Cell>();
        cell.dataObject.GetComponent<TextMeshProUGUI>().text = value;

        return cell;
    }
	
    private Cell CreateInputElement(string value, float width, float height, Transform parent, string id)
    {
        var go = CreateGameObject(_inputPrefabRef, width, height, parent, id);

        var input = go.GetComponent<Cell>();
        input.dataObject.GetComponent<TMP_InputField>().onValueChanged.AddListener(_ =>
        {
            Evaluate();
        });

        // The listener is already attached, so setting a non-empty initial text also runs
        // Evaluate, possibly before later columns or rows have cells; Evaluate's FirstOrDefault
        // lookups skip cells that do not exist yet.
        if (value != "")
        {
            input.dataObject.GetComponent<TMP_InputField>().text = value;
        }
        
        return input;
    }

    /// <summary>
    /// Option 0 is always the "-" placeholder, so option k holds values[k - 1]; e.g. values ["a",
    /// "b"] give the options "-", "a" and "b".
    /// </summary>
    private Cell CreateDropdownElement(IEnumerable<string> columnDataValues, float width, float height, Transform parent, string id)
    {
        var go = CreateGameObject(_dropdownPrefabRef, width, height, parent, id);

        var dropdown = go.GetComponent<Cell>().dataObject.GetComponent<TMP_Dropdown>();
        dropdown.options.Clear();
        dropdown.options.Add(new TMP_Dropdown.OptionData("-"));

        foreach (var columnData in columnDataValues)
        {
            if (columnData.Contains('$'))
            {
                var splitter      = "$".ToCharArray();
                var parsedStrings = columnData.Split(splitter);
                for (int l = 0; l < parsedStrings.Length; l++)
                {
                    if (parsedStrings[l].Contains("["))
                    {
                        // The id parameter is reused for the item lookup; by this point it has
                        // already named the object.
                        id = parsedStrings[l];
                        var trimmer = "[]".ToCharArray();
                        id      = id.Trim(trimmer);
                        parsedStrings[l] = ExpressionCellItems.Where(a => a.id == id).Select(b => b.item[0][LocalizationSettings.SelectedLocale.Identifier.Code]).FirstOrDefault();
                    }
                }

                dropdown.options.Add(new TMP_Dropdown.OptionData(string.Join("", parsedStrings)));
            }
            else
            {
                dropdown.options.Add(new TMP_Dropdown.OptionData(columnData));   
            }
        }

        return go.GetComponent<Cell>();
    }
    
    /// <summary>
    /// Instantiates the prefab under the row and names it "Cell_" plus the id (e.g. Cell_r2_c1). It
    /// pivots the cell top-left and adds a LayoutElement whose preferred size is the requested size
    /// times 1.5 and 2.6.
    /// </summary>
    private GameObject CreateGameObject(GameObject gameObject, float width, float height, Transform parent, string id)
    {
        // worldPositionStays is true, so the instance keeps its world transform; its scale is
        // reset to one right after.
        var go = UnityEngine.Object.Instantiate(gameObject, parent, true);
        go.transform.localScale = Vector3.one;
        go.name = "Cell_" + id;
        (go.transform as RectTransform).pivot = new Vector2(0, 1);
        
        var childLayout = go.AddComponent<LayoutElement>();
        childLayout.preferredWidth = width * RowWidthMultiplier;
        childLayout.preferredHeight = height * RowHeightMultiplier;

        return go;
    }
    
    /// <summary>
    /// Recomputes every solver expression from the current cell text. Because plain formulas run
    /// before the avg/rat pass, an aggregate can read a column that a plain formula has just
    /// written. A plain formula that reads an aggregate's column sees the value from the previous
    /// call.
    /// </summary>
    private void Evaluate()
    {
        if(_solverExpressionsData   == null)
            return;

        foreach (var data in _solverExpressionsData)
        {
            var resultSymbol  = data.ResultSymbol;
         
            string result     = "";
            var expressionText = data.SolverExpression;
            
            // avg and rat are skipped in this first pass and handled in the loop below.
            switch (data.Arg)
            {
                case "avg":
                case "rat":
                    break;

                default:
                {
                    // Each data row gets its own Expression; e.g. "[a] * [b]" on a row where a
                    // reads "2" and b reads "3.5" writes "7".
                    for (int i = 1; i < _rows.Count; i++)
                    {
                        var e = new Expression(expressionText);

                        // Operand names come from whitespace-separated [name] tokens, and only
                        // column variables whose symbol appears there are bound.
                        ParseParameters(expressionText, out var list);
                        for (int j = 0; j < _expressionCellData.columnVariables.Count; j++)
                        {
                            var t = _expressionCellData.columnVariables[j];
                            if (list.Any(a => a == t.symbol))
                            {
                                var inputColumn = _rows[i].Cells.FirstOrDefault(a => a.symbol == t.symbol);
                                if (inputColumn != null)
                                {
                                    var text = "";
                                    // An input field is checked before static text on the same
                                    // object.
                                    if (inputColumn.dataObject.GetComponent<TMP_InputField>() != null)
                                    {
                                        text = inputColumn.dataObject.GetComponent<TMP_InputField>().text;
                                    }
                                    else if(inputColumn.dataObject.GetComponent<TextMeshProUGUI>() != null)
                                    {
                                        text = inputColumn.dataObject.GetComponent<TextMeshProUGUI>().text;
                                    }
                            
                                    // Text that fails to parse with the invariant culture is bound
                                    // as 0 instead of failing the formula; this includes empty
                                    // text and a comma decimal such as "1,5".
                                    if (float.TryParse(text,NumberStyles.Float, _culture, out float value))
                                    {
                                        e.Parameters[t.symbol] = value;
                                    }
                                    else
                                    {
                                        e.Parameters[t.symbol] = 0f;
                                    }   
                                }
                            }
                        }
                        // A row with no cell for the result symbol is skipped after binding, and
                        // nothing is written there.
                        var resCell = _rows[i].Cells.FirstOrDefault(a => a.symbol == resultSymbol);
                        if (resCell == null)
                            continue;
                        try
                        {
                            result = FormatNumber(Convert.ToDouble(e.Evaluate()));
                        }
                        catch (Exception a)
                        {
                            Debug.Log(a);
                            result = "";
                        }
                        finally
                        {
                            // The result is written even when evaluation throws. In that case the
                            // cell is cleared.
                            resCell.dataObject.GetComponent<TextMeshProUGUI>().text = result;
                        }
                    }

                    break;
                }
            }
        }

        foreach (var data in _solverExpressionsData)
        {
            {
                var resultSymbol  = data.ResultSymbol;
                
                var argument      = data.Arg;
                string result = "";

                switch (argument)
                {
                    case "avg":
                    {
                        // The divisor counts all data rows, including rows without a matching cell
                        // or with unparsable text, which add 0 to the sum. For example, the texts
                        // "2", "4" and "" over three rows give 6 / 3 = "2". With no data rows the
                        // float division is 0 / 0, which shows as "-".
                        var count   = _rows.Count - 1;
                        var sum     = 0f;
                        for (int j = 1; j < _rows.Count; j++)
                        {
                            var row         = _rows[j];
                            // For avg, the stored value is the source column's symbol, not a
                            // formula.
                            var inputColumn = row.Cells.FirstOrDefault(a => a.symbol == data.SolverExpression);
                            if (inputColumn == null)
                                continue;

                            string text = "";
                            if (inputColumn.dataObject.GetComponent<TMP_InputField>() != null)
                            {
                                text = inputColumn.dataObject.GetComponent<TMP_InputField>().text;
                            }
                            else if (inputColumn.dataObject.GetComponent<TextMeshProUGUI>() != null)
                            {
                                text = inputColumn.dataObject.GetComponent<TextMeshProUGUI>().text;
                            }
                            
                            
                            if (float.TryParse(text, NumberStyles.Float, _culture, out float value))
                            {
                                sum += value;
                            }
                            else
                            {
                                sum += 0f;
                            }
                        }
                        result = FormatNumber(sum / count);

                        // The same average is written to each row that has a cell with the result
                        // symbol, with the header row included in the scan.
                        for (int j = 0; j < _rows.Count; j++)
                        {
                            var cell = _rows[j].Cells.FirstOrDefault(a => a.symbol == resultSymbol);
                            if (cell == null)
                                continue;
                            
                            cell.dataObject.GetComponent<TextMeshProUGUI>().text = result;
                        }

                        break;
                    }

                    // For each data row, rat writes the previous row's value divided by this row's
                    // value; e.g. 10 in row 1 and 5 in row 2 gives "2" in row 2. Row 1 is compared
                    // with the header row and is skipped when that row has no cell with the
                    // symbol.
                    case "rat":
                    {
                        var current = 0f;
                        var previous = 0f;
                        for (int j = 1; j < _rows.Count; j++)
                        {
                            var row         = _rows[j];
                            var inputColumn = row.Cells.FirstOrDefault(a => a.symbol == data.SolverExpression);
                            if (inputColumn == null)
                                continue;

                            string text = "";
                            if (inputColumn.dataObject.GetComponent<TMP_InputField>() != null)
                            {
                                text = inputColumn.dataObject.GetComponent<TMP_InputField>().text;
                            }
                            else if (inputColumn.dataObject.GetComponent<TextMeshProUGUI>() != null)
                            {
                                text = inputColumn.dataObject.GetComponent<TextMeshProUGUI>().text;
                            }
                            if (float.TryParse(text, NumberStyles.Float, _culture, out float value))
                            {
                                current = value;
                            }
                            else
                            {
                                current = 0f;
                            }

                            inputColumn = _rows[j - 1].Cells.FirstOrDefault(a => a.symbol == data.SolverExpression);
                            if (inputColumn == null)
                                continue;
                            if (inputColumn.dataObject.GetComponent<TMP_InputField>() != null)
                            {
                                text = inputColumn.dataObject.GetComponent<TMP_InputField>().text;
                            }
                            else if (inputColumn.dataObject.GetComponent<TextMeshProUGUI>() != null)
                            {
                                text = inputColumn.dataObject.GetComponent<TextMeshProUGUI>().text;
                            }
                            if (float.TryParse(text, NumberStyles.Float, _culture, out float value2))
                            {
                                previous = value2;
                            }
                            else
                            {
                                previous = 0f;
                            }

                            // Rows are handled independently: current and previous are read anew
                            // for each row, and a row with no result cell is skipped.
                            var resultInputColumn = _rows[j].Cells.FirstOrDefault(a => a.symbol == resultSymbol);
                            if (resultInputColumn == null)
                                continue;
                            
                            // Because the values are floats, a zero divisor gives infinity or NaN
                            // rather than throwing. FormatNumber then shows these as "∞" or "-".
                            result = FormatNumber(previous / current);
                            resultInputColumn.dataObject.GetComponent<TextMeshProUGUI>().text = result;
                        }
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Formats with the invariant culture and at most three decimals, dropping trailing zeros:
    /// 2.34567 gives "2.346", 2.5 gives "2.5" and 4.0 gives "4". Positive and negative infinity
    /// both show as "∞".
    /// </summary>
    private string FormatNumber(double value)
    {
        string result;
        if (double.IsInfinity(value))
        {
            result = "∞";
        }
        else if (double.IsNaN(value))
        {
            result = "-";
        }
        else
        {
            result = value.ToString("0.###", _culture);
        }

        return result;
    }
    
    /// <summary>
    /// Splits on whitespace and keeps tokens that both start with '[' and end with ']', with all
    /// brackets removed, so "[a] + [b] * 2" gives a and b. A bracketed name joined to other
    /// characters, as in "([a]+1)", is not found, and its parameter stays unbound.
    /// </summary>
    private void ParseParameters(string solverExpression, out List<string> list)
    {
        list = solverExpression.Split().Where(x => x.StartsWith("[") && x.EndsWith("]")).Select(x => x.Replace("[", string.Empty).Replace("]", string.Empty)).ToList();
    }

    /// <summary>
    /// Reads a cell by its position in the row's Cells list, with zero-based indices where row 0 is
    /// the header. Static text is checked first, then an input field, then a dropdown, which
    /// returns its selected option text ("-" for the placeholder).
    /// </summary>
    public string GetValue(int columnId, int rowId)
    {
        var dataObject = _rows[rowId].Cells[columnId].dataObject;
        var text       = dataObject.GetComponent<TextMeshProUGUI>();
        if (text != null)
        {
            return text.text;
        }

        var inputField = dataObject.GetComponent<TMP_InputField>();
        if (inputField != null)
        {
            return inputField.text;
        }

        var dropdown = dataObject.GetComponent<TMP_Dropdown>();
        if (dropdown != null)
        {
            return dropdown.options[dropdown.value].text;
        }
		
        return "";
    }

    /// <summary>
    /// Returns the selected option index as text, where "0" is the "-" placeholder and n means
    /// values[n - 1]; a cell that is not a dropdown gives "".
    /// </summary>
    public string GetDropdownId(int columnId, int rowId)
    {
        var dataObject = _rows[rowId].Cells[columnId].dataObject;
        var dropdown = dataObject.GetComponent<TMP_Dropdown>();
        if (dropdown != null)
        {
            return dropdown.value.ToString();
        }

        return "";
    }
    
    /// <summary>
    /// id is an option index that counts the placeholder, so 0 returns "-".
    /// </summary>
    public string GetDropdownValue(int columnId, int rowId, int id)
    {
        var dataObject = _rows[rowId].Cells[columnId].dataObject;
        var dropdown   = dataObject.GetComponent<TMP_Dropdown>();
        if (dropdown != null)
        {
            return dropdown.options[id].text;
        }

        return "";
    }
    
    /// <summary>
    /// Uses the first cell in the row whose symbol matches and returns "" when none does; otherwise
    /// it reads the cell in the same order as the positional overload.
    /// </summary>
    public string GetValue(int rowId, string columnSymbol)
    {
        var dataObject = _rows[rowId].Cells.FirstOrDefault(a => a.symbol == columnSymbol)?.dataObject;
        if (dataObject == null)
        {
            return "";
        }
        
        var text = dataObject.GetComponent<TextMeshProUGUI>();
        if (text != null)
        {
            return text.text;
        }

        var inputField = dataObject.GetComponent<TMP_InputField>();
        if (inputField != null)
        {
            return inputField.text;
        }

        var dropdown = dataObject.GetComponent<TMP_Dropdown>();
        if (dropdown != null)
        {
            return dropdown.options[dropdown.value].text;
        }

        return "";
    }
    
	/// <summary>
	/// Measures in world space: GetWorldCorners fills bottom-left, top-left, top-right and
	/// bottom-right, so corners 0 to 3 give the width and corners 0 to 1 the height, including any
	/// scaling from parents.
	/// </summary>
	public Vector2 GetRectSize(RectTransform rect)
    {
        var worldCorners = new Vector3[4];
        rect.GetWorldCorners(worldCorners);
        return new Vector2(Vector3.Distance(worldCorners[0], worldCorners[3]), Vector3.Distance(worldCorners[0], worldCorners[1]));
    }
}
