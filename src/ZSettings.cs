/*
 * Holds a saved zspace.enabled config var with default "0", plus a helper that launches an
 * external process.
 */
using Unity.Sample.Core;
using System.Diagnostics;

/// <summary>
/// Class used to hold settings for z-space.
/// </summary>
public static class ZSettings
{
    #region Config Vars

    [ConfigVar(Name = "zspace.enabled", DefaultValue = "0", Flags = ConfigVar.Flags.Save)]
    public static ConfigVar IsZSpaceEnabled;

    #endregion

    /// <summary>
    /// Starts fileName with args directly, with no shell or window, then calls the app quit handler
    /// without waiting for the process.
    /// </summary>
    public static void ExecuteCommand(string fileName, string args)
    {
        var info = new ProcessStartInfo(fileName, args)
        {
            CreateNoWindow = true,
            UseShellExecute = false
        };
        
        Process.Start(info);
        App.Instance.OnApplicationQuit();
    }

}
