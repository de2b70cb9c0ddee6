/*
 * On each editor change, evaluates the formula named by _formulaId for row _lineId and rounds it
 * to two decimals. The text shows the absolute value, while the signed result is stored under _id.
 */
using UnityEngine.UI;
using UnityEngine;

public class TableFormulaAbs : MonoBehaviour
{
    public TableEditor _tableEditor;

    public string _lineId;
    public string _id;

    public string _formulaId;

    public Text _txt;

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
        double result = manager.ReplaceAction(formula, _lineId);
        result = System.Math.Round(result, 2);

        // The value is cast to float before Mathf.Abs, so the shown text uses float precision.
        _txt.text = Mathf.Abs((float)result).ToString();

        manager.AddNumber(_id, result);
    }
}
