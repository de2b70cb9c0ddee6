/*
 * Acts as the central hub for UI events: views and components raise these delegates, and Init
 * wires each one to the ViewManager, ActivationController or Updater action it should trigger.
 * Welcome-flow events switch sub-views inside welcomeView, while main-menu and lab events switch
 * whole views and toggle the UI camera. Init must run before any event is raised, because until
 * then each delegate is null and raising it with ?.Invoke does nothing.
 */
using System;
using Core;
using Core.Activation;
using Data;
using Default;
using Default.Core;
using UnityEngine;
using Utilities;
using Networking;
using TMPro;

namespace Core
{
    public class MessageBus : Singleton<MessageBus>
    {
        #region Body menu events

        [HideInInspector] public Action onLanguageSetupViewShow;
        [HideInInspector] public Action onLogInViewShow;
        [HideInInspector] public Action onSignUpViewShow;
        [HideInInspector] public Action onActivationKeyViewShow;
        [HideInInspector] public Action onLoadingViewShow;
        [HideInInspector] public Action onMainMenuViewShow;
        [HideInInspector] public Action onLabViewShow;

        #endregion

        #region Loading events

        [HideInInspector] public Action onDownloadUpdatePopupShow;
        [HideInInspector] public Action onContinueWithCurrentVersion;
        [HideInInspector] public Action<string> onLoadingViewInfoChanged;

        #endregion

        #region Component events

        [HideInInspector] public Action<string> onActivationKeyFilled;

        [HideInInspector] public Action<User> onLoginBoxFormFilled;

        #endregion
        
        /// <summary>
        /// Handlers are added with +=, so each extra call to Init adds another copy of every
        /// handler, and a later raise runs them that many times.
        /// </summary>
        public void Init()
        {
            onMainMenuViewShow += () =>
            {
                ViewManager.Instance.camera.gameObject.SetActive(true);
                ViewManager.Instance.SwitchView(ViewManager.Instance.mainMenuView);
                ViewManager.Instance.mainMenuView.Init();
            };
            onLabViewShow += () =>
            {
                ViewManager.Instance.camera.gameObject.SetActive(true);
                // The coroutine runs on this MessageBus object and loads the lab scene for the
                // experiment stored by ExperimentManagerCore.SetExperiment. That value is null if
                // no experiment matched the id.
                StartCoroutine(ScenesManager.Instance.CorLoadLabScene(ExperimentManagerCore.Experiment));
                ViewManager.Instance.SwitchView(ViewManager.Instance.labView);
                // The camera is turned off in the same call that starts the scene load, not when
                // the load finishes.
                ViewManager.Instance.camera.gameObject.SetActive(false);
            };
            onLoadingViewShow += () => { ViewManager.Instance.SwitchSubView(ViewManager.Instance.welcomeView.loadingView); };
            onLanguageSetupViewShow += () =>
            {
                ViewManager.Instance.SwitchSubView(ViewManager.Instance.welcomeView.languageSetupView);
            };
            onLogInViewShow += () => { ViewManager.Instance.SwitchSubView(ViewManager.Instance.welcomeView.logInView); };
            onSignUpViewShow += () => { ViewManager.Instance.SwitchSubView(ViewManager.Instance.welcomeView.signUpView); };
            onActivationKeyViewShow += () =>
            {
                ViewManager.Instance.SwitchSubView(ViewManager.Instance.welcomeView.activationKeyView);
            };
            // Writes the given text into the loading view's status line, so the most recently
            // raised value is the one shown.
            onLoadingViewInfoChanged +=
                s => { ViewManager.Instance.welcomeView.loadingView.textMeshProUgui.text = s; };
            onLoginBoxFormFilled += user => { ActivationController.Instance.ClickRegisterUser(user); };
            onActivationKeyFilled += s => { ActivationController.Instance.ClickRegisterKey(s); };
            onContinueWithCurrentVersion += () => { ActivationController.Instance.ContinueWithCurrentVersion(true); };
            // This binds the method of the Updater instance that exists when Init runs, so every
            // later raise starts the download on that object.
            onDownloadUpdatePopupShow += Updater.Instance.Download;
        }
    }
}
