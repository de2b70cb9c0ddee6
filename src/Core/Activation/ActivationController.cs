/*
 * Runs the app's startup gate: a server reachability check, then an app version check, then
 * validation of the activation key, ending in normal mode, demo mode or the login view. Init wraps
 * a WebRequestHelper added to this object in an ActivationManager and starts its connection check.
 * The manager reports each step through events, and each connection or key handler here stops this
 * component's coroutines and starts a matching coroutine that sets the loading view text, waits,
 * and moves on. Handlers are subscribed just before the manager call that raises them and removed
 * once a final result arrives, so a stale callback cannot redirect a later step.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using Data;
using Localization;
using Proyecto26;

namespace Core.Activation
{
    /// <summary>
    /// Registration data built by the login view and handed to the manager's CorAddNewUser through
    /// ClickRegisterUser.
    /// </summary>
    public class User
    {
        public string username;
        public string email;
        public string password;
        public string key;
        public int isDemo;

        public User() { }
    }

    public class ActivationController: Singleton<ActivationController>
    {
        /// <summary>
        /// Pause in seconds before leaving the loading view, so its status text stays readable;
        /// success paths wait 1.5 times this, 0.75 s.
        /// </summary>
        private float _delay = 0.5f;
        /// <summary>
        /// Null until Init runs, so ActivationManager, ClickRegisterUser, ClickRegisterKey and
        /// ContinueWithCurrentVersion all need Init to have been called first.
        /// </summary>
        IActivationManager _activationManager;
        public IActivationManager ActivationManager { get => _activationManager; }

        /// <summary>
        /// Entry point of the whole flow. It must run once before any click handler, because it
        /// creates the manager that every other method uses.
        /// </summary>
        public void Init()
        {
            Singleton<MessageBus>.Instance.onLoadingViewShow?.Invoke();
            Singleton<MessageBus>.Instance.onLoadingViewInfoChanged?.Invoke(LocalizationSettings.GetLocalizedString(11) + " ...");

            // The helper becomes a component of this GameObject, so its lifetime follows this
            // controller.
            WebRequestHelper webRequestHelper = gameObject.AddComponent<WebRequestHelper>();
            _activationManager = new ActivationManager(webRequestHelper);
            _activationManager.SetCheckNetworkEnabled(true);
            // Subscribe before starting the check so that the first status the manager reports is
            // not missed.
            _activationManager.OnCheckConnectionServer += CheckConnectionServer;

            // The manager's coroutine runs on this MonoBehaviour, so any StopAllCoroutines call
            // below also stops it.
            StartCoroutine( _activationManager.CorCheckConnectionServer() );
        }

        /// <summary>
        /// Loading only updates the text and keeps the subscription, so later statuses still
        /// arrive. Offline and Online are final: both unsubscribe so a repeated report cannot
        /// restart the version or key steps.
        /// </summary>
        IEnumerator CorCheckConnectionServer(EConnection eConnection)
        {
            switch (eConnection)
            {
                case EConnection.Loading:
                    Singleton<MessageBus>.Instance.onLoadingViewInfoChanged(LocalizationSettings.GetLocalizedString(189));
                    break;

                case EConnection.Offline:
                    Singleton<MessageBus>.Instance.onLoadingViewInfoChanged(LocalizationSettings.GetLocalizedString(191));
                    _activationManager.OnCheckConnectionServer -= CheckConnectionServer;
                    yield return new WaitForSeconds(_delay);
                    // Passing false selects the offline branch of ContinueWithCurrentVersion,
                    // which may skip the server key check.
                    ContinueWithCurrentVersion(false);
                    break;

                case EConnection.Online:
                    Singleton<MessageBus>.Instance.onLoadingViewInfoChanged(LocalizationSettings.GetLocalizedString(190));
                    _activationManager.OnCheckConnectionServer -= CheckConnectionServer;
                    // This runs right after the Online message and sets the text that stays on
                    // screen while the version check runs.
                    Singleton<MessageBus>.Instance.onLoadingViewInfoChanged(LocalizationSettings.GetLocalizedString(200));
                    // Subscribed before the coroutine starts; CheckAppVersion removes this
                    // subscription again on its first call.
                    _activationManager.OnAppVersion += CheckAppVersion;
                    StartCoroutine(_activationManager.CorCheckAppVersion());
                    break;

            }
        }

        /// <summary>
        /// Stopping first cancels any pending delayed step, so only the newest status drives the
        /// flow. Example: Offline arrives and waits 0.5 s; if Online then arrives, the Offline
        /// continuation never runs.
        /// </summary>
        void CheckConnectionServer(EConnection eConnection)
        {
            StopAllCoroutines();
            StartCoroutine(CorCheckConnectionServer(eConnection));
        }

        IEnumerator CorCheckActivationKey(EActivationKey eActivationKey)
        {
            switch (eActivationKey)
            {
                // Interim status: the subscription stays so the final result still reaches this
                // handler.
                case EActivationKey.KeyCheck:
                    Singleton<MessageBus>.Instance.onLoadingViewInfoChanged(LocalizationSettings.GetLocalizedString(192));
                    break;

                case EActivationKey.KeyFailed:
                    Singleton<MessageBus>.Instance.onLoadingViewInfoChanged(LocalizationSettings.GetLocalizedString(193));
                    // Unsubscribe before returning to the login view, because
                    // ContinueWithCurrentVersion adds this handler again on the next attempt.
                    _activationManager.OnActivationKey -= CheckActivationKey;
                    yield return new WaitForSeconds(_delay);
                    Singleton<MessageBus>.Instance.onLogInViewShow();
                    break;

                case EActivationKey.KeyFull:
                    Singleton<ModalDialogBox>.Instance.Show("", LocalizationSettings.GetLocalizedString(201), ModalDialogBoxIcon.None, ModalDialogBoxButtons.Close);
                    _activationManager.OnActivationKey -= CheckActivationKey;
                    yield return new WaitForSeconds(_delay);
                    Singleton<MessageBus>.Instance.onLogInViewShow();
                    break;

                case EActivationKey.AuthFailed:
                    Singleton<ModalDialogBox>.Instance.Show("", LocalizationSettings.GetLocalizedString(202), ModalDialogBoxIcon.None, ModalDialogBoxButtons.Close);
                    _activationManager.OnActivationKey -= CheckActivationKey;
                    yield return new WaitForSeconds(_delay);
                    Singleton<MessageBus>.Instance.onLogInViewShow();
                    break;

                case EActivationKey.KeyExpired:
                    Singleton<ModalDialogBox>.Instance.Show("", LocalizationSettings.GetLocalizedString(194), ModalDialogBoxIcon.None, ModalDialogBoxButtons.Close);
                    _activationManager.OnActivationKey -= CheckActivationKey;
                    yield return new WaitForSeconds(_delay);
                    Singleton<MessageBus>.Instance.onLogInViewShow();
                    break;

                // Reached directly from ContinueWithCurrentVersion when offline with no usable
                // remembered key, without a manager call.
                case EActivationKey.KeyNotSaved:
                    Singleton<MessageBus>.Instance.onLoadingViewInfoChanged(LocalizationSettings.GetLocalizedString(205));
                    _activationManager.OnActivationKey -= CheckActivationKey;
                    yield return new WaitForSeconds(_delay);
                    Singleton<MessageBus>.Instance.onLogInViewShow();
                    break;

                // No unsubscribe here: ExecuteInNormalMode removes this handler along with the
                // others.
                case EActivationKey.KeyValid:
                    Singleton<MessageBus>.Instance.onLoadingViewInfoChanged(LocalizationSettings.GetLocalizedString(195));
                    yield return new WaitForSeconds(_delay * 1.5f);
                    ExecuteInNormalMode();
                    break;
            }
        }

        /// <summary>
        /// Same stop-then-start pattern as CheckConnectionServer, applied to key validation
        /// results.
        /// </summary>
        void CheckActivationKey(EActivationKey eActivationKey)
        {
            StopAllCoroutines();
            StartCoroutine(CorCheckActivationKey(eActivationKey));
        }

        /// <summary>
        /// Handles registration results. The handler stays subscribed on failures so the user can
        /// retry from the login view, and is removed only on AuthSuccess or AuthSuccessKey before the
        /// key entry view opens.
        /// </summary>
        IEnumerator CorAddNewUser(EActivationKey eActivationKey)
        {
            switch (eActivationKey)
            {
                case EActivationKey.AuthCheck:
                    Singleton<MessageBus>.Instance.onLoadingViewInfoChanged(LocalizationSettings.GetLocalizedString(203));
                    break;

                case EActivationKey.AuthFailed:
                    Singleton<ModalDialogBox>.Instance.Show("", LocalizationSettings.GetLocalizedString(202), ModalDialogBoxIcon.None, ModalDialogBoxButtons.Close);
                    yield return new WaitForSeconds(_delay);
                    Singleton<MessageBus>.Instance.onLogInViewShow();
                    break;

                case EActivationKey.NetworkError:
                    Singleton<MessageBus>.Instance.onLoadingViewInfoChanged(LocalizationSettings.GetLocalizedString(191));
                    yield return new WaitForSeconds(_delay);
                    Singleton<MessageBus>.Instance.onLogInViewShow();
                    break;

                case EActivationKey.AuthSuccess:
                case EActivationKey.AuthSuccessKey:
                    Singleton<MessageBus>.Instance.onLoadingViewInfoChanged(LocalizationSettings.GetLocalizedString(204));
                    _activationManager.OnUserCheck -= AddNewUser;
                    Singleton<MessageBus>.Instance.onActivationKeyViewShow();
                    break;

                // Unlike the key paths, this switches to normal mode at once, with no delay.
                case EActivationKey.KeyValid:
                    Singleton<MessageBus>.Instance.onLoadingViewInfoChanged(LocalizationSettings.GetLocalizedString(195));
                    ExecuteInNormalMode();
                    break;

                case EActivationKey.AuthExist:
                    Singleton<ModalDialogBox>.Instance.Show("", LocalizationSettings.GetLocalizedString(3854), ModalDialogBoxIcon.None, ModalDialogBoxButtons.Close);
                    yield return new WaitForSeconds(_delay);
                    Singleton<MessageBus>.Instance.onLogInViewShow();
                    break;

                case EActivationKey.AuthDemo:
                    Singleton<MessageBus>.Instance.onLoadingViewInfoChanged(LocalizationSettings.GetLocalizedString(77));
                    // Waits 0.75 s so the demo message stays visible; ExecuteInDemoMode then
                    // clears the subscriptions.
                    yield return new WaitForSeconds(_delay * 1.5f);
                    ExecuteInDemoMode();
                    break;
            }
        }
        void AddNewUser(EActivationKey eActivationKey)
        {
            StopAllCoroutines();
            StartCoroutine(CorAddNewUser(eActivationKey));
        }

        /// <summary>
        /// Mirrors CorCheckActivationKey but reports results of a newly entered key. Every failure
        /// unsubscribes and returns to the login view, and ClickRegisterKey subscribes again on the
        /// next attempt.
        /// </summary>
        IEnumerator CorAddActivationKey(EActivationKey eActivationKey)
        {
            switch (eActivationKey)
            {
                case EActivationKey.KeyCheck:
                    Singleton<MessageBus>.Instance.onLoadingViewInfoChanged(LocalizationSettings.GetLocalizedString(183));
                    break;

                case EActivationKey.KeyFailed:
                    Singleton<MessageBus>.Instance.onLoadingViewInfoChanged(LocalizationSettings.GetLocalizedString(184));
                    _activationManager.OnActivationKey -= AddActivationKey;
                    yield return new WaitForSeconds(_delay);
                    Singleton<MessageBus>.Instance.onLogInViewShow();
                    break;

                case EActivationKey.KeyExpired:
                    Singleton<MessageBus>.Instance.onLoadingViewInfoChanged(LocalizationSettings.GetLocalizedString(185));
                    _activationManager.OnActivationKey -= AddActivationKey;
                    yield return new WaitForSeconds(_delay);
                    Singleton<MessageBus>.Instance.onLogInViewShow();
                    break;

                case EActivationKey.KeyFull:
                    Singleton<ModalDialogBox>.Instance.Show("", LocalizationSettings.GetLocalizedString(201), ModalDialogBoxIcon.None, ModalDialogBoxButtons.Close);
                    _activationManager.OnActivationKey -= AddActivationKey;
                    yield return new WaitForSeconds(_delay);
                    Singleton<MessageBus>.Instance.onLogInViewShow();
                    break;

                case EActivationKey.AuthFailed:
                    Singleton<ModalDialogBox>.Instance.Show("", LocalizationSettings.GetLocalizedString(202), ModalDialogBoxIcon.None, ModalDialogBoxButtons.Close);
                    _activationManager.OnActivationKey -= AddActivationKey;
                    yield return new WaitForSeconds(_delay);
                    Singleton<MessageBus>.Instance.onLogInViewShow();
                    break;

                case EActivationKey.KeyValid:
                    Singleton<MessageBus>.Instance.onLoadingViewInfoChanged(LocalizationSettings.GetLocalizedString(195));
                    yield return new WaitForSeconds(_delay * 1.5f);
                    ExecuteInNormalMode();
                    break;
            }
        }
        /// <summary>
        /// Entered through the manager's OnActivationKey after ClickRegisterKey subscribes it.
        /// </summary>
        void AddActivationKey(EActivationKey eActivationKey)
        {
            StopAllCoroutines();
            StartCoroutine(CorAddActivationKey(eActivationKey));
        }

        /// <summary>
        /// Shared exit for every successful activation. It turns off network checking and removes
        /// each handler this class may have added, so no later manager callback can pull the user
        /// out of the main menu.
        /// </summary>
        void ExecuteInNormalMode()
        {
            _activationManager.SetCheckNetworkEnabled(false);
            _activationManager.OnCheckConnectionServer -= CheckConnectionServer;
            _activationManager.OnUserCheck -= AddNewUser;
            _activationManager.OnActivationKey -= AddActivationKey;
            _activationManager.OnActivationKey -= CheckActivationKey;

            // The mode must be set before the main menu shows, so the menu opens in that mode.
            AppData.SetNormalMode();
            Singleton<MessageBus>.Instance.onMainMenuViewShow();
        }

        /// <summary>
        /// Same teardown as ExecuteInNormalMode; only the AppData mode differs.
        /// </summary>
        void ExecuteInDemoMode()
        {
            _activationManager.SetCheckNetworkEnabled(false);
            _activationManager.OnCheckConnectionServer -= CheckConnectionServer;
            _activationManager.OnUserCheck -= AddNewUser;
            _activationManager.OnActivationKey -= AddActivationKey;
            _activationManager.OnActivationKey -= CheckActivationKey;

            AppData.SetDemoMode();
            Singleton<MessageBus>.Instance.onMainMenuViewShow();
        }

        /// <summary>
        /// Called from the registration form. Results come back through AddNewUser, which handles
        /// them in CorAddNewUser.
        /// </summary>
        public void ClickRegisterUser(User user)
        {
            Singleton<MessageBus>.Instance.onLoadingViewShow();
            _activationManager.OnUserCheck += AddNewUser;
            StartCoroutine(_activationManager.CorAddNewUser(user));
        }

        /// <summary>
        /// Called from the key entry view; results arrive through AddActivationKey.
        /// </summary>
        public void ClickRegisterKey(string key)
        {
            Singleton<MessageBus>.Instance.onLoadingViewShow();
            _activationManager.OnActivationKey += AddActivationKey;
            StartCoroutine(_activationManager.CorAddActivationKey(key));
        }

        /// <summary>
        /// The handler is removed first, so each CheckAppVersion call answers exactly one version
        /// check. A false value offers an update: Yes opens the download popup, and No continues
        /// online with the installed version and hides the dialog by hand.
        /// </summary>
        void CheckAppVersion(bool value)
        {
            _activationManager.OnAppVersion -= CheckAppVersion;

            if (!value)
            {
                Singleton<ModalDialogBox>.Instance.Show(LocalizationSettings.GetLocalizedString(26),
                    LocalizationSettings.GetLocalizedString(80),
                    ModalDialogBoxIcon.None,
                    ModalDialogBoxButtons.YesNo,
                    () =>
                    {
                        Singleton<MessageBus>.Instance.onDownloadUpdatePopupShow();
                    },
                    () =>
                    {
                        // Continue before hiding, so the loading view is already requested when
                        // the dialog closes.
                        ContinueWithCurrentVersion(true);
                        Singleton<ModalDialogBox>.Instance.ManualHide();
                    },
                    false);

                return;
            }

            ContinueWithCurrentVersion(true);
        }

        /// <summary>
        /// Subscribes the key check handler, then either settles offline without a server call or
        /// asks the manager to validate the key.
        /// </summary>
        public void ContinueWithCurrentVersion(bool isOnline)
        {
            Singleton<MessageBus>.Instance.onLoadingViewShow();

            // This handler is added on every call; final key results remove it again.
            _activationManager.OnActivationKey += CheckActivationKey;

            // Offline, the key check goes on only when the user chose to be remembered and that
            // choice is not set to be ignored. Example: RememberMe 1 and IgnoreRememberMe 0 go on
            // to the manager check, while RememberMe 0 or IgnoreRememberMe 1 end as KeyNotSaved.
            if (isOnline == false)
            {
                if (AppData.RememberMe.IntValue < 1)
                {
                    CheckActivationKey(EActivationKey.KeyNotSaved);
                    return;
                }

                if (AppData.IgnoreRememberMe.IntValue > 0)
                {
                    CheckActivationKey(EActivationKey.KeyNotSaved);
                    return;
                }
            }

            // Online callers, and offline callers with a remembered key, both reach this call; its
            // results come back through CheckActivationKey.
            StartCoroutine( _activationManager.CorCheckActivationKey() );
        }
    }
}
