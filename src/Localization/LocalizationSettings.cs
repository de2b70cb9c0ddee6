/*
 * Loads interface translations and serves them by numeric id for the selected locale. Init checks
 * a remote status, reads the local translation file, fills the locale list and the
 * id-to-language-to-text database, and picks the starting locale. Only then does it set IsLoaded,
 * which UI components poll. Changing SelectedLocale saves the choice to the user config and calls
 * the registered listeners so labels refresh. Lookups fall back to the second locale in the list
 * and return "..." when nothing is found.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Data;
using Networking;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Utilities;

namespace Localization
{
    /// <summary>
    /// Text id, then language code, to translated string.
    /// </summary>
    public class LocalizedStringDatabase : Dictionary<string, Dictionary<string, string>>
    {
        
    }
    
    public static class LocalizationSettings
    {
        /// <summary>
        /// Set only after Init has built the database and chosen a locale; components wait on it
        /// before reading text.
        /// </summary>
        public static bool IsLoaded;
        public static ILocalesProvider AvailableLocales { get; private set; }
        public static List<Language> languages { get; private set; } = new List<Language>();
        public static List<TextField> textFields { get; private set; } = new List<TextField>();
        public static LocalizedStringDatabase StringDatabase { get; private set; }
        
        private static Locale _selectedLocale;
        
        /// <summary>
        /// Callbacks run by Raise; duplicates are kept, and each unregister removes one occurrence.
        /// </summary>
        private static List<Action> _localizationActions = new List<Action>();
        

        
        public static Locale SelectedLocale
        {
            get => _selectedLocale;
            set
            {
                // Locale has no Equals override, so only an instance from the list is accepted.
                // Any other value, including null, falls back to the first locale, which therefore
                // must exist.
                if (AvailableLocales.Locales.FirstOrDefault(a => a.Equals(value)) != null)
                {
                    _selectedLocale = value;
                    AppData.SelectedLocaleConfig.Value = value.Identifier.Code;
                }
                else
                {
                    _selectedLocale = AvailableLocales.Locales[0];
                    AppData.SelectedLocaleConfig.Value = AvailableLocales.Locales[0].Identifier.Code;
                }
                // Writes the config to disk, then Raise makes each listener re-read its text in
                // the new language.
                Unity.Sample.Core.ConfigVar.SaveChangedVars(PathData.UserConfigFilename);
                Raise();
            }
        }
        
        /// <summary>
        /// Order matters: the database and locales must exist before SetInitialLocale searches
        /// them, and IsLoaded is set last so pollers don't read a half-built state.
        /// </summary>
        public static async Task Init()
        {
            await GetStringDatabase();
            SetInitialLocale();
            IsLoaded = true;
        }

        private static void SetInitialLocale()
        {
            // "none" means no choice has been saved yet: the OS UI language is matched by its
            // two-letter code, such as "de", or else the first locale is used. A saved code that
            // matches no locale leaves the selection null.
            if (AppData.SelectedLocaleConfig.Value == "none")
            {
               _selectedLocale = AvailableLocales.Locales.FirstOrDefault(a => a.Identifier.Code == GetLanguage()) ??
                                 AvailableLocales.Locales[0];
            }
            else
            {
                _selectedLocale = AvailableLocales.Locales.FirstOrDefault(a => a.Identifier.Code == AppData.SelectedLocaleConfig.Value);
            }
        }

        private static async Task GetStringDatabase()
        {
            // Each call starts from fresh, empty collections.
            AvailableLocales = new LocalesProvider();
            StringDatabase = new LocalizedStringDatabase();
            
            string jsonTextfield = "";
            

            // When the remote reports a change, a translations request is sent and then disposed;
            // the local file is read either way.
            if (await IsRemoteChanged())
            {
                var keyValues = new Dictionary<string, string>
                {
                    {"AppToken", "YOUR_APP_TOKEN" }
                };
                UnityWebRequest request = UnityWebRequest.Post("https://translations-api.example/api/physics/get/translations", keyValues);
                request = await HttpDownloader.WebRequest(request, null, new CancellationToken());
                request.Dispose();
            }

            // Read Textfield locale file
            FileHandler.ReadTextFile(PathData.MainBase, out jsonTextfield);
            ParseData(jsonTextfield);

            Debug.Log("Localization preload completed");
        }

        /// <summary>
        /// Returns true when no local date is stored yet or when the stored and remote dates
        /// differ; network and HTTP errors, and exceptions while parsing, all return false.
        /// </summary>
        private static async Task<bool> IsRemoteChanged()
        {
            var keyValues = new Dictionary<string, string>
            {
                {"AppToken", "YOUR_APP_TOKEN" }
            };
            UnityWebRequest request = UnityWebRequest.Post("https://translations-api.example/api/physics/check/status", keyValues);
            request = await HttpDownloader.WebRequest(request, null, new CancellationToken());
            
            try
            {
                if (request.isNetworkError || request.isHttpError)
                {
                    Debug.Log("Error checking translations modified date: " + request.error);
                }
                else
                {
                    JObject modifiedDate = JObject.Parse(request.downloadHandler.text);

                    // The response is parsed before this check, so a malformed body counts as
                    // unchanged even on first run.
                    if (AppData.InterfaceTranslationsModifiedDate.Value == "none")
                    {
                        return true;
                    }
                    
                    var local = DateTime.Parse(AppData.InterfaceTranslationsModifiedDate.Value);
                    var remote = DateTime.Parse(modifiedDate["physics_interface_translation"].ToString());
                    

                    // Any difference counts, so an older remote date also reports a change.
                    return DateTime.Compare(local, remote) != 0;
                }
            }
            catch (Exception e)
            {
                Debug.Log("Error checking translations modified date: " + e.Message);
            }
            finally
            {
                // The request is disposed on every path, including the early return.
                request.Dispose();
            }

            return false;
        }

        /// <summary>
        /// Expects a JSON object with a "lang" array of code and name entries and a "TextField"
        /// array of id entries, whose name list holds code-to-text maps. Empty input logs an error
        /// and leaves locales and database empty.
        /// </summary>
        private static void ParseData(string json)
        {
            if (json == "")
            {
                Debug.LogError("NO TEXTFIELD DATA");
                return;
            }
            
            // Parse Json String
            var jsonObject = JObject.Parse(json);
            
            // Deserialize Languages
            languages = JsonConvert.DeserializeObject<List<Language>>(JArray.Parse(jsonObject["lang"].ToString()).ToString());

            // Locales are added in file order, which decides which locales sit at index 0 and 1
            // for the fallbacks.
            foreach (var language in languages)
            {
               AvailableLocales.AddLocale(new Locale(new LocaleIdentifier(language.code), language.name));
            }
         
            // Deserialize Textfields
            textFields = JsonConvert.DeserializeObject<List<TextField>>(JArray.Parse(jsonObject["TextField"].ToString()).ToString());
            
            foreach (var textField in textFields)
            {
                var name = textField.id.ToString();
                // Only the first map in each name list is used; a repeated id makes Dictionary.Add
                // throw and stops the parse.
                var dict = textField.name[0];
                StringDatabase.Add(name, dict);
            }
        }

        /// <summary>
        /// Looks up the id for the selected locale; if that language is missing or its text is
        /// empty, the text under the second locale's code is used instead. Any exception, such as
        /// an unknown id or a null selected locale, is logged and the same second-locale lookup is
        /// tried. The literal "/n" becomes a platform newline. If every attempt fails, the result
        /// is whatever str holds, which starts as "...".
        /// </summary>
        public static string GetLocalizedString(int id)
        {
            string str = "...";
            try
            {
                str = StringDatabase[id.ToString()].ContainsKey(SelectedLocale.Identifier.Code)
                    ? StringDatabase[id.ToString()][SelectedLocale.Identifier.Code]
                    : StringDatabase[id.ToString()][AvailableLocales.Locales[1].Identifier.Code];
                
                if (string.IsNullOrEmpty(str))
                {
                    try
                    {
                        str = StringDatabase[id.ToString()][AvailableLocales.Locales[1].Identifier.Code];
                        if (str.Contains("/n"))
                        {
                            str = str.Replace("/n", System.Environment.NewLine);
                        }
                        return str;
                    }
                    catch (Exception e)
                    {
                        Debug.Log(string.Format("TextField Data has no default data for id: {0}. {1}", id, e.Message));
                        return str;
                    }
                }
                if (str.Contains("/n"))
                {
                    str = str.Replace("/n", System.Environment.NewLine);
                }
                return str;
            }
            catch (Exception e)
            {
                Debug.Log(string.Format("TextField Data has no element with id: {0}. {1}", id, e.Message));

                try
                {
                    str = StringDatabase[id.ToString()][AvailableLocales.Locales[1].Identifier.Code];
                    if (str.Contains("/n"))
                    {
                        str = str.Replace("/n", System.Environment.NewLine);
                    }
                    return str;
                }
                catch (Exception exception)
                {
                    Debug.Log(string.Format("TextField Data has no default data for id: {0}. {1}", id, exception.Message));
                    return str;
                }
            }
        }

        /// <summary>
        /// A key that is an id reads as the int form does; any other key (an English phrase) is
        /// shown as it is.
        /// </summary>
        public static string GetLocalizedString(string id)
        {
            return int.TryParse(id, out var number) ? GetLocalizedString(number) : id;
        }

        /// <summary>
        /// Reads one language directly with no fallback; any missing key gives "...".
        /// </summary>
        public static string GetLocalizedString(int id, string languageCode)
        {
            try
            {
                return (StringDatabase[id.ToString()][languageCode]);
            }
            catch (Exception)
            {
                Debug.Log("TextField Data has no element with id: " + id);

                return "...";
            }
        }
        
        /// <summary>
        /// Walks backwards so a listener that unregisters itself while running doesn't make the
        /// loop skip another; null entries are passed over.
        /// </summary>
        public static void Raise()
        {
            for (int i = _localizationActions.Count - 1; i >= 0; i--)
            {
                _localizationActions[i]?.Invoke();
            }
        }
        
        public static void RegisterListener(Action action)
        {
            // The same action added twice runs twice per Raise.
            _localizationActions.Add(action);
        }

        public static void UnregisterListener(Action action)
        {
            _localizationActions.Remove(action);
        }

        public static string GetLanguage() 
        {
            CultureInfo ci = CultureInfo.CurrentUICulture;
            
            Debug.Log("CulturalInfo CurrentUICulture: " + ci.Name);
            // For "de-DE" it returns "de"; the invariant culture gives "iv", which no locale has.
            return ci.TwoLetterISOLanguageName;
        }
    }
}
