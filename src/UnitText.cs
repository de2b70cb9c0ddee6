/*
 * General text unit whose _type records whether it acts as operator, number or operand, alongside
 * a displayed label and an id. The type is only stored here and changes no behavior in this class.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnitText : Unit
{
    public enum Type
    {
        isOperator,
        isNumber,
        isOperand,
    }

    public Type _type { get; set; }
    public Text _text;

    public string _id { get; set; }

    public void SetText(string text)
    {
        _text.text = text;
    }

    public void SetType(Type type)
    {
        _type = type;
    }

    public void SetId(string id)
    {
        _id = id;
    }
}
