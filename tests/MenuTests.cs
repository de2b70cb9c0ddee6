/*
 * Each test drives the host's Main scene through a Run: Menu() chooses a language, continues and
 * logs in as the demo user, and the test then sends typed commands and checks the text that "show"
 * prints for a scene path. Paths are built from the three constants. The log-out and settings
 * tests also read files in Run.Persistent. The settings test disposes its first run and starts a
 * second with fresh: false, so the saved user.cfg survives into the next start. Listeners() reads
 * a private static list through reflection, so a test can compare listener counts before and after
 * a log-out.
 */
using System.IO;
using System.Linq;
using Default.Core;
using UI.Views;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;

// The main menu after the demo login (host scene Main): categories and experiments, the demo
// locks, the aim, the difficulty filter, product info, start, log out, settings, system buttons,
// the UI theme and the button sound.
public class MenuTests
{
    private const string Picker = "Canvas/Views/MainMenuView/CategoryAndExperimentView";
    /// <summary>
    /// The [0] suffix picks the first clone of that name under ExperimentList.
    /// </summary>
    private const string Mechanics = Picker + "/ExperimentList/CategoryExperiments(Clone)[0]";
    private const string Settings = "Canvas/Views/SettingsView";

    /// <summary>
    /// The waits give each view time to switch before the next click. The caller owns the returned
    /// Run and disposes it with using.
    /// </summary>
    private static Run Menu()
    {
        var run = new Run("Main");
        run.Do("wait 1", "set Canvas/Views/WelcomeView/LanguageSetupView/Language/dropdown 1",
            "click Canvas/Views/WelcomeView/LanguageSetupView/Continue", "wait 2",
            "click Canvas/Views/WelcomeView/LogInView/demoButton", "wait 1");
        return run;
    }

    // The language listeners registered (LocalizationSettings keeps them in a private list).
    private static int Listeners() => ((System.Collections.IList)typeof(Localization.LocalizationSettings)
        .GetField("_localizationActions", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Count;

    [Fact]
    public void MenuListsCategoriesAndOpensOnlyTheDemoExperiments()
    {
        using var run = Menu();
        Assert.Contains("\"Optics\"", run.Show(Picker + "/Categories"));
        // Category [2] carries the demo lock and category [0] does not, so only the first can be
        // opened.
        Assert.Contains("Not in the demo version", run.Show(Picker + "/Categories/CategoryElement(Clone)[2]"));
        Assert.DoesNotContain("Not in the demo version", run.Show(Picker + "/Categories/CategoryElement(Clone)[0]"));

        // Opening category [0] and then experiment [1] should leave [0] disabled and [1] checked,
        // with the aim text shown for [1].
        run.Do("click " + Picker + "/Categories/CategoryElement(Clone)[0]",
            "click " + Mechanics + "/ExperimentElement(Clone)[1]");
        var experiments = run.Show(Picker + "/ExperimentList");
        Assert.Contains("ExperimentElement(Clone)[0]  [ ] (disabled)", experiments);
        Assert.Contains("ExperimentElement(Clone)[1]  [x] <toggle>", experiments);
        Assert.Contains("\"Aim\\nMeasure the acceleration of a ball rolling down a straight trench.\"", run.Show(Picker + "/Aim"));

        // A difficulty value of 2 filters the list: one title drops out and the other stays.
        run.Do("set " + Picker + "/Difficulty 2");
        experiments = run.Show(Picker + "/ExperimentList");
        Assert.DoesNotContain("Uniformly accelerated", experiments);
        Assert.Contains("Motion on an inclined trench", experiments);

        run.Do("click Canvas/Views/MainMenuView/logoButton", "wait 0.5");
        Assert.Contains("productVersion  \"1.0.0\"", run.Show("Canvas/Views/MainMenuView/ProductInfoView"));
    }

    [Fact]
    public void StartWithNoExperimentChosenAsksForOne()
    {
        using var run = Menu();
        run.Do("click " + Picker + "/Start", "wait 0.5");
        Assert.Contains("Choose an experiment first", run.Show("Canvas/ModalDialogBox"));
    }

    [Fact]
    public void LogOutRemovesTheTokenAndGoesBackToTheStart()
    {
        using var run = Menu();
        const string language = "set " + Settings + "/Language/dropdown ";
        // The language is switched back and forth once before counting, so the menu has registered
        // its language listeners by then.
        run.Do("click Canvas/SystemButtons/settingsButton", "wait 0.5", language + 0, language + 1);
        var listeners = Listeners();
        // A token is written straight into the prefs file, so the log-out has a stored token to
        // remove.
        File.WriteAllText(Path.Combine(Run.Persistent, "playerprefs.json"), "{\"TOKEN\": \"earlier login\"}");
        run.Do("click Canvas/SystemButtons/settingsButton", "wait 0.5", "click " + Settings + "/Account/LogOut", "wait 2");

        Assert.DoesNotContain("TOKEN", run.File("playerprefs.json"));
        var screen = run.Show("Canvas/Views");
        Assert.Contains("LogInView", screen);
        Assert.DoesNotContain("MainMenuView", screen);

        // These are the same steps as before the log-out. If the old menu had kept its listeners,
        // the count would now be higher.
        run.Do("click Canvas/Views/WelcomeView/LogInView/demoButton", "wait 1", "click Canvas/SystemButtons/settingsButton", "wait 0.5",
            language + 0, language + 1);
        Assert.Equal(listeners, Listeners());                              // the menu left took its language listeners along
    }

    [Fact]
    public void SettingsAreAppliedSavedAndAppliedAgainAtTheNextStart()
    {
        using (var run = Menu())
        {
            run.Do("click Canvas/SystemButtons/settingsButton", "wait 0.5", "set " + Settings + "/vSyncToggle off",
                "set " + Settings + "/postProcessToggle off", "set " + Settings + "/reflectionsToggle off",
                "set " + Settings + "/graphicsQualityDropdown 1", "set " + Settings + "/textureQualityDropdown 1",
                "set " + Settings + "/resolutionSettings/resolutionDrp 0", "wait 0.1");
            // Texture dropdown index 1 shows up as masterTextureLimit 2, and it is saved the same
            // way below as qualitytexture "2".
            Assert.Equal((0, 1, 2), (QualitySettings.vSyncCount, QualitySettings.GetQualityLevel(), QualitySettings.masterTextureLimit));
            Assert.False(Object.FindObjectOfType<Volume>().enabled);
            Assert.Contains("[screen 1280x720 fullscreen]", run.Show());
            var config = run.File("user.cfg");
            foreach (var saved in new[] { "vsync \"0\"", "postprocessing \"0\"", "reflections \"0\"", "qualitygraphics \"1\"", "qualitytexture \"2\"", "resolution \"0\"" })
                Assert.Contains("settings." + saved, config);
        }
        // The first run is already disposed here. Adding fullscreen "0" is what makes the second
        // start expect a windowed 1280x720 screen.
        File.AppendAllText(Path.Combine(Run.Persistent, "user.cfg"), "settings.fullscreen \"0\"\n");
        // A new process: the engine's own defaults.
        QualitySettings.SetQualityLevel(3);
        // Overwriting the engine state means the checks at the second start can pass only if
        // user.cfg is read and applied again.
        QualitySettings.masterTextureLimit = 0;
        Screen.SetResolution(1920, 1080, true);

        // fresh: false keeps the persistent folder, so user.cfg is still there.
        using var again = new Run("Main", fresh: false);
        again.Do("wait 1");
        Assert.Equal((0, 1, 2), (QualitySettings.vSyncCount, QualitySettings.GetQualityLevel(), QualitySettings.masterTextureLimit));
        Assert.False(Object.FindObjectOfType<Volume>().enabled);
        Assert.Contains("[screen 1280x720 windowed]", again.Show());
    }

    [Fact]
    public void SystemButtonsOpenSettingsMinimizeAndExit()
    {
        using var run = Menu();
        run.Do("click Canvas/SystemButtons/settingsButton", "wait 0.5");
        Assert.Contains("SettingsView", run.Show("Canvas/Views"));

        run.Do("click Canvas/SystemButtons/minimizeButton");
        Assert.Contains("[window minimized]", run.Show());

        run.Do("click Canvas/SystemButtons/exitButton");
        // Each new Run resets QuitRequested to false, so this flag can only come from the exit
        // button.
        Assert.True(Application.QuitRequested);
    }

    [Fact]
    public void ButtonsTakeTheThemeColourAndPlayTheirSound()
    {
        using var run = Menu();
        // The settings button and the main menu view carry the theme colours.
        Assert.Contains("settingsButton  <button> [color (0.2,0.5,0.9,1)]", run.Show("Canvas/SystemButtons"));
        Assert.Contains("[color (0.1,0.1,0.15,1)]", run.Show("Canvas/Views/MainMenuView"));

        run.Do("click Canvas/SystemButtons/settingsButton");
        Assert.Contains("[playing click]", run.Show("SoundSystem"));
    }

    // Init runs again on each language change; a control's setter still runs once a change.
    [Fact]
    public void SettingsListenersAreNotAddedAgainOnALanguageChange()
    {
        using var run = Menu();
        var changes = 0;
        System.Action count = () => changes++;
        // The handler is removed right after the commands, so the static event does not keep it
        // after this test.
        SettingsView.OnPPChanged += count;
        run.Do("click Canvas/SystemButtons/settingsButton", "wait 0.5", "set " + Settings + "/Language/dropdown 0",
            "set " + Settings + "/Language/dropdown 1", "set " + Settings + "/postProcessToggle off");
        SettingsView.OnPPChanged -= count;

        // Two language changes and one toggle change must fire the event exactly once.
        Assert.Equal(1, changes);
        // After the language change, the quality dropdown still shows its option text.
        Assert.Contains("\"Ultra\"", run.Show(Settings + "/graphicsQualityDropdown"));
    }
}
