/*
 * On each editor change, takes the formula named by _formulaId, replaces every occurrence of
 * old_replace with new_replace, and evaluates it for row _lineId. The result is rounded, shown and
 * stored under _id. With "[a]" and "[b]" as the pair, the same formula is computed from b instead
 * of a.
 */
using UnityEngine.UI;
using UnityEngine;

public class TableFormulaReplace : MonoBehaviour
{
    public TableEditor _tableEditor;

    public string _lineId;
    public string _id;

    public string _formulaId;

    public Text _txt;

    public string old_replace;
    public string new_replace;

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
        // GetFormula returns an empty string for unknown ids, and an empty formula evaluates to 0.
        if (formula != null)
            formula = formula.Replace(old_replace, new_replace);
        double result = manager.ReplaceAction(formula, _lineId);
        result = System.Math.Round(result, 2);

        _txt.text = result.ToString();

        manager.AddNumber(_id, result);
    }
}
