/*
 * Handles licensing against a remote app server: reachability checks, token verification, login or
 * registration, key registration, a version check, and an encrypted local licence record used when
 * the server cannot be reached. Every request goes through the shared WebRequestHelper. A public
 * Cor* method builds a WWWForm, attaches a private handler to a helper delegate and sends. That
 * handler detaches itself and starts a *Show coroutine, which waits 0.2 s, parses the JSON reply
 * and raises an event carrying an EConnection or EActivationKey state. Results come only through
 * these events, because the returned IEnumerators finish at once or after one frame. Hardware
 * values in _params are sent to the server and are also written to, and compared against, the
 * licence record kept by SavedKeyHelper.
 */
using System;
using System.Collections;
using System.Linq;
using Default.ActivationSettings.Core;
using Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Networking;
using Object = UnityEngine.Object;

namespace Core.Activation
{
    public class ActivationManager : IActivationManager
    {
        #region Variables

        /// <summary>
        /// Raised with true when the running build counts as current and with false when an update
        /// is needed; CheckAppVersionShow decides which, using a different rule for testers.
        /// </summary>
        public event Action<bool> OnAppVersion;

        /// <summary>
        /// Values in a fixed order: index 0 app, 1 comp, 2 cpu, 3 gpu, 4 ram. Filled at
        /// construction and refreshed before each token verification. Every form and SavedKeyCheck
        /// index it directly, so it needs at least five entries.
        /// </summary>
        private string[] _params;
        private readonly IHarwareInfoSettings _hardwareInfoSettings;
        private readonly WebRequestHelper _webRequestHelper;
        /// <summary>
        /// Busy flag shared by login/registration and key registration. While it is set, a second
        /// CorAddNewUser or CorAddActivationKey returns without sending. AddNewUserShow and
        /// AddActivationKeyShow clear it when a reply arrives.
        /// </summary>
        private bool _isAddParameters;
        /// <summary>
        /// False by default, so both connection checks do nothing until
        /// SetCheckNetworkEnabled(true) is called.
        /// </summary>
        private bool _isCheckConnectionEnabled;

        #endregion

        #region Events

        /// <summary>
        /// Each event starts with an empty handler, so it is never null and can be raised with no
        /// subscribers.
        /// </summary>
        public event Action<EConnection> OnCheckConnectionInternet = connection => { };
        public event Action<EConnection> OnCheckConnectionServer = connection => { };
        public event Action<EActivationKey> OnActivationKey = key => { };
        public event Action<EActivationKey> OnUserCheck = key => { };
        
        #endregion

        #region Functions

        public void SetCheckNetworkEnabled(bool value)
        {
            _isCheckConnectionEnabled = value;
        }

        #endregion

        #region Constructor

        public ActivationManager(WebRequestHelper webRequestHelper)
        {
            _webRequestHelper = webRequestHelper;
            _hardwareInfoSettings = new HarwareInfoSettings();
            _params = _hardwareInfoSettings.GetHarwareInfoSettings();
        }

        #endregion

        #region Connection Check

        public IEnumerator CorCheckConnectionInternet()
        {
            if (!_isCheckConnectionEnabled)
            {
                yield break;
            }

            // Loading is raised before the request so listeners can show progress; Online or
            // Offline follows later from CheckConnectionInternetShow.
            OnCheckConnectionInternet?.Invoke(EConnection.Loading);

            // Subscribed before the check starts so the result cannot be missed; the handler
            // removes itself on its first call.
            _webRequestHelper.isConnection += CheckConnectionInternet;
            ExtensionCoroutine.Instance.StartExtendedCoroutineNoWait(_webRequestHelper.IsConnectionCheck("https://google.com"));

            yield return null;
        }

        /// <summary>
        /// Receives the reachability result. It unsubscribes first so that a later check does not
        /// call this handler a second time.
        /// </summary>
        private void CheckConnectionInternet(bool val)
        {
            _webRequestHelper.isConnection -= CheckConnectionInternet;
            ExtensionCoroutine.Instance.StartExtendedCoroutineNoWait(CheckConnectionInternetShow(val));
        }

        private IEnumerator CheckConnectionInternetShow(bool val)
        {
            // Waits 0.2 s before raising the result, as every *Show coroutine in this class does.
            yield return new WaitForSeconds(0.2f);

            if (val)
            {
                OnCheckConnectionInternet?.Invoke(EConnection.Online);
                Debug.Log("internet connection is success");
            }
            else
            {
                OnCheckConnectionInternet?.Invoke(EConnection.Offline);
                Debug.Log("internet connection is fail");
            }
        }

        public IEnumerator CorCheckConnectionServer()
        {
            if (!_isCheckConnectionEnabled)
            {
                yield break;
            }

            OnCheckConnectionServer?.Invoke(EConnection.Loading);

            _webRequestHelper.isConnection += CheckConnectionServer;
            // Same pattern as the internet check, aimed at the app server. Any response without a
            // network error counts as reachable, including HTTP error statuses, because
            // IsConnectionCheck tests only isNetworkError.
            ExtensionCoroutine.Instance.StartExtendedCoroutineNoWait(_webRequestHelper.IsConnectionCheck("https://app-server.example"));

            yield return null;
        }

        private void CheckConnectionServer(bool val)
        {
            _webRequestHelper.isConnection -= CheckConnectionServer;
            ExtensionCoroutine.Instance.StartExtendedCoroutineNoWait(CheckConnectionServerShow(val));
        }

        private IEnumerator CheckConnectionServerShow(bool val)
        {
            yield return new WaitForSeconds(0.2f);

            if (val)
            {
                OnCheckConnectionServer?.Invoke(EConnection.Online);
                Debug.Log("server connection is success");
            }
            else
            {
                OnCheckConnectionServer?.Invoke(EConnection.Offline);
                Debug.Log("server connection is fail");
            }
        }
        
        #endregion

        #region Activation Code

        /// <summary>
        /// Verifies the saved token with the server. OnActivationKey raises KeyCheck at once, then
        /// KeyValid, KeyExpired, AuthFailed or KeyFailed from CheckActivationKeyShow.
        /// </summary>
        public IEnumerator CorCheckActivationKey()
        {
            OnActivationKey?.Invoke(EActivationKey.KeyCheck);

            // Refreshes the hardware values so that the request and any licence record written
            // afterwards describe the current machine.
            _params = _hardwareInfoSettings.GetHarwareInfoSettings();

            var token = "";
            if (PlayerPrefs.HasKey("TOKEN"))
            {
                token = PlayerPrefs.GetString("TOKEN");
            }

            WWWForm form = new WWWForm();

            // On a first run no token is saved, so the field is left out rather than sent empty.
            if (token != "")
            {
                form.AddField("token", token);
            }

            form.AddField("app", _params[0]);
            form.AddField("comp", _params[1]);
            form.AddField("cpu", _params[2]);
            form.AddField("gpu", _params[3]);
            form.AddField("ram", _params[4]);
            form.AddField("version", Application.version);

            _webRequestHelper.receiveGetResponse += CheckActivationKey;
            _webRequestHelper.SendGetResponse("https://app-server.example/api/v2/token/verify", form);

            yield return null;
        }

        private void CheckActivationKey(string val)
        {
            _webRequestHelper.receiveGetResponse -= CheckActivationKey;
            ExtensionCoroutine.Instance.StartExtendedCoroutineNoWait(CheckActivationKeyShow(val));
        }

        private IEnumerator CheckActivationKeyShow(string val)
        {
            yield return new WaitForSeconds(0.2f);

            JObject data = JObject.Parse(val);
            // Json.NET renders a boolean true as "True", so this test matches both a JSON true and
            // the string "True".
            if (data["success"].ToString() == "True")
            {
                // The token in the reply replaces the saved one.
                PlayerPrefs.SetString("TOKEN", data["token"].ToString());
                PlayerPrefs.Save();

                // Refreshes the encrypted licence record with the activation and expiry dates and
                // the current hardware values before KeyValid is announced.
                yield return ExtensionCoroutine.Instance.StartExtendedCoroutine(CorUpdateActivationInfo());

                OnActivationKey?.Invoke(EActivationKey.KeyValid);
                Debug.Log("key is valid");
            }
            else
            {
                // Message strings must match exactly. They come from the server, or, for
                // "networkError", from WebRequestHelper when the request fails.
                switch (data["message"].ToString())
                {
                    case "key_expired":
                        OnActivationKey?.Invoke(EActivationKey.KeyExpired);
                        break;
                    case "Authentication failed.":
                        OnActivationKey?.Invoke(EActivationKey.AuthFailed);
                        break;
                    // Only for a networkError reply does the local licence record decide. If
                    // SavedKeyCheck passes, the key counts as valid offline; otherwise this case
                    // is skipped and default raises KeyFailed.
                    case "networkError" when SavedKeyCheck():
                        //override to continue with offline key if exist and valid;
                        OnActivationKey?.Invoke(EActivationKey.KeyValid);
                        Debug.Log("SAVED KEY IS VALID");
                        // Leaves before the message is logged below.
                        yield break;
                    default:
                        OnActivationKey?.Invoke(EActivationKey.KeyFailed);
                        Debug.Log("NO SAVED KEY OR NOT VALID");
                        break;
                }

                Debug.Log(data["message"].ToString());
            }
        }

        #endregion

        #region User Registration

        /// <summary>
        /// Logs in or registers through the server and reports through OnUserCheck: AuthCheck at
        /// once, then AuthDemo or a result from AddNewUserShow.
        /// </summary>
        public IEnumerator CorAddNewUser(User newUser)
        {
            OnUserCheck?.Invoke(EActivationKey.AuthCheck);
            // The demo flag is stored and the config saved before any branch, so both happen even
            // when no request is sent.
            Data.AppData.IgnoreRememberMe.Value = newUser.isDemo.ToString();
            Unity.Sample.Core.ConfigVar.SaveChangedVars(Data.PathData.UserConfigFilename);

            // Demo users skip the server. This check comes before the busy check, so it works
            // while another request is pending.
            if (newUser.isDemo > 0)
            {
                OnUserCheck?.Invoke(EActivationKey.AuthDemo);
                yield break;
            }

            // The call is dropped silently while another login, registration or key registration
            // is in flight, and no event follows AuthCheck.
            if (_isAddParameters)
            {
                yield break;
            }

            _isAddParameters = true;

            var url = "";
            WWWForm form = new WWWForm();

            // key selects the endpoint. Exactly "login" logs in; any other value registers a new
            // account with a name and a uniqueness check.
            if (newUser.key == "login")
            {
                url = "https://app-server.example/api/v3/auth/login";
                form.AddField("app", _params[0]);
                form.AddField("email", newUser.email);
                form.AddField("password", newUser.password);
            }
            else
            {
                url = "https://app-server.example/api/v3/auth/registration";
                form.AddField("app", _params[0]);
                form.AddField("name", newUser.username);
                form.AddField("email", newUser.email);
                form.AddField("password", newUser.password);
                form.AddField("checkUnique", "true");
            }

            _webRequestHelper.receiveGetResponse += AddNewUser;
            _webRequestHelper.SendGetResponse(url, form);

            yield break;
        }

        private void AddNewUser(string val)
        {
            _webRequestHelper.receiveGetResponse -= AddNewUser;
            ExtensionCoroutine.Instance.StartExtendedCoroutineNoWait(AddNewUserShow(val));
        }

        private IEnumerator AddNewUserShow(string val)
        {
            yield return new WaitForSeconds(0.2f);
            JObject data = JObject.Parse(val);
            if (data["success"].ToString() == "True")
            {
                PlayerPrefs.SetString("TOKEN", data["token"].ToString());
                PlayerPrefs.Save();

                // hasKey says whether the account already owns an activation key: AuthSuccessKey
                // if the server sends "True", AuthSuccess otherwise.
                OnUserCheck?.Invoke(data["hasKey"].ToString() == "True" ? EActivationKey.AuthSuccessKey : EActivationKey.AuthSuccess);

                _isAddParameters = false;

                Debug.Log("user is valid");
            }
            else
            {
                // Messages are matched by substring. A message that fits none of the three cases
                // raises no OnUserCheck event and is only logged.
                if (data["message"].ToString().Contains("Authentication failed."))
                {
                    OnUserCheck?.Invoke(EActivationKey.AuthFailed);
                }
                else if (data["message"].ToString().Contains("networkError"))
                {
                    OnUserCheck?.Invoke(EActivationKey.NetworkError);
                }
                else if (data["message"].ToString().Contains("The email has already been taken."))
                {
                    OnUserCheck?.Invoke(EActivationKey.AuthExist);
                }

                Debug.Log(data["message"].ToString());
            }

            // Clears the busy flag on every reply, success or failure, so the next request can go
            // out.
            _isAddParameters = false;
        }

        #endregion

        #region Key Registration

        /// <summary>
        /// Registers a key entered by the user for this machine, sending the saved token and the
        /// hardware values; results come through OnActivationKey.
        /// </summary>
        public IEnumerator CorAddActivationKey(string key)
        {
            // KeyCheck fires even when the busy check below drops the call.
            OnActivationKey?.Invoke(EActivationKey.KeyCheck);

            if (_isAddParameters)
            {
                yield break;
            }

            _isAddParameters = true;

            WWWForm form = new WWWForm();
            form.AddField("app", _params[0]);
            form.AddField("key", key);
            // PlayerPrefs.GetString returns an empty string when no token is saved, so this field
            // is always present, unlike in CorCheckActivationKey.
            form.AddField("token", PlayerPrefs.GetString("TOKEN"));
            form.AddField("comp", _params[1]);
            form.AddField("cpu", _params[2]);
            form.AddField("gpu", _params[3]);
            form.AddField("ram", _params[4]);
            form.AddField("version", Application.version);

            _webRequestHelper.receiveGetResponse += AddActivationKey;
            _webRequestHelper.SendGetResponse("https://app-server.example/api/v3/key/registration", form);

            yield break;
        }

        private void AddActivationKey(string val)
        {
            _webRequestHelper.receiveGetResponse -= AddActivationKey;
            ExtensionCoroutine.Instance.StartExtendedCoroutineNoWait(AddActivationKeyShow(val));
        }

        private IEnumerator AddActivationKeyShow(string val)
        {
            yield return new WaitForSeconds(0.2f);

            JObject data = JObject.Parse(val);
            if (data["success"].ToString() == "True")
            {
                PlayerPrefs.SetString("TOKEN", data["token"].ToString());
                PlayerPrefs.Save();

                yield return ExtensionCoroutine.Instance.StartExtendedCoroutine(CorUpdateActivationInfo());

                OnActivationKey?.Invoke(EActivationKey.KeyValid);

                _isAddParameters = false;

                Debug.Log("key is valid");
            }
            else
            {
                // A token mismatch is reported as KeyExpired, a full device list as KeyFull, and
                // any other message as KeyFailed.
                if (data["message"].ToString().Contains("Token mismatch."))
                {
                    OnActivationKey?.Invoke(EActivationKey.KeyExpired);
                }
                else if (data["message"].ToString().Contains("Registered device limit has been reached."))
                {
                    OnActivationKey?.Invoke(EActivationKey.KeyFull);
                }
                else
                {
                    OnActivationKey?.Invoke(EActivationKey.KeyFailed);
                }

                Debug.Log(data["message"].ToString());
            }

            _isAddParameters = false;
        }

        #endregion

        #region Update App Version

        /// <summary>
        /// Asks the server for the product's version data; CheckAppVersion decides what to do with
        /// the reply.
        /// </summary>
        public IEnumerator CorCheckAppVersion()
        {
            var form = new WWWForm();
            form.AddField("app", _params[0]);

            _webRequestHelper.receiveGetResponse += CheckAppVersion;
            _webRequestHelper.SendGetResponse("https://app-server.example/api/v3/product/version", form);

            yield break;
        }

        private void CheckAppVersion(string val)
        {
            _webRequestHelper.receiveGetResponse -= CheckAppVersion;
            // A reply without a "success" key is the version payload itself. A reply with success
            // "False", including the networkError reply from WebRequestHelper, calls
            // ContinueWithCurrentVersion(false). Any other success value does nothing.
            if (JObject.Parse(val)["success"] == null)
            {
                ExtensionCoroutine.Instance.StartExtendedCoroutineNoWait(CheckAppVersionShow(val));
                return;
            }

            if (JObject.Parse(val)["success"].ToString() == "False")
            {
                ActivationController.Instance.ContinueWithCurrentVersion(false);
            }
        }

        private IEnumerator CheckAppVersionShow(string val)
        {
            yield return new WaitForSeconds(0.2f);

            JObject data = JObject.Parse(val);
            var currentVersion = Application.version;
            // Used only as Data.AppData.UpdateVersion when the check finds the build out of date.
            var versionBeta = data["version"].ToString();

            // "download" holds an array of entries, each with version, link and linkType.
            var listUpdateData = JsonConvert.DeserializeObject<AppUpdateLinkData[]>(data["download"].ToString());
            var isCorrectVersion = true;

            // Testers (PARTICIPATE_IN_TESTING = 1) compare against the highest version of any
            // entry. Everyone else compares against the windows_final or url_win entry.
            if (PlayerPrefs.GetInt("PARTICIPATE_IN_TESTING") == 1)
            {
                var listVersions = listUpdateData.ToList();
                // Sorted ascending by ConvertVersion, so Last() is the newest; an empty array
                // makes Last() throw.
                listVersions.Sort(CompareAppVersions);
                var lastDownloadData = listVersions.Last();

                AppSettings.updateVersion = lastDownloadData.version;
                AppSettings.updateUrlWin = lastDownloadData.link;
                Data.ApiData.UpdateUrl = AppSettings.updateUrlWin;
                
                isCorrectVersion = ConvertVersion(Application.version) >= ConvertVersion(AppSettings.updateVersion);
            }
            else
            {
                // Prefers a "windows_final" entry, then "url_win"; if neither exists, the first
                // entry is used.
                var downloadUrlData = listUpdateData.FirstOrDefault(link => link.linkType == "windows_final") 
                                      ?? listUpdateData.FirstOrDefault(link => link.linkType == "url_win");

                // Errors while picking the entry, such as an empty array leaving lastDownloadData
                // null, are logged, and the earlier AppSettings values stay as they were.
                try
                {
                    var listVersions = listUpdateData.ToList();
                    var lastDownloadData = downloadUrlData ?? listVersions.FirstOrDefault();

                    AppSettings.updateVersion = lastDownloadData.version;
                    AppSettings.updateUrlWin = lastDownloadData.link;
                }
                catch (Exception e)
                {
                    Debug.Log(e);
                }

                // Non-testers take their update URL from the separate "windows_beta" field, not
                // from the chosen entry.
                Data.ApiData.UpdateUrl = data["windows_beta"].ToString();
                // Here the version strings must match exactly, so a build newer than the server's
                // also counts as incorrect.
                isCorrectVersion = Application.version.Equals(AppSettings.updateVersion);
            }

            if (isCorrectVersion)
            {
                Debug.Log("version is correct");
                OnAppVersion?.Invoke(true);
            }
            else
            {
                Data.AppData.UpdateVersion = versionBeta;
                Debug.Log("version is incorrect");
                OnAppVersion?.Invoke(false);
            }
        }

        private int CompareAppVersions(AppUpdateLinkData x, AppUpdateLinkData y)
        {
            return CompareStringVersions(x.version, y.version);
        }

        private int CompareStringVersions(string v1, string v2)
        {
            var x1 = ConvertVersion(v1);
            var x2 = ConvertVersion(v2);

            return x1.CompareTo(x2);
        }

        private Version ConvertVersion(string version)
        {
            var suffixType = new[] {'a', 'b', 'f'};
            var lastIndexOfSuffix = version.LastIndexOfAny(suffixType);
            var versionSuffixType = version[lastIndexOfSuffix];
            var suffixTypeMultiplayer = GetBuildVersionMultiplier(versionSuffixType);
            var versionSuffix = int.Parse(version.Substring(lastIndexOfSuffix + 1));
            var newVersion = version.Substring(0, lastIndexOfSuffix) + "." + (suffixTypeMultiplayer + versionSuffix);
            return Version.Parse(newVersion);
        }

        private int GetBuildVersionMultiplier(char type)
        {
            if (type == 'a')
            {
                return 10;
            }

            if (type == 'b')
            {
                return 100;
            }

            if (type == 'f')
            {
                return 1000;
            }

            return 1;
        }

        #endregion

        #region Updating Activation Code Info

        /// <summary>
        /// Fetches the activation and expiry dates for the saved token; UpdateActivationInfo writes
        /// them, with the hardware values, into the licence record.
        /// </summary>
        private IEnumerator CorUpdateActivationInfo()
        {
            WWWForm form = new WWWForm();
            form.AddField("token", PlayerPrefs.GetString("TOKEN"));

            _webRequestHelper.receiveGetResponse += UpdateActivationInfo;
            _webRequestHelper.SendGetResponse("https://app-server.example/api/v2/key/info", form);

            yield break;
        }

        private void UpdateActivationInfo(string val)
        {
            _webRequestHelper.receiveGetResponse -= UpdateActivationInfo;
            if (val == null)
            {
                return;
            }

            var data = JObject.Parse(val);

            // Both dates must use the yyyy-MM-dd HH:mm:ss layout that ParseDate expects.
            var aDate = data["activation_date"].ToString();
            var eDate = data["expires_at"].ToString();
            // Each UpdateInfo call reads, changes and rewrites the whole encrypted file, so these
            // seven calls build one JSON object key by key.
            SavedKeyHelper.UpdateInfo(TimeDataProperty.ctvtndt, SavedKeyHelper.ParseDate(aDate));
            SavedKeyHelper.UpdateInfo(TimeDataProperty.xprtndt, SavedKeyHelper.ParseDate(eDate));

            SavedKeyHelper.UpdateInfo(AccountDataProperty.appId, _params[0]);
            SavedKeyHelper.UpdateInfo(AccountDataProperty.pcName, _params[1]);
            SavedKeyHelper.UpdateInfo(AccountDataProperty.cpu, _params[2]);
            SavedKeyHelper.UpdateInfo(AccountDataProperty.gpu, _params[3]);
            SavedKeyHelper.UpdateInfo(AccountDataProperty.ram, _params[4]);
        }

        #endregion

        #region Saved Key Check

        /// <summary>
        /// Decides whether the local licence record may stand in for a server check. All four date
        /// keys and all five account keys must exist. At least three of the five saved values must
        /// equal the current _params, so a changed GPU and RAM still pass with 3 matches, while a
        /// third change fails.
        /// </summary>
        private bool SavedKeyCheck()
        {
            JObject dataJson = SavedKeyHelper.ReadInfo();

            if (!dataJson.TryGetValue(TimeDataProperty.ctvtndt.ToString(), out var anchorDataToken) ||
                !dataJson.TryGetValue(TimeDataProperty.xprtndt.ToString(), out var expiryDataToken) ||
                !dataJson.TryGetValue(TimeDataProperty.clsdt.ToString(), out var closeDataToken) ||
                !dataJson.TryGetValue(TimeDataProperty.pndt.ToString(), out var prDataToken))
            {
                return false;
            }
            
            if (!dataJson.TryGetValue(AccountDataProperty.appId.ToString(), out JToken appUn) ||
                !dataJson.TryGetValue(AccountDataProperty.pcName.ToString(), out JToken compUn) ||
                !dataJson.TryGetValue(AccountDataProperty.cpu.ToString(), out JToken cpuUn) ||
                !dataJson.TryGetValue(AccountDataProperty.gpu.ToString(), out JToken gpuUn) ||
                !dataJson.TryGetValue(AccountDataProperty.ram.ToString(), out JToken ramUn))
            {
                return false;
            }
            
            var count = 0;
            
            if (appUn.ToString() == _params[0])
            {
                count++;
            }

            if (compUn.ToString() == _params[1])
            {
                count++;
            }

            if (cpuUn.ToString() == _params[2])
            {
                count++;
            }

            if (gpuUn.ToString() == _params[3])
            {
                count++;
            }

            if (ramUn.ToString() == _params[4])
            {
                count++;
            }

            if (count < 3)
            {
                return false;
            }
            
            // pndt must parse in the same layout. A year of 1 marks the default DateTime value and
            // counts as invalid.
            DateTime result = DateTime.ParseExact(dataJson[TimeDataProperty.pndt.ToString()].ToString(), "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            var notInvalid = result.Year != 1;
            // Valid only while ctvtndt is at or before now, xprtndt is at or after now, and clsdt
            // is strictly before now, all compared with local time.
            return SavedKeyHelper.CompareWithNow(anchorDataToken.ToString()) <= 0 &&
                   SavedKeyHelper.CompareWithNow(expiryDataToken.ToString()) >= 0 &&
                   SavedKeyHelper.CompareWithNow(closeDataToken.ToString()) < 0 &&
                    notInvalid;
        }

        #endregion
    }

    /// <summary>
    /// Keeps licence data as one JSON object, encrypted through Security.Decipher, in a file under
    /// Application.persistentDataPath. Its keys are the ToString names of TimeDataProperty and
    /// AccountDataProperty values.
    /// </summary>
    public static class SavedKeyHelper
    {
        /// <summary>
        /// Only this file is read and written; the other three paths are only deleted, in Decrypt.
        /// </summary>
        private static readonly string LicenceFilePath = Application.persistentDataPath + "/licence.lic";
        private static readonly string LicFilePath = Application.persistentDataPath + "/license.lic";
        private static readonly string DatFilePath = Application.persistentDataPath + "/license.dat";
        private static readonly string OpFilePath = Application.persistentDataPath + "/license.op";

        /// <summary>
        /// Negative when date is before the local current time, zero when equal, positive when
        /// after.
        /// </summary>
        public static int CompareWithNow(string date)
        {
            return DateTime.Compare(ParseDate(date), System.DateTime.Now);
        }

        public static DateTime ParseDate(string date)
        {
            // Throws FormatException for any other layout. UpdateInfo writes dates with the same
            // pattern, so stored dates read back unchanged.
            return DateTime.ParseExact(date, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// With no licence file an empty object is returned, and SavedKeyCheck then fails on its
        /// first lookup.
        /// </summary>
        public static JObject ReadInfo()
        {
            if (System.IO.File.Exists(LicenceFilePath))
            {
                var input = Decrypt();
                return JObject.Parse(input);
            }

            return new JObject();
        }

        public static void UpdateInfo(TimeDataProperty timeDataProperty, DateTime date)
        {
            // Read-modify-write keeps every other key. Without a file, a new object holding only
            // this key is written.
            if (System.IO.File.Exists(LicenceFilePath))
            {
                var input = Decrypt();
                var data = JObject.Parse(input);
                data[timeDataProperty.ToString()] = date.ToString("yyyy-MM-dd HH:mm:ss");
                Encrypt(data.ToString());
            }
            else
            {
                var data = new JObject
                {
                    [timeDataProperty.ToString()] = date.ToString("yyyy-MM-dd HH:mm:ss")
                };
                Encrypt(data.ToString());
            }
        }

        public static void UpdateInfo(AccountDataProperty accountDataProperty, string value)
        {
            if (System.IO.File.Exists(LicenceFilePath))
            {
                var input = Decrypt();
                var data = JObject.Parse(input);
                data[accountDataProperty.ToString()] = value;
                Encrypt(data.ToString());
            }
            else
            {
                var data = new JObject
                {
                    [accountDataProperty.ToString()] = value
                };
                Encrypt(data.ToString());
            }
        }

        /// <summary>
        /// Deletes the three other licence files each time it runs, before reading.
        /// </summary>
        private static string Decrypt()
        {
            if (System.IO.File.Exists(LicFilePath))
            {
                System.IO.File.Delete(LicFilePath);
            }
            if (System.IO.File.Exists(DatFilePath))
            {
                System.IO.File.Delete(DatFilePath);
            }
            if (System.IO.File.Exists(OpFilePath))
            {
                System.IO.File.Delete(OpFilePath);
            }
            
            try
            {
                Utilities.FileHandler.ReadBytesFile(LicenceFilePath, out var outputBytes);

                return Security.Decipher.DecryptStringFromBytes_Des(outputBytes);
            }
            catch (Exception e)
            {
                // On a read or decryption error the exception is logged and an empty string is
                // returned.
                Debug.LogException(e);
                return "";
            }
        }

        private static void Encrypt(string json)
        {
            try
            {
                var outputBytes = Security.Decipher.EncryptStringToBytes_Des(json);

                Utilities.FileHandler.WriteBytesFile(LicenceFilePath, outputBytes);
            }
            catch (Exception e)
            {
                // Write errors are logged and not rethrown.
                Debug.LogException(e);
            }
        }
    }

    
}
