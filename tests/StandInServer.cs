using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

// The stand-in server started as a process on a free port, with its own data folder; the scripts'
// hosts point at it (LAB_SERVER_URL) until it is disposed.
public sealed class StandInServer : IDisposable
{
    public readonly string Data = Path.Combine(Path.GetTempPath(), "lab-tests-server-" + Guid.NewGuid().ToString("N"));
    private readonly Process _process;

    public StandInServer(string versions = "1.0.0")
    {
        var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
        foreach (var a in new[] { Path.Combine(AppContext.BaseDirectory, "Server.dll"), "--port", "0", "--data", Data, "--versions", versions })
            info.ArgumentList.Add(a);
        _process = Process.Start(info);
        // The first line names the address; the rest is drained so the server never blocks on it.
        var started = new ManualResetEventSlim();
        _process.OutputDataReceived += (_, e) =>
        {
            if (started.IsSet || e.Data == null) return;
            Environment.SetEnvironmentVariable("LAB_SERVER_URL", e.Data.Split(' ')[4].TrimEnd('/'));
            started.Set();
        };
        _process.BeginOutputReadLine();
        if (!started.Wait(TimeSpan.FromSeconds(30))) throw new TimeoutException("the stand-in server did not start");
    }

    public string Users => File.ReadAllText(Path.Combine(Data, "users.json"));

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("LAB_SERVER_URL", null);
        _process.Kill();
        _process.WaitForExit();
        _process.Dispose();
        Directory.Delete(Data, true);
    }
}
