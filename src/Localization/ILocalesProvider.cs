/*
 * Keeps a list of locales, with adding, removing and lookup by string code or by LocaleIdentifier.
 */
using System.Collections.Generic;

namespace Localization
{
  public interface ILocalesProvider
  {
    List<Locale> Locales { get; }

    void AddLocale(Locale locale);
    Locale GetLocale(string code);
    Locale GetLocale(LocaleIdentifier id);
    bool RemoveLocale(Locale locale);
  }
}
