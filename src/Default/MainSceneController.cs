/*
 * Runs the main menu's selection flow: a category click filters the experiment list, an experiment
 * click selects it and shows its localized aim, and the start button, or a second click on the
 * selected experiment, opens the lab. Outside demo mode the lab opens only after an activation-key
 * check reports a valid key, and any failing result logs the user out. Opening the lab is a
 * MessageBus event, not a direct scene load.
 */
using Data;
using Default.Core;
using UI.Views;

namespace Default
{
    public class MainSceneController
    {
        private readonly MainMenuView _mainMenuView;
        private readonly ExperimentManagerCore _experimentManagerCore;
        /// <summary>
        /// A value of -1 means nothing is selected; otherwise it holds the last experiment id
        /// shown, so that a repeat click can be told apart from a new one.
        /// </summary>
        private int _cachedExperimentId = -1;

        public MainSceneController(ExperimentManagerCore experimentManagerCore, MainMenuView mainMenuView)
        {
            _experimentManagerCore = experimentManagerCore;
            _mainMenuView = mainMenuView;
            Init();
        }
        private void Init()
        {
            _mainMenuView.CategoryAndExperimentView.Init();
            _mainMenuView.CategoryAndExperimentView.category.CategoryElementClicked += OnCategoryElementClicked;
            SubscribeStartButton();
        }

        /// <summary>
        /// Public so the start handlers can be attached again, since starting an experiment removes
        /// them.
        /// </summary>
        public void SubscribeStartButton()
        {
            _mainMenuView.CategoryAndExperimentView.experiment.ExperimentElementClicked += OnExperimentElementClicked;
            _mainMenuView.CategoryAndExperimentView.apply.StartExperimentElmnt.OnClick += OnStartExperimentElmnt;
        }
        private void UnsubscribeStartButton()
        {
            _mainMenuView.CategoryAndExperimentView.experiment.ExperimentElementClicked -= OnExperimentElementClicked;
            _mainMenuView.CategoryAndExperimentView.apply.StartExperimentElmnt.OnClick -= OnStartExperimentElmnt;
        }

        private void OnCategoryElementClicked(int physicsCategoryId)
        {
            _mainMenuView.CategoryAndExperimentView.experiment.SelectGroupExperiment(physicsCategoryId);
        }

        private void OnExperimentElementClicked(int experimentId)
        {
            // Example: clicking 5 shows its aim; clicking 5 again starts it; clicking 7 instead
            // switches the aim. A negative id clears the selection and the aim text.
            if (experimentId > -1)
            {
                if (_cachedExperimentId != experimentId)
                {
                    _experimentManagerCore.SetExperiment(experimentId);
                    // After this, every locale change refreshes the aim. The listener is taken off
                    // before it is added, so each new selection leaves it registered once.
                    Localization.LocalizationSettings.UnregisterListener(UpdateDescription);
                    Localization.LocalizationSettings.RegisterListener(UpdateDescription);
                    UpdateDescription();
                    _cachedExperimentId = experimentId;
                }
                else
                {
                    OnStartExperimentElmnt();
                }
            }
            else
            {
                _cachedExperimentId = -1;
                _mainMenuView.CategoryAndExperimentView.aimText.SetTextAimExperiment("");
            }
        }

        /// <summary>
        /// Builds "label\nname": the label comes from string-table entry 3669 and is swapped for a
        /// fixed Hebrew string under locale "he", and the name comes from Experiment.Name[1] under
        /// the current locale code. If that entry has no such key, the label is taken from the
        /// table again and the name falls back to the code of the second available locale, which
        /// must then be present.
        /// </summary>
        private void UpdateDescription()
        {
            string aim = Localization.LocalizationSettings.GetLocalizedString(3669);
            if (Localization.LocalizationSettings.SelectedLocale.Identifier.Code == "he")
            {
                aim = "מַטָרָה";
            }
            if (ExperimentManagerCore.Experiment.Name[1].ContainsKey(Localization.LocalizationSettings.SelectedLocale.Identifier.Code))
            {
                if (Localization.LocalizationSettings.SelectedLocale.Identifier.Code == "he")
                {
                    aim = "מַטָרָה";
                }
                _mainMenuView.CategoryAndExperimentView.aimText.SetTextAimExperiment(
                        $"{aim}\n{ExperimentManagerCore.Experiment.Name[1][Localization.LocalizationSettings.SelectedLocale.Identifier.Code]}");
            }
            else
            {
                _mainMenuView.CategoryAndExperimentView.aimText.SetTextAimExperiment(
                    $"{Localization.LocalizationSettings.GetLocalizedString(3669)}\n{ExperimentManagerCore.Experiment.Name[1][Localization.LocalizationSettings.AvailableLocales.Locales[1].Identifier.Code]}");
            }
        }

        private void OnStartExperimentElmnt()
        {
            if (_mainMenuView.CategoryAndExperimentView.experiment.IsSelectExperiment())
            {
                // The start handlers are removed before anything else, so further clicks cannot
                // begin a second load or activation check.
                UnsubscribeStartButton();
                if (AppData.IsDemo)
                {
                    LoadLabScene();
                }
                else
                {
                    Singleton<ModalDialogBox>.Instance.Show("", "", ModalDialogBoxIcon.Loading, ModalDialogBoxButtons.None, null,
                        null, true, false);
                    // The handler is attached before the check starts, so a result raised at once
                    // still reaches it; the coroutine is not awaited.
                    Singleton<global::Core.Activation.ActivationController>.Instance.ActivationManager
                        .OnActivationKey += CheckActivationKey;
                    Singleton<Extensions.ExtensionCoroutine>.Instance.StartExtendedCoroutineNoWait(Singleton<global::Core.Activation.ActivationController>.Instance.ActivationManager.CorCheckActivationKey());
                }
            }
            else
            {
                Singleton<ModalDialogBox>.Instance.Show("", Localization.LocalizationSettings.GetLocalizedString(3667), ModalDialogBoxIcon.None,
                    ModalDialogBoxButtons.Close, null, null, true, true);
            }
        }
        
        private void CheckActivationKey(global::Core.Activation.EActivationKey obj)
        {
            switch (obj)
            {
                // None leaves the handler attached and the loading dialog up, waiting for a later
                // result.
                case global::Core.Activation.EActivationKey.None:
                    break;
                case global::Core.Activation.EActivationKey.KeyValid:
                    Singleton<global::Core.Activation.ActivationController>.Instance.ActivationManager.OnActivationKey -= CheckActivationKey;
                    LoadLabScene();
                    break;
                // Every other result hides the dialog, detaches the handler and logs out through
                // ScenesManager.
                default:
                    Singleton<ModalDialogBox>.Instance.ManualHide();
                    Singleton<global::Core.Activation.ActivationController>.Instance.ActivationManager.OnActivationKey -= CheckActivationKey;
                    Singleton<ScenesManager>.Instance.LogOut();
                    break;
            }
        }
        private void LoadLabScene()
        {
            // Only raises onLabViewShow; the scene load is left to its listeners.
            Singleton<global::Core.MessageBus>.Instance.onLabViewShow?.Invoke();
        }
    }
}
