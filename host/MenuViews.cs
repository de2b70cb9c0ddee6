// The Main scene's main menu (category and experiment picker, difficulty filter, product info),
// settings view and system buttons, with the prefabs the menu instantiates, the UI theme, the
// buttons' sound and the post-processing volume. The serialized-field rule fills the rest
// (the settings' toggles and dropdowns, the product info's texts, the logo button).
using System.Collections.Generic;
using System.Linq;
using Audio.Components;
using Default;
using FlexibleUI.Components;
using FlexibleUI.Data;
using FlexibleUI.ScriptableObjects;
using TMPro;
using UI.Components;
using UI.Elements;
using UI.Views;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using SceneManager = UnityEngine.SceneManagement.SceneManager;

namespace Host
{
    /// <summary>
    /// Builds the main menu, settings view, system buttons and post-processing object at runtime,
    /// giving each component its references by passing field names as strings to Build.Set.
    /// </summary>
    internal static class MenuViews
    {
        /// <summary>
        /// Creates one theme and one click sound and shares them. The theme goes to the menu
        /// background and the three system buttons, and the click sound goes to those buttons. The
        /// menu and settings views are assigned to the manager before the system buttons are built.
        /// </summary>
        public static void Load(GameObject canvas, GameObject views, ViewManager manager)
        {
            var theme = ScriptableObject.CreateInstance<UITheme>();
            // The colors array lists Accent first and Background second. Ids such as
            // hoverBackgroundColorId and elementId below are numbers, so reordering these entries
            // changes which color those ids pick.
            Build.Set(theme, "colors", new[]
            {
                new NamedColor { name = "Accent", color = new Color(0.2f, 0.5f, 0.9f, 1f) },
                new NamedColor { name = "Background", color = new Color(0.1f, 0.1f, 0.15f, 1f) },
            });
            Build.Set(theme, "buttonStyles", new List<ButtonStyle> { new ButtonStyle { hoverBackgroundColorId = 1 } });
            var click = ScriptableObject.CreateInstance<SoundDef>();
            click.clips.Add(Resources.Load<AudioClip>("Sounds/click"));

            manager.mainMenuView = MainMenu(views, theme);
            manager.settingsView = Settings(views);
            var buttons = Build.Child(canvas, "SystemButtons", typeof(SystemButtons)).GetComponent<SystemButtons>();
            // Each string serves twice: as the button object's name and as the SystemButtons field
            // that receives its Button. Renaming one means the other must still match.
            foreach (var name in new[] { "settingsButton", "minimizeButton", "exitButton" })
            {
                var button = Build.Child(buttons.gameObject, name, typeof(Image), typeof(Button), typeof(StyleButton), typeof(SelectableSound));
                button.GetComponent<StyleButton>().uiTheme = theme;
                // StyleButton tints the button's own Image, which was added to the same object
                // just above.
                button.GetComponent<StyleButton>().background = button.GetComponent<Image>();
                button.GetComponent<SelectableSound>().clickSound = click;
                Build.Set(buttons, name, button.GetComponent<Button>());
            }

            var post = Build.Root("PostProcessing", typeof(Volume), typeof(PostProccessingSettings));
            Build.Set(post.GetComponent<PostProccessingSettings>(), "volume", post.GetComponent<Volume>());
            // This needs manager.camera to be set before Load runs. The camera data is added to
            // that camera and handed to the post-processing settings together with the Volume on
            // the same root.
            Build.Set(post.GetComponent<PostProccessingSettings>(), "universalAdditionalCameraData",
                manager.camera.gameObject.AddComponent<UniversalAdditionalCameraData>());
        }

        private static MainMenuView MainMenu(GameObject views, UITheme theme)
        {
            var menu = Build.View<MainMenuView>(views, "MainMenuView");
            var background = menu.gameObject.AddComponent<ColorTargetImage>();
            // This uses the Image already on the view's object, so the background relies on
            // Build.View having given the view an Image.
            Build.Set(background, "m_Image", menu.GetComponent<Image>());
            background.uiTheme = theme;
            background.elementId = 1;
            Build.Set(menu, "productInfoView", Build.View<ProductInfoView>(menu.gameObject, "ProductInfoView"));

            var picker = Build.View<CategoryAndExperimentView>(menu.gameObject, "CategoryAndExperimentView", true);
            Build.Set(menu, "categoryAndExperimentView", picker);
            picker.category = new CategoryAndExperimentView.CategorySettings();
            Build.Set(picker.category, "categoryElement", Element<CategoryElement>("CategoryElement"));
            Build.Set(picker.category, "categoryContainer", Build.Child(picker.gameObject, "Categories", typeof(ToggleGroup)));

            picker.experiment = new CategoryAndExperimentView.ExperimentSettings { experimentElement = Element<ExperimentElement>("ExperimentElement") };
            // The experiment container is a standalone template passed as
            // experimentContainerPrefab, not a child of the picker. Only the toggle-group root
            // below is part of the picker.
            var container = new GameObject("CategoryExperiments", typeof(RectTransform), typeof(ExperimentElementContainer));
            SceneManager.MakeAsset(container);
            Build.Set(picker.experiment, "experimentContainerPrefab", container);
            var list = Build.Child(picker.gameObject, "ExperimentList", typeof(ToggleGroup));
            // Unlike the categories' group, which keeps the default, the experiment list allows
            // every toggle to be off at once. Having no experiment selected is therefore a valid
            // state.
            list.GetComponent<ToggleGroup>().allowSwitchOff = true;
            Build.Set(picker.experiment, "experimentContainerRoot", list.transform);

            var filter = Build.Child(picker.gameObject, "Difficulty", typeof(TMP_Dropdown), typeof(DifficultyFilter), typeof(DifficultyFilterTextLocalization));
            var dropdown = filter.GetComponent<TMP_Dropdown>();
            Build.Label(filter, "Title", Ids.Difficulty);
            dropdown.captionText = Build.Text(filter, "Caption");
            // The option order is the index passed on: "All" gives 0, and "2" gives 2.
            // OnChangeFilter receives that int from onValueChanged, so inserting an option shifts
            // every difficulty after it.
            dropdown.options = new[] { "All", "1", "2", "3" }.Select(o => new TMP_Dropdown.OptionData(o)).ToList();
            Build.Set(filter.GetComponent<DifficultyFilterTextLocalization>(), "m_Dropdown", dropdown);
            // This listener is added in code at runtime, not stored as a persistent listener.
            dropdown.onValueChanged.AddListener(filter.GetComponent<DifficultyFilter>().OnChangeFilter);

            picker.aimText = new CategoryAndExperimentView.AimTextSettings();
            Build.Set(picker.aimText, "m_TextAimExperiment", Build.Text(picker.gameObject, "Aim"));
            var start = Build.Button(picker.gameObject, "Start", Ids.Start);
            // The Start button's control element gets the Button it wraps, and the picker's apply
            // settings get the control element. Starting an experiment goes from the button to
            // this element.
            var control = start.gameObject.AddComponent<ExperimentControlElmnt>();
            Build.Set(control, "_button", start);
            picker.apply = new CategoryAndExperimentView.ApplySettings();
            Build.Set(picker.apply, "_startExperimentElmnt", control);
            return menu;
        }

        // A category or experiment element: a toggle with its title, the experiment's level, and
        // the look of an element locked in the demo.
        private static GameObject Element<T>(string name) where T : Component
        {
            // One prefab per element type holds the Toggle, the element component T and its Title
            // text. The T component receives the toggle and texts by field name.
            var go = new GameObject(name, typeof(RectTransform), typeof(Toggle), typeof(T));
            var element = go.GetComponent<T>();
            Build.Set(element, "toggle", go.GetComponent<Toggle>());
            Build.Set(element, "tmpText", new[] { Build.Text(go, "Title") });
            // Only experiment elements get a Level text; category elements have none.
            if (element is ExperimentElement) Build.Set(element, "difficultyLevel", new[] { Build.Text(go, "Level") });
            var locked = Build.Child(go, "inactive");
            Build.Label(locked, "Text", Ids.NotInDemo);
            // The "Not in demo" overlay starts hidden, so every element looks available until
            // something activates this child.
            locked.SetActive(false);
            Build.Set(element, "inactive", locked);
            SceneManager.MakeAsset(go);
            return go;
        }

        /// <summary>
        /// Adds the language, beta-testing and version children, then an account view whose log-out
        /// button is wired in but starts hidden.
        /// </summary>
        private static SettingsView Settings(GameObject views)
        {
            var settings = Build.View<SettingsView>(views, "SettingsView");
            Build.Child<LocaleDropdown>(settings.gameObject, "Language");
            Build.Child<BetaTestingSettings>(settings.gameObject, "BetaTesting");
            Build.Child(settings.gameObject, "Version", typeof(TextMeshProUGUI), typeof(AppVersionToText));
            var account = Build.Child<AccountView>(settings.gameObject, "Account");
            var logOut = Build.Button(account.gameObject, "LogOut", Ids.LogOut);
            logOut.gameObject.SetActive(false);
            Build.Set(account, "logOutButton", logOut);
            Build.Set(settings, "accountView", account);
            return settings;
        }
    }
}
