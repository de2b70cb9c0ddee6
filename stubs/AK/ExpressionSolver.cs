// Stand-in for the AK.ExpressionSolver library: evaluates arithmetic text to a double.
// Written from the callers in src/ only (NumerableManager, whose strings FormulaNumeration and
// double.ToString() build); it is not the published library.
// Syntax: numbers ("12", "0.5", "0,5", "1E-05"), + - * / ^ (right-associative, above unary minus:
// -2^2 = -4), unary + and -, brackets, sqrt(x) and sin(x) (radians). Spaces are ignored.
// Malformed text throws a FormatException.
using System;
using System.Globalization;

namespace AK
{
    public class ExpressionSolver
    {
        private string _text;
        private int _pos;

        public double EvaluateExpression(string formula)
        {
            _text = formula ?? "";
            _pos = 0;
            double value = ParseSum();
            SkipSpaces();
            if (_pos < _text.Length)
                throw Error("unexpected '" + _text[_pos] + "'");
            return value;
        }

        // sum := product (('+' | '-') product)*
        private double ParseSum()
        {
            double value = ParseProduct();
            while (true)
            {
                if (Accept('+'))
                    value += ParseProduct();
                else if (Accept('-'))
                    value -= ParseProduct();
                else
                    return value;
            }
        }

        // product := unary (('*' | '/') unary)*
        private double ParseProduct()
        {
            double value = ParseUnary();
            while (true)
            {
                if (Accept('*'))
                    value *= ParseUnary();
                else if (Accept('/'))
                    value /= ParseUnary();
                else
                    return value;
            }
        }

        // unary := ('-' | '+') unary | power
        private double ParseUnary()
        {
            if (Accept('-'))
                return -ParseUnary();
            if (Accept('+'))
                return ParseUnary();
            return ParsePower();
        }

        // power := primary ('^' unary)?
        private double ParsePower()
        {
            double value = ParsePrimary();
            if (Accept('^'))
                value = Math.Pow(value, ParseUnary());
            return value;
        }

        // primary := number | '(' sum ')' | name '(' sum ')'
        private double ParsePrimary()
        {
            SkipSpaces();
            if (_pos >= _text.Length)
                throw Error("unexpected end");
            char ch = _text[_pos];
            if (ch == '(')
            {
                _pos++;
                double value = ParseSum();
                Expect(')');
                return value;
            }
            if (char.IsDigit(ch) || ch == '.' || ch == ',')
                return ParseNumber();
            if (char.IsLetter(ch))
            {
                int start = _pos;
                while (_pos < _text.Length && char.IsLetter(_text[_pos]))
                    _pos++;
                string name = _text.Substring(start, _pos - start).ToLowerInvariant();
                Expect('(');
                double arg = ParseSum();
                Expect(')');
                switch (name)
                {
                    case "sqrt":
                        return Math.Sqrt(arg);
                    case "sin":
                        return Math.Sin(arg);
                    default:
                        throw Error("unknown function '" + name + "'");
                }
            }
            throw Error("unexpected '" + ch + "'");
        }

        // Digits with '.' or ',' as the decimal point, then an optional exponent ("E-05").
        private double ParseNumber()
        {
            int start = _pos;
            while (_pos < _text.Length && (char.IsDigit(_text[_pos]) || _text[_pos] == '.' || _text[_pos] == ','))
                _pos++;
            if (_pos < _text.Length && (_text[_pos] == 'e' || _text[_pos] == 'E'))
            {
                int p = _pos + 1;
                if (p < _text.Length && (_text[p] == '+' || _text[p] == '-'))
                    p++;
                if (p < _text.Length && char.IsDigit(_text[p]))
                {
                    _pos = p;
                    while (_pos < _text.Length && char.IsDigit(_text[_pos]))
                        _pos++;
                }
            }
            string number = _text.Substring(start, _pos - start).Replace(',', '.');
            double value;
            if (!double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                throw Error("bad number '" + number + "'");
            return value;
        }

        private bool Accept(char ch)
        {
            SkipSpaces();
            if (_pos < _text.Length && _text[_pos] == ch)
            {
                _pos++;
                return true;
            }
            return false;
        }

        private void Expect(char ch)
        {
            if (!Accept(ch))
                throw Error("expected '" + ch + "'");
        }

        private void SkipSpaces()
        {
            while (_pos < _text.Length && char.IsWhiteSpace(_text[_pos]))
                _pos++;
        }

        private FormatException Error(string what)
        {
            return new FormatException("Cannot evaluate \"" + _text + "\": " + what + " at " + _pos);
        }
    }
}
