/*
 * Holds the available locales in insertion order, which matters because LocalizationSettings picks
 * its fallbacks by index 0 and 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace Localization
{
    [Serializable]
    public class LocalesProvider : ILocalesProvider, IPreloadRequired
    {
        public List<Locale> Locales { get => _locales; private set => _locales = value; }
        private List<Locale> _locales = new List<Locale>();
        
        public void AddLocale(Locale locale)
        {
            Locales.Add(locale);
        }

        public Locale GetLocale(string code)
        {
            // Each lookup returns the first match, or null when no locale has that code.
            return Locales.FirstOrDefault(a => a.Identifier.Code.Equals(code));
        }

        public Locale GetLocale(LocaleIdentifier id)
        {
            return Locales.FirstOrDefault(a => a.Identifier.Equals(id));
        }

        public bool RemoveLocale(Locale locale)
        {
            // Locale keeps reference equality, so only that same instance is removed.
            return Locales.Remove(locale);
        }

        public Task PreloadOperation { get; }
    }
}
