/*
 * Each test drives the app by script strings passed to Run.Do ("wait", "set", "click", "type",
 * "show") and asserts on the text that Run.Do or Run.Show returns. Online tests create a
 * StandInServer in a using declaration before the run; offline tests create none. The private
 * helpers build the view paths and replay the start, sign-up and log-in steps, and Loading samples
 * the loading view over time. Two tests start the app twice and check, between or after the runs,
 * the files the first run left in Run.Persistent (user.cfg, licence.lic).
 */
using System;
using System.IO;
using System.Threading;
using Data;
using UnityEngine;
using Xunit;

// Activation and sign-in from the start (host scene Main), online against the stand-in server or
// offline without one: the licence check, sign-up, log-in, demo, the activation key (always
// refused), the update and the clock guard.
public class ActivationTests
{
    /// <summary>
    /// W prefixes every welcome-view path; Close clicks the third button of the modal dialog box
    /// and dismisses the refusal dialogs.
    /// </summary>
    private const string W = "Canvas/Views/WelcomeView/", LogIn = W + "LogInView/", SignUp = W + "SignUpView/",
        Key = W + "ActivationKeyView/", Close = "click Canvas/ModalDialogBox/Panel/button3";

    // A first start in English, on to activation.
    private static Run Start(bool fresh = true)
    {
        var run = new Run("Main", fresh);
        // Only a fresh start goes through the language step (dropdown entry 1, then Continue); a
        // restart with fresh false skips it and goes straight to what the saved settings lead to.
        if (fresh) run.Do("wait 1", "set " + W + "LanguageSetupView/Language/dropdown 1", "click " + W + "LanguageSetupView/Continue");
        return run;
    }

    // What the loading view shows, looked at every 0.05 s for this long.
    private static string Loading(Run run, float seconds = 2f)
    {
        var seen = "";
        // Each sample appends the view's text, so a message shown only briefly is still caught;
        // with the default 2 s that is about 40 samples, in the order they were seen.
        for (var t = 0f; t < seconds; t += 0.05f) seen += run.Do("wait 0.05", "show " + W + "LoadingView");
        return seen;
    }

    private static string SignUpAs(Run run, string name, string email, string password) => run.Do(
        "click " + LogIn + "toSignUpViewButton", "wait 0.5", "type " + SignUp + "nameInput " + name,
        "type " + SignUp + "emailInput " + email, "type " + SignUp + "passwordInput " + password,
        "click " + SignUp + "signUpButton", "wait 1.5", "show");

    private static string LogInAs(Run run, string email, string password) => run.Do(
        "type " + LogIn + "emailInput " + email, "type " + LogIn + "passwordInput " + password,
        "click " + LogIn + "submitButton", "wait 1.5", "show");

    [Fact]
    public void OnlineStartChecksTheVersionAndTheTokenThenShowsLogIn()
    {
        using var server = new StandInServer();
        using var run = Start();
        // (?s) lets .* run across line breaks, so the four messages must appear in this order
        // across all the samples.
        Assert.Matches("(?s)Connecting to the server.*Checking for updates.*Checking the saved key.*The saved key is not valid",
            Loading(run));
        Assert.Contains("LogInView", run.Show(W));
    }

    // Offline the saved key is checked only while remember-me is on; the choice is kept in user.cfg.
    [Fact]
    public void OfflineStartChecksRememberMeAndTheSavedKeyThenShowsLogIn()
    {
        // The using block disposes the first run before user.cfg is read and before the second run
        // starts.
        using (var first = Start())
        {
            Assert.Matches("(?s)No connection to the server.*The saved key is not valid", Loading(first));
            first.Do("set " + LogIn + "rememberMeToggle off");
        }
        Assert.Contains("config.rememberme \"0\"", File.ReadAllText(Path.Combine(Run.Persistent, "user.cfg")));

        using var run = Start(fresh: false);
        Assert.Contains("No saved key. Please sign in", Loading(run));
        Assert.Contains("rememberMeToggle  [ ]", run.Show(LogIn));
    }

    [Fact]
    public void SignUpAndLogInGoOnToTheActivationKey()
    {
        using var server = new StandInServer();
        using var run = Start();
        // Two seconds let the start checks finish, so the log-in view is shown when sign-up
        // begins.
        run.Do("wait 2");

        Assert.Contains("ActivationKeyView", SignUpAs(run, "Ann Lee", "ann@mail.example", "secret1"));

        // The back button of the key view returns to log-in, where the account just created signs
        // in.
        run.Do("click " + Key + "backButton", "wait 1");
        Assert.Contains("ActivationKeyView", LogInAs(run, "ann@mail.example", "secret1"));
    }

    [Fact]
    public void BadInputShowsTipsAndRefusalsShowTheirDialogs()
    {
        using var server = new StandInServer();
        using var run = Start();
        run.Do("wait 2");

        var screen = SignUpAs(run, "Ann", "ann@", "abc");
        Assert.Contains("The name must be at least 5 characters long", screen);
        Assert.Contains("Enter a valid e-mail address", screen);
        Assert.Contains("The password must be at least 6 characters long", screen);
        // The server never saw the e-mail, so the local checks stopped the sign-up before it was
        // sent.
        Assert.DoesNotContain("ann@", server.Users);

        run.Do("click " + SignUp + "backButton", "wait 0.5");
        SignUpAs(run, "Ann Lee", "ann@mail.example", "secret1");
        run.Do("click " + Key + "backButton", "wait 1");
        // Signing up again with the same address is refused by the server with its own dialog.
        Assert.Contains("This email is already registered", SignUpAs(run, "Ann Lee", "ann@mail.example", "secret1"));

        run.Do(Close, "wait 1");
        Assert.Contains("Wrong email or password", LogInAs(run, "ann@mail.example", "wrong12"));
        Assert.Contains("LogInView", run.Show(W));
    }

    // The licence server refuses every key; a key shorter than five characters is not sent.
    [Fact]
    public void AnActivationKeyIsRefusedAndLeadsBackToLogIn()
    {
        using var server = new StandInServer();
        using var run = Start();
        run.Do("wait 2");
        SignUpAs(run, "Ann Lee", "ann@mail.example", "secret1");

        // A four-character key is rejected locally with a tip and the view stays open.
        run.Do("type " + Key + "activationKeyInput ABCD", "click " + Key + "activateButton", "wait 1");
        Assert.Contains("The key must be at least 5 characters long", run.Show(Key));

        run.Do("type " + Key + "activationKeyInput ABCDE-12345", "click " + Key + "activateButton");
        // The refusal shows briefly in the loading view, so it is sampled for half a second.
        Assert.Contains("The activation key is not valid", Loading(run, 0.5f));
        run.Do("wait 1");
        Assert.Contains("LogInView", run.Show(W));
    }

    [Fact]
    public void DemoOpensTheMainMenuInDemoMode()
    {
        using var run = Start();
        run.Do("wait 2", "click " + LogIn + "demoButton", "wait 2");
        Assert.Contains("MainMenuView", run.Show("Canvas/Views"));
        Assert.True(AppData.IsDemo);
    }

    // The update is written to StreamingAssets/Updates and opened; the app quits 2 s (real time) later.
    [Theory]
    [InlineData("1.0.0", "1.0.0,1.1.0", 0, "update-1.1.0.bin")]
    [InlineData("1.0.0f1", "1.0.0f1,1.1.0b2", 1, "update-1.1.0b2.bin")] // the beta testers' branch
    public void ANewerVersionIsDownloadedAndOpened(string version, string versions, int beta, string file)
    {
        using var server = new StandInServer(versions);
        // Application.version is static, so the finally block resets it to 1.0.0 and deletes the
        // downloaded file even when an assertion fails.
        Application.version = version;
        var path = PathData.Update + file;
        try
        {
            using var run = new Run("Main");
            // With 1 the beta testers' branch is used, so from 1.0.0f1,1.1.0b2 the file offered is
            // update-1.1.0b2.bin.
            PlayerPrefs.SetInt("PARTICIPATE_IN_TESTING", beta);
            run.Do("wait 1", "set " + W + "LanguageSetupView/Language/dropdown 1", "click " + W + "LanguageSetupView/Continue", "wait 2");
            Assert.Contains("Update available", run.Show("Canvas/ModalDialogBox"));

            run.Do("click Canvas/ModalDialogBox/Panel/button1", "wait 0.5");
            Assert.Contains("Updating has finished", run.Show("Canvas/ModalDialogBox"));
            Assert.Equal(262144, new FileInfo(path).Length);
            // The last URL opened must be the file just written.
            Assert.Equal(path, Application.OpenedUrls[^1]);
            // The quit comes after real time, so each step sleeps 50 ms as well as advancing the
            // run; the loop gives up after 100 steps, about 5 s.
            for (var i = 0; i < 100 && !Application.QuitRequested; i++) { Thread.Sleep(50); run.Do("wait 0.05"); }
            Assert.True(Application.QuitRequested);
        }
        finally
        {
            Application.version = "1.0.0";
            File.Delete(path);
        }
    }

    [Fact]
    public void DecliningTheUpdateGoesOnToTheTokenCheck()
    {
        using var server = new StandInServer("1.0.0,1.1.0");
        using var run = Start();
        // The second button declines the update, and the start goes on to check the saved key.
        run.Do("wait 2", "click Canvas/ModalDialogBox/Panel/button2");
        Assert.Contains("Checking the saved key", Loading(run, 0.5f));
    }

    // Open and close times are kept in licence.lic; a close time later than now is a clock set back.
    [Fact]
    public void AStoredCloseTimeInTheFutureShowsTheTimeChangedDialog()
    {
        var licence = Path.Combine(Run.Persistent, "licence.lic");
        using (Start()) { }
        // The first run leaves the open and close times in licence.lic; the test decrypts it and
        // looks for both keys.
        var times = Security.Decipher.DecryptStringFromBytes_Des(File.ReadAllBytes(licence));
        Assert.Contains("pndt", times);
        Assert.Contains("clsdt", times);

        // Only a close time one day ahead is written, in the yyyy-MM-dd HH:mm:ss form, so on
        // restart the saved close time is later than now.
        File.WriteAllBytes(licence, Security.Decipher.EncryptStringToBytes_Des(
            "{\"clsdt\": \"" + DateTime.Now.AddDays(1).ToString("yyyy-MM-dd HH:mm:ss") + "\"}"));
        using var run = Start(fresh: false);
        run.Do("wait 1");
        Assert.Contains("Please set system time to real time", run.Show("Canvas/ModalDialogBox"));
    }
}
