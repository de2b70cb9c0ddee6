/*
 * A named language entry that sorts by name, then by code.
 */
using System;

namespace Localization
{
    public class Locale : IComparable<Locale>
    {
        public LocaleIdentifier Identifier { get; }
        public string Name { get; }
        
        public Locale(LocaleIdentifier identifier, string name)
        {
            Identifier = identifier;
            Name = name;
        }

        /// <summary>
        /// Ordinal by Name, then by code; any locale sorts after null. Equals is not overridden, so
        /// equality stays by reference.
        /// </summary>
        public int CompareTo(Locale other)
        {
            if (ReferenceEquals(this, other))
                return 0;
            if (ReferenceEquals(null, other))
                return 1;
            var comparison = string.Compare(Name, other.Name, StringComparison.Ordinal);
            if (comparison != 0)
                return comparison;
            return Identifier.CompareTo(other.Identifier);
        }
    }
}
