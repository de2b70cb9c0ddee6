/*
 * Value type wrapping a language code, equal and ordered by ordinal comparison of that code.
 */
using System;

namespace Localization
{
    [Serializable]
    public struct LocaleIdentifier : IEquatable<LocaleIdentifier>, IComparable<LocaleIdentifier>
    {
        public string Code { get; }

        public LocaleIdentifier(string code)
        {
            Code = code;
        }

        public bool Equals(LocaleIdentifier other)
        {
            return Code == other.Code;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is LocaleIdentifier))
                return false;
            var identifier = (LocaleIdentifier) obj;
            return Equals(identifier);
        }

        public override int GetHashCode()
        {
            // Null codes hash to 0 and compare equal to each other, which keeps hashing consistent
            // with Equals.
            return Code == null ? 0 : Code.GetHashCode();
        }

        
        public int CompareTo(LocaleIdentifier other)
        {
            // string.Compare puts a null code before any non-null one.
            return string.Compare(Code, other.Code, StringComparison.Ordinal);
        }
    }
}
