using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One run of the host's scenes through the stand-in player, in-process, as a user would drive it.
// The process gets its own temporary persistent folder; a fresh run empties it.
public sealed class Run : IDisposable
{
    public static readonly string Persistent = Path.Combine(Path.GetTempPath(), "lab-tests-" + Guid.NewGuid().ToString("N"));
    private readonly StringWriter _out = new StringWriter();
    public readonly Player Player;

    [ModuleInitializer]
    internal static void UseTemporaryFolder()
    {
        Application.persistentDataPath = Persistent;
        Application.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        Host.Program.RegisterScenes();
    }

    public const string Inventory = "LabUI/LabView/InventoryPanel/Root/Scroll/Content/InventoryElmnt(Clone)";
    public const string Menu = "/AnchorUI/InventoryActionsSimModePanel(Clone)/Root/ActionsMenu/Button";   // a placed item's action menu
    public const string Actions = Menu + "/Actions(Clone)/";
    public const string Stop = "click LabUI/LabView/FooterPanel/Root/Simulation/Stop";

    /// <summary>The screen point "x y" where the main camera sees the world point.</summary>
    public static string ScreenAt(Vector3 world)
    {
        var p = Camera.main.WorldToScreenPoint(world);
        return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0} {1:0}", p.x, p.y);
    }

    public Run(string scene, bool fresh = true)
    {
        if (fresh && Directory.Exists(Persistent)) Directory.Delete(Persistent, true);
        Directory.CreateDirectory(Persistent);
        Application.QuitRequested = false;
        Default.InventoryPointer.currentInventory = null;                 // as a new process has them
        Data.AppData.SetNormalMode();
        Player = new Player(_out);
        Player.Start(scene);
    }

    /// <summary>Runs typed commands; returns what was printed meanwhile.</summary>
    public string Do(params string[] commands)
    {
        var start = _out.GetStringBuilder().Length;
        foreach (var c in commands) Player.Execute(c);
        return _out.ToString().Substring(start);
    }

    public string Show(string path = "") => Do("show " + path);

    /// <summary>The lab test start (`Lab N`) with experiment N.</summary>
    public static Run Lab(int experiment)
    {
        Host.LabScenes.Experiment = experiment;
        var run = new Run("LabTest");
        run.Do("wait 1");
        return run;
    }

    /// <summary>Drags inventory item [i] out of the panel to a point of the screen and drops it.</summary>
    public void Place(int item, string at = "960 540") =>
        Do("mouse 900 500", $"drag {Inventory}[{item}]", "mouse " + at, "drop", "wait 0.2");

    public string File(string name) => System.IO.File.ReadAllText(Path.Combine(Persistent, name));

    // A simulation left running is stopped first: its flag is static, as in a process that goes on.
    public void Dispose()
    {
        if (Default.SimulationManager.IsEnableSimulation) Default.SimulationManager.Instance.LaunchSimulation(false);
        Engine.Shutdown();
    }
}
