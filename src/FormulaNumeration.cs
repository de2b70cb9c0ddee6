/*
 * Turns a UI formula into an expression string by reading each child's name under a Transform as a
 * token. Consecutive number tokens are joined into one parenthesised literal. Each identifier
 * token is replaced by a value from _variables, or by its own name plus "100" in check mode.
 * Division and Radical children are numerated recursively from fixed child slots. The joined text
 * then gets implicit multiplication, dangling operators are removed, and doubled signs are
 * collapsed. A leading '*' or a trailing operator, or an empty bracket group, makes the result
 * "0".
 */
using System.Collections.Generic;
using UnityEngine;

public class FormulaNumeration : MonoBehaviour
{
    /// <summary>
    /// Text substituted for each "ID:" token outside check mode; the key must exist or the lookup
    /// throws.
    /// </summary>
    public Dictionary<string, string> _variables = new Dictionary<string, string>();

    public NumerableManager _numerableManager;

    /// <summary>
    /// With isCheck, each "ID:a" becomes "(a100)" instead of a dictionary lookup, so no stored
    /// values are needed.
    /// </summary>
    public string Numerate(Transform content, bool isCheck = false)
    {
        string actions = string.Empty;

        for (int i = 0; i < content.childCount; i++)
        {
            string currentName = content.GetChild(i).name;
            // Neighbour names stay empty at both ends, so the first and last children never count
            // as following or preceding a number.
            string nameLast = string.Empty, nameNext = string.Empty;

            if (i != 0)
                nameLast = content.GetChild(i - 1).name;
            if (i != content.childCount - 1)
                nameNext = content.GetChild(i + 1).name;

            if (currentName.Contains("Number:"))
            {
                currentName = currentName.Replace("Number:", "");

                // Runs of number children form one literal, e.g. "Number:1" then "Number:2" give
                // "(1" and "2)", joined as "(12)".
                if (!nameLast.Contains("Number:"))
                    currentName = "(" + currentName;
                if (!nameNext.Contains("Number:"))
                    currentName += ")";

                // A number right after Square is prefixed with '*', so Square then "Number:3"
                // yields "^2*(3".
                if (nameLast == "Square")
                {
                    currentName = "*" + currentName;
                }
            }
            if (currentName.Contains("ID:"))
            {
                currentName = currentName.Replace("ID:", "");


                if (!isCheck)
                    currentName = "(" + _variables[currentName] + ")";
                if (isCheck)
                    currentName = "(" + currentName + "100)";

                if (nameLast == "Square")
                    currentName = "*" + currentName;
            }

            if (currentName == "Division")
            {
                currentName = string.Empty;

                // The numerator is taken from child 1 and the denominator from child 2, each
                // numerated recursively into "((top)/(bot))"; if either slot is empty the division
                // adds nothing.
                Transform division = content.GetChild(i);

                Transform top = division.GetChild(1);
                Transform bot = division.GetChild(2);

                if (top.childCount > 0 && bot.childCount > 0)
                {
                    string topStr = string.Empty, botStr = string.Empty;

                    topStr = "(" + Numerate(top, isCheck) + ")";
                    botStr = "(" + Numerate(bot, isCheck) + ")";

                    currentName = "(" + topStr + "/" + botStr + ")";
                }
            }

            if (currentName == "Square")
            {
                currentName = string.Empty;
                currentName += "^2";
            }

            if (currentName == "Radical")
            {
                currentName = string.Empty;

                // The radicand is read from child 3 of the Radical child.
                Transform radical = content.GetChild(i).GetChild(3);
                string str = Numerate(radical, isCheck);

                currentName = "(sqrt(" + str + "))";
            }

            // "sin(" and "(" each open two groups and ")" closes two, so brackets stay balanced.
            // An opening bracket directly followed by ")" makes this whole level return "0".
            if (currentName == "sin(")
            {
                currentName = "(sin(";
                if (nameNext == ")")
                    return "0";
            }

            if (currentName == "(")
            {
                currentName = "((";

                if (nameNext == ")")
                    return "0";
            }
            if (currentName == ")")
            {
                currentName = "))";
            }

            actions += currentName;
        }

        // Adjacent groups multiply, e.g. "(2)(3)" becomes "(2)*(3)".
        actions = actions.Replace(")(", ")*(");

        // Removes an operator that directly precedes a closing bracket, e.g. "(2+)" becomes "(2)".
        actions = actions.Replace("*)", ")").Replace("-)", ")").Replace("+)", ")");
        // Empty groups count as zero, so an empty radical "sqrt()" becomes "sqrt(0)".
        actions = actions.Replace("()", "(0)").Replace("()", "(0)");

        // ReplaceSimpleActions rewrites only pairs made of '+' and '-'.
        if (actions.Contains("++") || actions.Contains("--") || actions.Contains("**"))
        {
            actions = ReplaceSimpleActions(actions);
        }

        if (actions != "")
        {
            // A leading '-' is allowed, but a leading '*' or a trailing operator makes the result
            // "0".
            if (actions[0] == '*')
                return "0";

            char last = actions[actions.Length - 1];

            if ((last == '+') || (last == '-') || (last == '*'))
                return "0";
        }

        return actions;
    }

    /// <summary>
    /// Repeats its four rewrites until a pass changes nothing. For example, "1---2" becomes "1+-2",
    /// then "1-2".
    /// </summary>
    string ReplaceSimpleActions(string formula)
    {
        bool done = true;

        if (formula.Contains("--"))
        {
            done = false;

            formula = formula.Replace("--", "+");
        }
        if (formula.Contains("+-"))
        {
            done = false;

            formula = formula.Replace("+-", "-");
        }
        if (formula.Contains("-+"))
        {
            done = false;

            formula = formula.Replace("-+", "-");
        }
        if (formula.Contains("++"))
        {
            done = false;

            formula = formula.Replace("++", "+");
        }

        // Each rewrite turns two characters into one, so every recursive pass works on a shorter
        // string and the recursion ends.
        if (!done)
        {
            formula = ReplaceSimpleActions(formula);
            done = true;
        }

        return formula;
    }
}
