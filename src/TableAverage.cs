/*
 * On every editor change, averages the non-zero numbers stored under the ids in _ids. The average
 * is rounded to two decimals, shown in _txt and stored under _id.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TableAverage : MonoBehaviour
{
    public TableEditor _tableEditor;

    public List<string> _ids = new List<string>();

    public string _lineId;
    public string _id;

    public Text _txt;

    private void Start()
    {
        _tableEditor.OnChange += ChangeValues;
    }

    private void OnDestroy()
    {
        _tableEditor.OnChange -= ChangeValues;
    }

    void ChangeValues()
    {
        var manager = _tableEditor._numerableManager;

        string formula = "";
        int templatedValues = 0;

        for (int i = 0; i < _ids.Count; i++)
        {
            var number = manager.GetNumber(_ids[i], "");

            // Zero values are skipped and left out of the divisor, so ids holding 1, 0 and 3 give
            // "((1)+(3))/2" = 2.
            if (number == 0)
                continue;

            templatedValues++;

            if (templatedValues > 1) formula += "+";

            formula += "(";
            formula += number.ToString();
            formula += ")";
        }

        // With no non-zero inputs the result is "0", so there is no division by zero.
        if (formula != "")
            formula = "(" + formula + ")" + "/" + templatedValues.ToString();
        else
            formula = "0";

        // The built string contains no [name] tokens, so _lineId has no effect and ReplaceAction
        // only evaluates it.
        double result = manager.ReplaceAction(formula, _lineId);
        result = System.Math.Round(result, 2);

        _txt.text = result.ToString();

        // Storing the average under _id lets other cells' formulas reference it.
        manager.AddNumber(_id, result);
    }
}
