/*
 * On every editor change, writes the fixed _number under _id in the shared manager, so formulas
 * can reference it as a constant.
 */
using UnityEngine;

public class TableSetVariable : MonoBehaviour
{
    public TableEditor _tableEditor;

    public string _id;
    public double _number;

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
        _tableEditor._numerableManager.AddNumber(_id, _number);
    }
}
