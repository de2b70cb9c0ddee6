/*
 * On each editor change, evaluates the stored formula named by _formulaId, resolving row
 * references with _lineId. The result is rounded to two decimals, shown, and stored under _id. It
 * subscribes in OnEnable, so a disabled cell stops updating.
 */
using UnityEngine.UI;
using UnityEngine;

public class TableFormula : MonoBehaviour
{
    public TableEditor _tableEditor;

    public string _lineId;
    public string _id;

    public string _formulaId;

    public Text _txt;

    private void OnEnable()
    {
        _tableEditor.OnChange += ChangleValues;
    }

    private void OnDisable()
    {
        _tableEditor.OnChange -= ChangleValues;
    }

    void ChangleValues()
    {
        var manager = _tableEditor._numerableManager;

        string formula = manager.GetFormula(_formulaId);
        double result = manager.ReplaceAction(formula, _lineId);
        result = System.Math.Round(result, 2);

        _txt.text = result.ToString();

        manager.AddNumber(_id, result);
    }
}
