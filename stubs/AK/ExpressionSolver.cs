// Stand-in for the AK.ExpressionSolver library: evaluates arithmetic text to a double, as
// NumerableManager builds it from formulas and double.ToString(). Syntax: numbers ("12", "0.5",
// "0,5", "1E-05"), + - * / ^ (right-associative, above unary minus: -2^2 = -4), unary + and -,
// brackets, sqrt(x) and sin(x) (radians); spaces are ignored. Malformed text throws a FormatException.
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
            if (Peek() != '\0') throw Error("unexpected '" + _text[_pos] + "'");
            return value;
        }

        // sum := product (('+' | '-') product)*
        private double ParseSum()
        {
            double value = ParseProduct();
            while (true)
                if (Accept('+')) value += ParseProduct();
                else if (Accept('-')) value -= ParseProduct();
                else return value;
        }

        // product := unary (('*' | '/') unary)*
        private double ParseProduct()
        {
            double value = ParseUnary();
            while (true)
                if (Accept('*')) value *= ParseUnary();
                else if (Accept('/')) value /= ParseUnary();
                else return value;
        }

        // unary := ('-' | '+') unary | primary ('^' unary)?
        private double ParseUnary()
        {
            if (Accept('-')) return -ParseUnary();
            if (Accept('+')) return ParseUnary();
            double value = ParsePrimary();
            return Accept('^') ? Math.Pow(value, ParseUnary()) : value;
        }

        // primary := number | '(' sum ')' | name '(' sum ')'
        private double ParsePrimary()
        {
            char ch = Peek();
            int start = _pos;
            if (Accept('('))
            {
                double value = ParseSum();
                Expect(')');
                return value;
            }
            if (char.IsLetter(ch))
            {
                while (_pos < _text.Length && char.IsLetter(_text[_pos])) _pos++;
                string name = _text.Substring(start, _pos - start).ToLowerInvariant();
                Expect('(');
                double arg = ParseSum();
                Expect(')');
                if (name == "sqrt") return Math.Sqrt(arg);
                if (name == "sin") return Math.Sin(arg);
                throw Error("unknown function '" + name + "'");
            }
            // Digits with '.' or ',' as the decimal point, then an optional exponent ("E-05").
            while (_pos < _text.Length && (char.IsDigit(_text[_pos]) || _text[_pos] == '.' || _text[_pos] == ',')) _pos++;
            if (_pos == start) throw Error(ch == '\0' ? "unexpected end" : "unexpected '" + ch + "'");
            if (_pos + 1 < _text.Length && char.ToUpperInvariant(_text[_pos]) == 'E')
            {
                int p = _pos + 1;
                if (_text[p] == '+' || _text[p] == '-') p++;
                if (p < _text.Length && char.IsDigit(_text[p]))
                    for (_pos = p; _pos < _text.Length && char.IsDigit(_text[_pos]); _pos++) { }
            }
            string number = _text.Substring(start, _pos - start).Replace(',', '.');
            if (!double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out double result))
                throw Error("bad number '" + number + "'");
            return result;
        }

        // The next character that is not a space ('\0' at the end).
        private char Peek()
        {
            while (_pos < _text.Length && char.IsWhiteSpace(_text[_pos])) _pos++;
            return _pos < _text.Length ? _text[_pos] : '\0';
        }

        private bool Accept(char ch)
        {
            if (Peek() != ch || ch == '\0') return false;
            _pos++;
            return true;
        }

        private void Expect(char ch)
        {
            if (!Accept(ch)) throw Error("expected '" + ch + "'");
        }

        private FormatException Error(string what) =>
            new FormatException("Cannot evaluate \"" + _text + "\": " + what + " at " + _pos);
    }
}
