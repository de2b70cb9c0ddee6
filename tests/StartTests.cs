/*
 * Drives the app's Main scene through Run sessions, each fed commands, and asserts on the shown
 * hierarchy text and the saved user.cfg. The tests cover a first and a repeated start, the
 * language choice and its strings, a failing translations server, the console's config commands,
 * the Alt+Enter screen switch, and the fading views with the modal dialog. LAB_SERVER_URL is
 * process-wide, so the test that sets it clears it afterwards.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

// The start of the app (host scene Main): config, language setup, strings, console, views.
public class StartTests
{
    private const string Setup = "Canvas/Views/WelcomeView/LanguageSetupView";

    [Fact]
    public void FirstStartAsksForTheLanguageThenGoesToActivation()
    {
        using var run = new Run("Main");
        run.Do("wait 1");
        Assert.Contains("LanguageSetupView", run.Show("Canvas/Views/WelcomeView"));

        // Dropdown index 1 is English and 0 Ukrainian, as the language test shows.
        run.Do("set " + Setup + "/Language/dropdown 1", "click " + Setup + "/Continue", "wait 2");

        var screen = run.Show("Canvas/Views/WelcomeView");
        Assert.Contains("LogInView", screen);
        Assert.DoesNotContain("LanguageSetupView", screen);
        Assert.Contains("app.version \"1.0.0\"", run.File("user.cfg"));
    }

    [Fact]
    public void SecondStartSkipsTheLanguageSetup()
    {
        // The first run is disposed before the second starts; clicking Continue with no language
        // chosen is enough to finish the setup.
        using (var first = new Run("Main")) first.Do("wait 1", "click " + Setup + "/Continue", "wait 2");

        // fresh: false keeps what the first run stored, so the start shows LoadingView at once
        // instead of the setup.
        using var run = new Run("Main", fresh: false);
        Assert.Contains("LoadingView", run.Show("Canvas/Views/WelcomeView"));
        run.Do("wait 2");
        var screen = run.Show("Canvas/Views/WelcomeView");
        Assert.Contains("LogInView", screen);
        Assert.DoesNotContain("LanguageSetupView", screen);
    }

    // The strings come from Physics_MainBase.json (no translations server here), in the chosen
    // language, and every shown text follows a change of language.
    [Fact]
    public void ChangingTheLanguageChangesTheTextsAndIsSaved()
    {
        using var run = new Run("Main");
        run.Do("wait 1", "set " + Setup + "/Language/dropdown 0");
        Assert.Contains("\"Оберіть мову\"", run.Show(Setup));
        Assert.Contains("\"Продовжити\"", run.Show(Setup));

        run.Do("set " + Setup + "/Language/dropdown 1");

        Assert.Contains("\"Choose your language\"", run.Show(Setup));
        Assert.Contains("\"Continue\"", run.Show(Setup));
        Assert.Contains("localization.language \"en\"", run.File("user.cfg"));
    }

    // A translations server that answers an error page, not JSON, counts as unchanged: the start
    // goes on to the language setup.
    [Fact]
    public void AnErrorPageFromTheTranslationsServerCountsAsUnchanged()
    {
        // Port 0 lets the system pick a free port. The listener is stopped at once so
        // HttpListener, which needs a concrete port in its prefix, can take it.
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        var url = $"http://127.0.0.1:{((IPEndPoint)free.LocalEndpoint).Port}/";
        free.Stop();
        using var server = new HttpListener { Prefixes = { url } };
        server.Start();
        // Runs in the background for the rest of the test, answering every request with status 500
        // and a plain-text body.
        Task.Run(async () =>
        {
            while (true)
            {
                var context = await server.GetContextAsync();
                context.Response.StatusCode = 500;
                context.Response.Close(Encoding.ASCII.GetBytes("Internal Server Error"), false);
            }
        });
        Environment.SetEnvironmentVariable("LAB_SERVER_URL", url);
        try
        {
            using var run = new Run("Main");
            run.Do("wait 1");
            Assert.Contains("LanguageSetupView", run.Show("Canvas/Views/WelcomeView"));
        }
        finally
        {
            // Cleared in finally so a failing assertion cannot leave the URL set for later tests.
            Environment.SetEnvironmentVariable("LAB_SERVER_URL", null);
        }
    }

    [Fact]
    public void ConsoleSavesAndLoadsTheConfig()
    {
        using var run = new Run("Main");
        run.Do("key F12", "type ConsoleGUI(Clone)/input settings.vsync 0", "type ConsoleGUI(Clone)/input saveconfig");
        Assert.Contains("settings.vsync \"0\"", run.File("user.cfg"));

        // The file is overwritten outside the console. Running loadconfig and then saveconfig and
        // finding "1" written back proves the loaded value reached the in-memory config.
        File.WriteAllText(Path.Combine(Run.Persistent, "user.cfg"), "settings.vsync \"1\"\n");
        run.Do("type ConsoleGUI(Clone)/input loadconfig", "type ConsoleGUI(Clone)/input saveconfig", "type ConsoleGUI(Clone)/input settings.vsync", "wait 0.1");
        Assert.Contains("settings.vsync \"1\"", run.File("user.cfg"));
        Assert.Contains("settings.vsync = \"1\"", run.Show("ConsoleGUI(Clone)/output"));     // the view shows what the console wrote
    }

    [Fact]
    public void AltEnterSwitchesFullscreen()
    {
        using var run = new Run("Main");
        // With no path, Show gives text that names the window mode, such as "fullscreen]".
        Assert.Contains("fullscreen]", run.Show());
        // Return is pressed while LeftAlt is held; the short wait lets the switch take effect.
        run.Do("hold LeftAlt", "key Return", "release LeftAlt", "wait 0.2");
        Assert.Contains("windowed]", run.Show());
    }

    [Fact]
    public void ViewsFadeAndTheDialogShowsItsText()
    {
        using var run = new Run("Main");
        // 0.05 s is short enough to catch the setup view mid-fade, with its alpha between 0 and 1;
        // 0.15 s later the loading view is still partly faded.
        run.Do("wait 1", "set " + Setup + "/Language/dropdown 1", "click " + Setup + "/Continue", "wait 0.05");
        Assert.Contains("LanguageSetupView  (alpha 0.", run.Show("Canvas/Views/WelcomeView"));
        run.Do("wait 0.15");
        Assert.Contains("LoadingView  (alpha 0.", run.Show("Canvas/Views/WelcomeView"));
        run.Do("wait 2");

        run.Do("type Canvas/Views/WelcomeView/LogInView/emailInput ann@mail.example",
            "click Canvas/Views/WelcomeView/LogInView/passResetButton", "wait 1");

        var dialog = run.Show("Canvas/ModalDialogBox");
        Assert.Contains("password reset link", dialog);
        Assert.Contains("\"Close\"", dialog);
        // Clicking button3 dismisses the dialog; the wait lets it go before its text is checked
        // again.
        run.Do("click Canvas/ModalDialogBox/Panel/button3", "wait 1");
        Assert.DoesNotContain("password reset link", run.Show("Canvas/ModalDialogBox"));
    }
}
