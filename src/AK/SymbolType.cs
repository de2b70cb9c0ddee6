/*
 * Symbol kinds for expression parsing: values, operators, sub-expressions, powers, strings and
 * custom functions, plus Empty.
 */
using NCalc;
using UnityEngine;
using UnityEngine.Events;

namespace AK 
{ 
    public enum SymbolType
    {
        Empty,
        RealValue,
        OperatorAdd,
        OperatorMultiply,      
        OperatorDivide,
        SubExpression,
        Pow,
        StringLiteral ,
        StringVariable,
        FuncCustom
    }
}
