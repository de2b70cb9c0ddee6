/*
 * Boots the app before default-order scripts. It sets logging, a console kept across scene loads
 * and saved user config. On a changed app version it saves the config and copies bundled data to
 * persistent storage. It then starts localization and the scene's lab test. Each frame it feeds
 * frame count and elapsed time to the log and console.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Audio;
using Unity.Sample.Core;
using System.Threading.Tasks;
using Debug = UnityEngine.Debug;
using Data;


[DefaultExecutionOrder(-90)]
public class Bootstrap : MonoBehaviour
{
    public AudioMixer audioMixer;

    private long _stopwatchFrequency;
    private System.Diagnostics.Stopwatch _clock;
    private double _frameTime;
    private int _frameCount;

    [SerializeField] private int experimentId;
    
    private Default.LabSceneStart _labSceneStart;

    /// <summary>
    /// Being async void, Awake returns at its first await and finishes on later frames, so Update
    /// may already run; that works because the clock is started before any await.
    /// </summary>
    private async void Awake()
    {
        AppData.IsInitialized = true;

        AppData.SetNormalMode();
        _stopwatchFrequency = System.Diagnostics.Stopwatch.Frequency;
        _clock = new System.Diagnostics.Stopwatch();
        _clock.Start();

        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 60;

        PathData.CheckDirectories();
        AppDebug.Init(PathData.LogfileDirectory, "console");
        var console = Instantiate(Resources.Load<ConsoleGUI>("Prefabs/ConsoleGUI"));
        DontDestroyOnLoad(console);
        
        Console.Init(Application.version, Application.unityVersion, console);
        Console.AddCommand("saveconfig", CmdSaveConfig, "Save the user config variables");
        Console.AddCommand("loadconfig", CmdLoadConfig, "Load the user config variables");
        Console.SetOpen(false);

        ConfigVar.Init();
        // This only enqueues an exec of the user config file; the values apply when the console
        // processes its queue.
        CmdLoadConfig(null);
        Console.ConsoleUpdate();

        // If app version different, save the new config and copy over new data
        // or first app run defaults to normal data
        if (AppData.AppVersion.Value != Application.version)
        {
            AppData.AppVersion.Value = Application.version;
            ConfigVar.SaveChangedVars(PathData.UserConfigFilename);

            await MoveDataAsync();
        }

        await Localization.LocalizationSettings.Init();
        
        // The scene must contain a LabSceneStart, or FindObjectOfType returns null and InitTest
        // throws.
        _labSceneStart = FindObjectOfType<Default.LabSceneStart>();
        _labSceneStart.InitTest(experimentId);
    }
    
    private void Update()
    {
        // Seconds since Awake started the stopwatch, not one frame's length: 15,000,000 ticks at a
        // frequency of 10,000,000 gives 1.5.
        _frameTime = (double)_clock.ElapsedTicks/ _stopwatchFrequency;
        _frameCount = Time.frameCount;
        AppDebug.SetFrameCount(_frameCount);
        Console.SetFrameTime(_frameTime);
        Console.ConsoleUpdate();
    }

    private void LateUpdate()
    {
        Console.ConsoleLateUpdate();
    }
    

    private void CmdSaveConfig(string[] arguments)
    {
        ConfigVar.Save(PathData.UserConfigFilename);
    }

    private void CmdLoadConfig(string[] arguments)
    {
        Console.EnqueueCommandNoHistory("exec " + PathData.UserConfigFilename);
    }
    
    private async Task MoveDataAsync()
    {
        // This is used for offline platforms.
            foreach (string filepath in Directory.EnumerateFiles(Path.Combine(Application.streamingAssetsPath, "Data")))
            {
                // Skips any path containing meta anywhere, which covers Unity .meta files.
                if (!filepath.Contains("meta"))
                {
                    // The target name is the source path's tail from its last separator, appended
                    // to the persistent Data folder; File.Create replaces an existing file there.
                    using (FileStream
                           sourceStream = File.Open(filepath, FileMode.Open, FileAccess.Read),
                           destinationStream = File.Create(Path.Combine(Application.persistentDataPath, "Data") + filepath.Substring(filepath.LastIndexOf(Path.DirectorySeparatorChar))))
                    {
                        await sourceStream.CopyToAsync(destinationStream);
                    }
                }
            }
    }
}
