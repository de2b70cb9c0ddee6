/*
 * Central store of named numbers, formula strings and text values, and the evaluator for formulas.
 * A formula can reference other entries as [name]. ReplaceAction swaps each reference for its
 * current number, which may itself come from evaluating another stored formula. It then hands the
 * plain expression to ExpressionSolver. ChangeValues raises OnChange, and the table scripts
 * respond by recomputing and writing results back through AddNumber.
 */
using System.Collections.Generic;
using UnityEngine;
using AK;

public class NumerableManager : MonoBehaviour
{
    /// <summary>
    /// GetNumber checks this dictionary before _formuls, so a plain number shadows a formula with
    /// the same id.
    /// </summary>
    Dictionary<string, double> _variables = new Dictionary<string, double>();
    Dictionary<string, string> _formuls = new Dictionary<string, string>();
    Dictionary<string, string> _textedVariabled = new Dictionary<string, string>();

    /// <summary>
    /// Raised only through ChangeValues; adding numbers, formulas or texts here does not raise it.
    /// </summary>
    public event System.Action OnChange;

    public void ChangeValues()
    {
        OnChange?.Invoke();
    }

    /// <summary>
    /// Inserts or overwrites without raising OnChange, so listeners see the new value only on the
    /// next ChangeValues.
    /// </summary>
    public void AddNumber(string id, double number)
    {
        if (_variables.ContainsKey(id))
        {
            _variables[id] = number;
            return;
        }

        _variables.Add(id, number);
    }

    /// <summary>
    /// Returns a stored number if one exists, otherwise evaluates a stored formula, passing lineId
    /// on to its bracket references; unknown ids give 0.
    /// </summary>
    public double GetNumber(string id, string lineId = "")
    {
        double number = 0.0f;

        if (_variables.ContainsKey(id))
            number = _variables[id];
        else if (_formuls.ContainsKey(id))
            number = ReplaceAction(_formuls[id], lineId);

        return number;
    }

    public void AddFormula(string id, string formula)
    {
        if (_formuls.ContainsKey(id))
        {
            _formuls[id] = formula;
            return;
        }

        _formuls.Add(id, formula);
    }

    /// <summary>
    /// Unknown ids yield an empty string, which ReplaceAction evaluates as 0.
    /// </summary>
    public string GetFormula(string id)
    {
        string str = string.Empty;

        if (_formuls.ContainsKey(id))
            str = _formuls[id];

        return str;
    }

    public void AddTextedVariable(string id, string text)
    {
        if (_textedVariabled.ContainsKey(id))
        {
            _textedVariabled[id] = text;
            return;
        }

        _textedVariabled.Add(id, text);
    }

    /// <summary>
    /// Unknown ids yield null, unlike GetFormula's empty string.
    /// </summary>
    public string GetTextedVariable(string id)
    {
        string text = null;

        if (_textedVariabled.ContainsKey(id))
            text = _textedVariabled[id];

        return text;
    }


    public double ReplaceAction(string action, string lineId = "")
    {
        // Null or empty input returns 0 before any substitution.
        if (action == "" || action == null) return 0.0;
        action = ReplaceId(action, lineId);

        return SolveString(action);
    }

    /// <summary>
    /// Replaces each [name] token with a number. If the name has no letter 'l', lineId is appended
    /// before lookup, so with lineId "2" the token "[a]" reads "a2". If the name contains 'l', it
    /// is looked up as written and lineId is passed on to any formula it resolves to. Every
    /// occurrence of the token in the string is replaced at once.
    /// </summary>
    private string ReplaceId(string action, string lineId = "")
    {
        char[] chars = action.ToCharArray();

        bool inBrackets = false;
        string text = string.Empty;

        for (int i = 0; i < chars.Length; i++)
        {
            if (chars[i] == '[')
                inBrackets = true;
            // The closing bracket is appended here, while inBrackets is still set from '[', so
            // text equals the full token including both brackets for the Replace below.
            if (chars[i] == ']')
            {
                text += "]";
                inBrackets = false;

                string textFormula = text.Replace("[", "").Replace("]", "");

                double number = 0.0f;

                if (!textFormula.Contains("l"))
                {
                    // Logs the composed id and its value to the Unity console before the lookup
                    // used for substitution.
                    print(textFormula + lineId + " " + GetNumber(textFormula + lineId, "").ToString());
                    number = GetNumber(textFormula + lineId);
                }
                else
                {
                    number = GetNumber(textFormula, lineId);
                }

                action = action.Replace(text, number.ToString());

                text = string.Empty;
            }

            if (inBrackets)
                text += chars[i];
        }

        return action;
    }

    /// <summary>
    /// NaN and infinite results are both reported as 0, so callers always get a finite number.
    /// </summary>
    public double SolveString(string action)
    {
        if (action == null)
            return 0.0;

        ExpressionSolver expressionSolver = new ExpressionSolver();

        double result = expressionSolver.EvaluateExpression(action);

        if (double.IsNaN(result))
            result = 0.0;
        if (double.IsInfinity(result))
            result = 0.0;

        return result;
    }
}
