/*
 * Operator unit that shows a label and carries a string id, which is set directly through its
 * property.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnitOperator : Unit
{
    public Text _text;

    public string _id { get; set; }

    public void SetText(string text)
    {
        _text.text = text;
    }
}
