/*
 * Starts and runs the app from a single scene object. Awake registers the static instance and
 * starts a stopwatch. It then brings up logging, the debug console with its config commands,
 * config vars and sound, and applies stored quality, fullscreen and resolution. After localization
 * it checks the stored open time, initializes the message bus, views and buttons, and opens either
 * the language setup view or activation. Update gives AppDebug and Console the frame count and
 * time, ticks sound and console, and toggles screen mode on Alt+Enter. SetOpenTime and
 * SetCloseTime keep the pndt and clsdt entries of SavedKeyHelper consistent across runs, and
 * OnDisable shuts everything down.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Core.Activation;
using Data;
using DG.Tweening;
using Newtonsoft.Json.Linq;
using Settings;
using UI.Elements;
using Unity.Sample.Core;
using UnityEngine;
using UnityEngine.Audio;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;
using Resolution = UnityEngine.Resolution;
using Screen = UnityEngine.Screen;
using System.Globalization;

// this class is allowing the debug console
// to be connected to the Unity/C# runtime
// it assumes a canvas exists and handles
// creating the graphics etc while passing
// it on to the main console class

[DefaultExecutionOrder(-90)]
public class App : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDisable; the assert in Awake catches a second App starting
    /// while one is registered.
    /// </summary>
    public static App Instance = null;

    /// <summary>
    /// Assigned in the inspector and passed to the sound system during Awake.
    /// </summary>
    public AudioMixer audioMixer;

    /// <summary>
    /// Stopwatch ticks per second, used in Update to turn elapsed ticks into seconds.
    /// </summary>
    private long _stopwatchFrequency;
    private Stopwatch _clock;
    private double _frameTime;
    private int _frameCount;

    // Startup.
    private async void Awake()
    {
        AppDebug.Assert(Instance == null);

        Instance = this;

        AppData.IsInitialized = true;

        _stopwatchFrequency = System.Diagnostics.Stopwatch.Frequency;
        _clock = new System.Diagnostics.Stopwatch();
        _clock.Start();

        // vSync is turned off because Unity ignores targetFrameRate while vSyncCount is non-zero.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 60;

        // The directories must exist before AppDebug.Init writes its log file into
        // LogfileDirectory.
        PathData.CheckDirectories();

        AppDebug.Init(PathData.LogfileDirectory, "console", false);

        ConsoleGUI consoleGui = Instantiate(Resources.Load<ConsoleGUI>("Prefabs/ConsoleGUI"));
        // The console survives scene loads, so it is created once here and not per scene.
        DontDestroyOnLoad(consoleGui);

        Console.Init(Application.version, Application.unityVersion, consoleGui);

        // Both commands are registered before CmdLoadConfig runs below, since that enqueues a
        // console exec of the user config file.
        Console.AddCommand("saveconfig", CmdSaveConfig, "Save the user config variables");
        Console.AddCommand("loadconfig", CmdLoadConfig, "Load the user config variables");
        Console.SetOpen(false);

        // Config vars are initialized before the config is loaded, and one console tick follows
        // ahead of the first Update so the enqueued exec can run before the AppData values below
        // are read.
        ConfigVar.Init();
        CmdLoadConfig(null);

        Console.ConsoleUpdate();

        var soundSystem = new SoundSystemBase();
        soundSystem.Init(audioMixer);
        SoundSystem.Initialize(soundSystem);

        // When the stored version differs from the running one, the locale is reset to "none",
        // which later sends startup to the language setup view instead of activation. The data
        // files are also copied again before the settings below are applied.
        if (AppData.AppVersion.Value != Application.version)
        {
            AppData.AppVersion.Value = Application.version;
            AppData.SelectedLocaleConfig.Value = "none";
            ConfigVar.SaveChangedVars(PathData.UserConfigFilename);
            await MoveDataAsync();
        }


        SetQualityLevel();
        SetFullscreen();

        // Runs as a coroutine because the resolution is applied at the end of a frame by
        // SetResolutionCor.
        StartCoroutine(SetScreenResolution());

        // Localization.
        await Localization.LocalizationSettings.Init();

        // The stored open time is checked against the clock before activation reads it, once the
        // strings are loaded and the dialog box has run its Awake, so its dialog can show.
        SetOpenTime();

        // Initialize the message bus.
        Core.MessageBus.Instance.Init();
        // Initialize the views.
        ViewManager.Instance.settingsView.Init();
        // Initialize the system buttons.
        SystemButtons.Instance.Init(OnApplicationQuit);

        // "none" means no locale has been chosen yet, either on a first run or after the version
        // reset above.
        if (AppData.SelectedLocaleConfig.Value == "none")
        {
            Core.MessageBus.Instance.onLanguageSetupViewShow?.Invoke();
        }
        else
        {
            ActivationController.Instance.Init();
        }
    }

    // Update is called once per frame.
    private void Update()
    {
        // Elapsed seconds since Awake, for example 3,000,000 ticks at a frequency of 10,000,000
        // give 0.3.
        _frameTime = (double)_clock.ElapsedTicks / _stopwatchFrequency;
        _frameCount = Time.frameCount;

        // Tell AppDebug what the current frame count is.
        AppDebug.SetFrameCount(_frameCount);

        // Tell console the frame time.
        Console.SetFrameTime(_frameTime);

        // Sound.
        SoundSystem.Instance.Update();

        // Console.
        Console.ConsoleUpdate();

        // Matches whichever key of the pair is pressed last: Alt going down while Return is held,
        // or Return going down while Alt is held, so Alt+Enter toggles exactly once per press.
        if (((Input.GetKeyDown(KeyCode.LeftAlt) || Input.GetKeyDown(KeyCode.RightAlt))
             && Input.GetKey(KeyCode.Return))
            || ((Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt))
                && Input.GetKeyDown(KeyCode.Return)))
        {
            UpdateScreenMode();
        }
    }

    // LateUpdate is called every frame, if the Behaviour is enabled and after all Update methods were called
    private void LateUpdate()
    {
        Console.ConsoleLateUpdate();
    }

    // Shutdown.
    private void OnDisable()
    {
        // The subsystems are shut down before Instance is cleared, and all DOTween tweens are
        // killed so none keeps animating objects being torn down.
        AppDebug.Shutdown();
        Console.Shutdown();
        SoundSystem.Instance.Shutdown();

        Instance = null;

        AppData.IsInitialized = false;

        DOTween.KillAll();

        // SetCloseTime also runs in OnApplicationQuit, so on quit the clsdt entry may be written
        // twice.
        SetCloseTime();

        Debug.Log("App was shutdown");
    }

    private async Task MoveDataAsync()
    {
        // Only the top level of StreamingAssets/Data is enumerated, and any path containing "meta"
        // anywhere is skipped, not only the .meta files.
        foreach (var file in Directory.EnumerateFiles(Path.Combine(Application.streamingAssetsPath, "Data")))
        {
            if (file.Contains("meta"))
            {
                continue;
            }

            using (var sourceStream = File.Open(file, FileMode.Open, FileAccess.Read))
            {
                // The substring from the last separator keeps the leading separator, so "…/Data"
                // plus "/items.json" gives a path inside persistent Data; File.Create overwrites
                // an existing copy.
                using (var destinationStream = File.Create(Path.Combine(
                           Application.persistentDataPath, "Data") + file.Substring(file.LastIndexOf(Path.DirectorySeparatorChar))))
                {
                    await sourceStream.CopyToAsync(destinationStream);
                }
            }
        }
    }

    private System.Collections.IEnumerator SetScreenResolution()
    {
        try
        {
            // Duplicates are removed with ResolutionEqualityComparer, so the stored index refers
            // to positions in this deduplicated list.
            var resolutions = Screen.resolutions.Distinct(new ResolutionEqualityComparer()).ToArray();

            // With no reported resolutions, the current screen size is applied in fullscreen and
            // no index is stored.
            if (resolutions.Length == 0)
            {
                Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
                yield break;
            }

            // Defaults to the last entry. A stored index of 0 or more is used as it is; a negative
            // one is replaced by the default and saved.
            var index = resolutions.Length - 1;

            if (AppData.Resolution.IntValue >= 0)
            {
                index = AppData.Resolution.IntValue;
            }
            else
            {
                AppData.Resolution.Value = index.ToString();
                ConfigVar.SaveChangedVars(PathData.UserConfigFilename);
            }

            // A stored index past the end throws here and is caught below. For example, with 5
            // resolutions a stored 7 is reset to 4 and saved, but no resolution is applied in this
            // run.
            StartCoroutine(SetResolutionCor(resolutions[index]));
        }
        catch (IndexOutOfRangeException e)
        {
            try
            {
                var index = Screen.resolutions.Distinct(new ResolutionEqualityComparer()).ToArray().Length - 1;
                AppData.Resolution.Value = index.ToString();
                ConfigVar.SaveChangedVars(PathData.UserConfigFilename);
                yield break;
            }
            catch (Exception ex)
            {
                Debug.LogError("Error while setting resolution index out of range ex: " + e);
                Debug.LogError("Error while setting resolution 2nd try: " + ex);
                yield break;
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Error while setting resolution: " + e);
        }
    }

    private System.Collections.IEnumerator SetResolutionCor(Resolution resolution)
    {
        // Waits for the end of the frame before resizing, and keeps the current fullscreen flag.
        yield return new WaitForEndOfFrame();

        Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreen);

        yield return null;
    }

    private void SetFullscreen()
    {
        try
        {
            // On Windows 7 the stored fullscreen setting is not applied at all.
            if (SystemInfo.operatingSystem.Contains("Windows 7"))
            {
                return;
            }

            var fullscreen = AppData.Fullscreen.BoolValue;

            // Fullscreen uses the borderless FullScreenWindow mode; otherwise the window mode is
            // Windowed.
            StartCoroutine(fullscreen
                ? SetFullScreenCor(FullScreenMode.FullScreenWindow, true)
                : SetFullScreenCor(FullScreenMode.Windowed, false));
        }
        catch (Exception)
        {
            Debug.LogError("Error while setting fullscreen");
            StartCoroutine(SetFullScreenCor(FullScreenMode.FullScreenWindow, true));
        }
    }

    private System.Collections.IEnumerator SetFullScreenCor(FullScreenMode mode, bool val)
    {
        // The mode and the fullscreen flag are set at the ends of two successive frames, mode
        // first.
        yield return new WaitForEndOfFrame();

        Screen.fullScreenMode = mode;

        yield return new WaitForEndOfFrame();

        Screen.fullScreen = val;

        yield return null;
    }

    private void SetQualityLevel()
    {
        try
        {
            // Defaults to the last quality level; a stored value of 0 or more overrides it without
            // an upper-bound check, and out-of-range values end in the catch.
            var level = QualitySettings.names.Length - 1;

            if (AppData.GraphicsQuality.IntValue >= 0)
            {
                level = AppData.GraphicsQuality.IntValue;
            }

            QualitySettings.SetQualityLevel(level, true);
        }
        catch (Exception e)
        {
            Debug.LogError("Error while setting quality: " + e);
        }
    }

    private void UpdateScreenMode()
    {
        if (Screen.fullScreen)
        {
            // Leaving fullscreen shrinks the window to two thirds of the current resolution in
            // integer math, for example 1920×1080 becomes 1280×720.
            Screen.SetResolution(Screen.currentResolution.width * 2 / 3, Screen.currentResolution.height * 2 / 3,
                false);

            StartCoroutine(SetFullScreenCor(FullScreenMode.Windowed, false));
        }
        else
        {
            StartCoroutine(BackFull());
        }
    }

    private System.Collections.IEnumerator BackFull()
    {
        // Waits until the fullscreen coroutine has finished, then re-applies the stored
        // resolution.
        yield return StartCoroutine(SetFullScreenCor(FullScreenMode.FullScreenWindow, true));
        StartCoroutine(SetScreenResolution());
    }

    private void CmdSaveConfig(string[] arguments)
    {
        ConfigVar.Save(PathData.UserConfigFilename);
    }

    private void CmdLoadConfig(string[] arguments)
    {
        // Loading goes through the console's exec command and is kept out of the command history.
        Console.EnqueueCommandNoHistory("exec " + PathData.UserConfigFilename);
    }

    public void OnApplicationQuit()
    {
        SetCloseTime();
        Application.Quit();
    }


    private void SetOpenTime()
    {
        // Checks the clsdt entry first and falls back to ctvtndt only when clsdt is missing; with
        // neither present, pndt is simply set to now.
        var data = SavedKeyHelper.ReadInfo();

        if (data.TryGetValue(nameof(TimeDataProperty.clsdt), out var testData))
        {
            // A negative comparison stores now as pndt. Otherwise the time-change dialog is shown
            // and pndt is set to year 1, the lowest DateTime.
            if (SavedKeyHelper.CompareWithNow(testData.ToString()) < 0)
            {
                SavedKeyHelper.UpdateInfo(TimeDataProperty.pndt, System.DateTime.Now);
            }
            else
            {
                Singleton<ModalDialogBox>.Instance.Show("TIME CHANGE ERROR", "Please set system time to real time",
                    ModalDialogBoxIcon.None, ModalDialogBoxButtons.Close);
                SavedKeyHelper.UpdateInfo(TimeDataProperty.pndt, new System.DateTime(1, 1, 1, 0, 0, 0));
            }

            return;
        }

        if (data.TryGetValue(nameof(TimeDataProperty.ctvtndt), out var testData2))
        {
            // Unlike the clsdt check, a result of zero also passes here. On failure pndt takes the
            // stored ctvtndt value, parsed as "yyyy-MM-dd HH:mm:ss" in the invariant culture.
            if (SavedKeyHelper.CompareWithNow(testData2.ToString()) <= 0)
            {
                SavedKeyHelper.UpdateInfo(TimeDataProperty.pndt, System.DateTime.Now);
            }
            else
            {
                Singleton<ModalDialogBox>.Instance.Show("TIME CHANGE ERROR", "Please set system time to real time",
                    ModalDialogBoxIcon.None, ModalDialogBoxButtons.Close);

                SavedKeyHelper.UpdateInfo(TimeDataProperty.pndt,
                    System.DateTime.ParseExact(testData2.ToString(), "yyyy-MM-dd HH:mm:ss",
                        CultureInfo.InvariantCulture));
            }

            return;
        }

        SavedKeyHelper.UpdateInfo(TimeDataProperty.pndt, System.DateTime.Now);
    }

    private void SetCloseTime()
    {
        var data = SavedKeyHelper.ReadInfo();

        // Nothing is written when pndt is missing.
        if (data.TryGetValue(nameof(TimeDataProperty.pndt), out var testData))
        {
            if (SavedKeyHelper.CompareWithNow(testData.ToString()) < 0)
            {
                SavedKeyHelper.UpdateInfo(TimeDataProperty.clsdt, System.DateTime.Now);
                return;
            }

            // clsdt becomes pndt plus the seconds the app has run, for example pndt 10:00:00 and
            // 90.5 s of runtime give 10:01:30.5.
            var date = SavedKeyHelper.ParseDate(testData.ToString());
            date = date.AddSeconds(Time.realtimeSinceStartup);
            SavedKeyHelper.UpdateInfo(TimeDataProperty.clsdt, date);
        }
    }
}
