/*
 * Like the single-replacement cell, but rewrites the stored formula with several old/new text
 * pairs before evaluating it for row _lineId. The result is rounded, shown and stored under _id.
 */
using UnityEngine.UI;
using UnityEngine;

public class TableFormulaReplaceMassive : MonoBehaviour
{
    public TableEditor _tableEditor;

    public string _lineId;
    public string _id;

    public string _formulaId;

    public Text _txt;

    public string[] old_replace;
    public string[] new_replace;

    private void Start()
    {
        _tableEditor.OnChange += ChangleValues;
    }

    private void OnDestroy()
    {
        _tableEditor.OnChange -= ChangleValues;
    }

    void ChangleValues()
    {
        var manager = _tableEditor._numerableManager;

        string formula = manager.GetFormula(_formulaId);

        // Pairs are applied in array order, each to the previous result, so a later pair can
        // rewrite text produced by an earlier one. new_replace needs at least as many entries as
        // old_replace.
        for (int i = 0; i < old_replace.Length; i++) 
        {
            formula = formula.Replace(old_replace[i], new_replace[i]);
        }

        double result = manager.ReplaceAction(formula, _lineId);
        result = System.Math.Round(result, 2);

        _txt.text = result.ToString();

        manager.AddNumber(_id, result);
    }
}
