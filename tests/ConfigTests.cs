using System.IO;
using Data;
using Unity.Sample.Core;
using Xunit;

// The user config as App.Awake keeps it: saved vars are written to user.cfg and the console's
// exec command reads them back.
public class ConfigTests
{
    [Fact]
    public void SavedConfigIsReadBackThroughExec()
    {
        var file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "user.cfg");
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        Console.Init("1.0.0", "engine", null);
        ConfigVar.Init();
        AppData.Fullscreen.Value = "0";
        AppData.SelectedLocaleConfig.Value = "en";
        ConfigVar.Save(file);

        ConfigVar.Init();
        Assert.Equal("none", AppData.SelectedLocaleConfig.Value);
        Console.EnqueueCommandNoHistory("exec " + file);
        Console.ConsoleUpdate();

        Assert.Equal("en", AppData.SelectedLocaleConfig.Value);
        Assert.False(AppData.Fullscreen.BoolValue);
    }
}
