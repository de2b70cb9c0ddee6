/*
 * On each editor change, evaluates the formula named by _formulaId for row _lineId and scales it
 * by multy. The result is rounded to two decimals, shown, and stored under _id.
 */
using UnityEngine.UI;
using UnityEngine;

public class TableFormulaMulty : MonoBehaviour
{
    public TableEditor _tableEditor;

    public string _lineId;
    public string _id;

    public string _formulaId;

    public Text _txt;

    public double multy;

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
        // Scaling happens before rounding, so 0.1234 with multy 100 gives 12.34.
        result *= multy;
        result = System.Math.Round(result, 2);

        _txt.text = result.ToString();

        manager.AddNumber(_id, result);
    }
}
