/*
 * On each editor change, evaluates its own expression _action, with [name] references resolved for
 * row _lineId. The value is rounded to two decimals, shown, and stored under _id.
 */
using UnityEngine.UI;
using UnityEngine;

public class TableSimple : MonoBehaviour
{
    public TableEditor _tableEditor;

    public string _lineId;
    public string _id;

    public string _action;

    public Text _txt;
    void Start()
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

        double result = manager.ReplaceAction(_action, _lineId);
        result = System.Math.Round(result, 2);

        _txt.text = result.ToString();

        manager.AddNumber(_id, result);
    }
}
