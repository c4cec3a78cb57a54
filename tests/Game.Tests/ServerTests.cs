/*
 * Drives the account screen, the login helpers, the cloud save upload and support requests against
 * game servers that a Servers object runs in a temporary folder. Each test gets a new data folder,
 * a new Settings instance and an empty login cache, which is a private static field of
 * JcConnectionHelper. Dispose logs out, stops the servers and clears the same state. The UI is
 * built by hand: Child makes named children and writes them into the parent's private field of the
 * same name, as inspector links would, and Controller registers the inactive prototypes with a
 * ScreenController. Results that arrive from the game's worker threads are awaited with Until,
 * which steps frames and sleeps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using com.selsario.services;
using GameServers;
using NetworkModel.Support;
using Thrift.Transport;
using UnityEngine;
using Xunit;
using static ScenePart;

// The account screen, cloud save and support request against the stand-in game servers, started in-process.
public class ServerTests : IDisposable
{
    /// <summary>
    /// Private instance and static fields together, so the same flags can read screen fields and
    /// reset the static login cache.
    /// </summary>
    const BindingFlags Private = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic;
    readonly GameObject prefabs = new GameObject("ServerTestsPrefabs");
    /// <summary>
    /// xUnit builds a new class instance for each test, so each test gets its own servers and data
    /// folder, and Dispose stops them.
    /// </summary>
    readonly Servers servers = new Servers(Directory.CreateTempSubdirectory().FullName);
    ScreenController controller;
    SocialHelper social;

    public ServerTests()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Directory.CreateTempSubdirectory().FullName);
        if (Settings.WeakInstance)
            UnityEngine.Object.DestroyImmediate(Settings.WeakInstance.gameObject);
        // Children made under this inactive holder stay inactive, as prefab prototypes would.
        prefabs.SetActive(false);
        // The store registers its currencies on first use; a new data folder holds no money.
        ShopDescription.ClearObsoleteCurrencies();
        // The login kept by a test before belongs to another data folder.
        typeof(JcConnectionHelper).GetField("_jcLogin", Private).SetValue(null, null);
    }

    public void Dispose()
    {
        // Logs out before the servers stop and before the cached login is cleared, so no session
        // from this test carries over.
        JcLoginServiceWorker.LogOut();
        servers.Dispose();
        typeof(JcConnectionHelper).GetField("_jcLogin", Private).SetValue(null, null);
        if (controller)
            UnityEngine.Object.DestroyImmediate(controller.gameObject);
        if (social)
            UnityEngine.Object.DestroyImmediate(social.gameObject);
        UnityEngine.Object.DestroyImmediate(prefabs);
        if (Settings.WeakInstance)
            UnityEngine.Object.DestroyImmediate(Settings.WeakInstance.gameObject);
    }

    // Runs frames until the game's worker threads have had their answers.
    internal static void Until(Func<bool> done)
    {
        // The condition is checked once before any frame, so a condition that already holds costs
        // nothing; otherwise there are up to 500 rounds of one frame plus a 10 ms sleep, about
        // five seconds, before the assertion fails.
        bool met = done();
        for (int i = 0; i < 500 && !met; i++)
        {
            Frames.Step();
            Thread.Sleep(10);
            met = done();
        }
        Assert.True(met);
    }

    static T Field<T>(object owner, string name)
    {
        // A wrong field name makes GetField return null, and the call then throws.
        return (T)owner.GetType().GetField(name, Private).GetValue(owner);
    }

    static T Child<T>(Component parent, string name) where T : Component
    {
        var go = new GameObject(name);
        go.transform.parent = parent.transform;
        // A component the new object already has is reused, which matters for Transform, since
        // every GameObject carries one.
        T child = go.GetComponent<T>() ?? go.AddComponent<T>();
        // The ?. skips parents that have no field of that name. For Transform the GameObject
        // itself is stored, so a container field named this way must accept a GameObject.
        parent.GetType().GetField(name, Private)?.SetValue(parent, typeof(T) == typeof(Transform) ? go : child);
        return child;
    }

    // The screen controller with the account screen, the solution popup and the connection error popup linked as in the inspector.
    ScreenController Controller()
    {
        var account = Child<GSChangeAccountScreen>(prefabs.transform, "TRICOLOR_changeAccount_popup");
        foreach (string label in new[] { "WarningLabel", "SuccessLabel", "HeaderLabel" })
            Child<UILabel>(account, label);
        foreach (string container in new[] { "ConfirmEmailContainer", "TopPanel", "LoadingContainer" })
            Child<Transform>(account, container);
        foreach (string input in new[] { "EmailInputField", "PasswordInputField", "PasswordConfirmInputField" })
            Child<UIInput>(account, input);
        Child<UIButton>(account, "ButtonDone");
        Child<UIButton>(account, "ButtonCancel");
        var confirm = Child<ConfirmSolutionScreen>(prefabs.transform, "SolutionFromSupport");
        Child<UIButton>(confirm, "ok");
        Child<UIButton>(confirm, "cancel");
        Child<UILabel>(confirm, "message");
        // The connection error popup, whose switch-account button opens the account screen.
        var error = Child<GSConnectionErrorScreen>(prefabs.transform, "TRICOLOR_NoConnect_popup");
        Child<UIButton>(error, "buttonRetry");
        Child<UIButton>(error, "buttonSwitchAccount");

        var go = new GameObject("ServerTestsUI");
        // The controller's object stays inactive while its fields are set, so whatever it does on
        // activation already sees lazy initialization, an empty preload list and the three
        // prototypes.
        go.SetActive(false);
        controller = go.AddComponent<ScreenController>();
        controller.lazyInitialization = true;
        typeof(ScreenController).GetField("_preloadList", Private).SetValue(controller, new List<string>());
        controller.linked_prefabs_screens.Add(account.gameObject);
        controller.linked_prefabs_screens.Add(confirm.gameObject);
        controller.linked_prefabs_screens.Add(error.gameObject);
        go.SetActive(true);
        // The error popup goes on the stack first, so the account screen opens on top of it; the
        // tied-account case expects to return to it.
        controller.PushScreen<GSConnectionErrorScreen>();
        return controller;
    }

    // The account screen in the given mode with the email and passwords typed, Done pressed.
    GSChangeAccountScreen Done(GSChangeAccountScreenMode mode, string email, string password)
    {
        // The UI is built on first use only; later calls reuse the same controller and its screen
        // stack.
        if (!controller)
            Controller();
        GSChangeAccountScreen.Setup(mode);
        var screen = controller.PushScreen<GSChangeAccountScreen>();
        Field<UIInput>(screen, "EmailInputField").value = email;
        Field<UIInput>(screen, "PasswordInputField").value = password;
        // The confirm field gets the same password, so the account screen sees the two passwords
        // match.
        Field<UIInput>(screen, "PasswordConfirmInputField").value = password;
        Press(Field<UIButton>(screen, "ButtonDone"));
        return screen;
    }

    static string Warning(GSChangeAccountScreen screen)
    {
        UILabel label = Field<UILabel>(screen, "WarningLabel");
        // Returns null while the warning label is hidden, so callers can wait for any warning or
        // for an exact text.
        return label.gameObject.activeSelf ? label.text : null;
    }

    static void Registered(string email, string password)
    {
        // Starts at Fail, so the wait only ends once the coroutine has called back with Success;
        // any other answer runs out the wait and fails the test.
        var result = LoginServiceResult.Fail;
        CoroutineStarter.StartCoroutine(JcConnectionHelper.Registration(email, password, answer => result = answer));
        Until(() => result == LoginServiceResult.Success);
    }

    // A solution put in the support server's data folder for a request, as support staff would.
    void Put(string requestId, Solution solution)
    {
        // Writes the solution in compact form to the file the support server names for that
        // request id.
        File.WriteAllBytes(servers.Support.SolutionFile(requestId), TMemoryBuffer.SerializeCompact(solution));
    }

    static string Requested()
    {
        // Sending a request makes the profile's ServiceData hold the id the server returns; the
        // wait ends once it is set.
        SupportRequest.OnSendRequestNoParams();
        Until(() => Settings.Instance.profile.ServiceData.RequestId != null);
        return Settings.Instance.profile.ServiceData.RequestId;
    }

    [Fact]
    public void TheAccountScreenCreatesAnAccountLogsIntoItAgainAndChangesIt()
    {
        Done(GSChangeAccountScreenMode.CreateNewAccount, "racer@example.com", "secret12");
        Until(() => JcConnectionHelper.IsConnected());
        Frames.Run(2);
        Assert.Equal("racer@example.com", JcConnectionHelper.JcLogin.Login);
        // This first login's token is kept so that the next wait can tell a fresh login from this
        // one.
        string token = JcLoginServiceWorker.GetAccessToken();

        Done(GSChangeAccountScreenMode.ChangeAccount, "racer@example.com", "secret12");
        Until(() => JcLoginServiceWorker.GetAccessToken() != token && JcConnectionHelper.IsConnected());

        // Tying the account to a new address and password closes the account screen back to the
        // error popup and saves both values in the login.
        Done(GSChangeAccountScreenMode.TiedAccount, "driver@example.com", "secret34");
        Until(() => controller.current is GSConnectionErrorScreen);
        Assert.Equal("driver@example.com", JcConnectionHelper.JcLogin.Login);
        Assert.Equal("secret34", JcConnectionHelper.JcLogin.Password);
    }

    [Fact]
    public void TheAccountScreenRefusesAWrongPasswordATakenNameAndAStoppedServer()
    {
        Registered("taken@example.com", "secret12");

        // Each refusal shows its own warning text, and the screen is popped before the next
        // attempt so the screens do not pile up.
        var screen = Done(GSChangeAccountScreenMode.ChangeAccount, "taken@example.com", "wrong123");
        Until(() => Warning(screen) == "INCORRECT EMAIL ADDRESS OR PASSWORD");
        controller.PopScreen();
        screen = Done(GSChangeAccountScreenMode.CreateNewAccount, "taken@example.com", "secret12");
        Until(() => Warning(screen) == "CURRENT EMAIL ALLREADY IN USE");
        controller.PopScreen();
        // With the servers stopped the switch fails on the connection, and the login registered
        // earlier is kept.
        servers.Dispose();
        screen = Done(GSChangeAccountScreenMode.ChangeAccount, "other@example.com", "secret12");
        Until(() => Warning(screen) == "CONNECTION ERROR");
        Assert.Equal("taken@example.com", JcConnectionHelper.JcLogin.Login);
    }

    [Fact]
    public void ANewPlayersFirstConnectionRegistersItsTemporaryAccountAndALostServerEndsTheConnection()
    {
        var result = LoginServiceResult.Fail;
        // With no saved login the helper makes a temporary one and registers it, so the result is
        // Success while the login stays temporary.
        CoroutineStarter.StartCoroutine(JcConnectionHelper.LoginOrCreateAccount(answer => result = answer));
        Until(() => result == LoginServiceResult.Success);
        Assert.True(JcConnectionHelper.JcLogin.IsTempLogin());
        Assert.True(JcConnectionHelper.IsConnected());

        // The ping notices and stops.
        servers.Dispose();
        Until(() => !JcConnectionHelper.IsConnected());
    }

    [Fact]
    public void AnUploadedSaveIsWhatTheAccountScreensLastSaveCheckFinds()
    {
        Registered("saver@example.com", "secret12");
        // The upload is made from the current save and polled through IsDone; a null Error means
        // the server took it.
        var upload = new GSGroupSaveUploader(Settings.Instance.CreateNetworkSave());
        Until(() => upload.IsDone);
        Assert.Null(upload.Error);

        // Cancel after a failed switch logs back in, and closes the screen only if the last save is the one sent.
        var screen = Done(GSChangeAccountScreenMode.ChangeAccount, "saver@example.com", "wrong123");
        // The wrong password makes sure the failed-switch state is reached before Cancel is
        // pressed.
        Until(() => Warning(screen) != null);
        Press(Field<UIButton>(screen, "ButtonCancel"));
        Until(() => controller.current != screen);
        Assert.True(JcConnectionHelper.IsConnected());
    }

    [Fact]
    public void ASupportRequestGetsItsIdAndOnlyTheSolutionForItIsAppliedOnConfirm()
    {
        // Kept in a field so that Dispose can destroy it.
        social = new GameObject("SocialHelper").AddComponent<SocialHelper>();
        // The id the online service gives a player.
        Settings.Instance.profile.Version.OnlineUid = new byte[] { 7, 1, 2, 3 };
        string first = Requested();
        // The first solution names its own request and grants 500 of the common currency.
        Put(first, new Solution { RequestUid = first, Message = "Refund", Actions = new List<SolutionAction> { new SolutionAction { CommonDelta = 500 } } });
        Controller();

        SupportRequest.CheckForSolution();
        // CheckSolution turns true once a matching solution is held, and the confirmation popup is
        // then the current screen.
        Until(() => SupportRequest.CheckSolution());
        var popup = Assert.IsType<ConfirmSolutionScreen>(controller.current);
        Assert.Equal("Refund", Field<UILabel>(popup, "message").text);
        Press(Field<UIButton>(popup, "ok"));
        // Confirming applies the 500 and clears the stored request id, which lets a new request be
        // made.
        Assert.Equal(500, Settings.Instance.fund.common);
        Assert.Null(Settings.Instance.profile.ServiceData.RequestId);

        string second = Requested();
        Assert.NotEqual(first, second);
        // The second solution is filed under the new id but names the first request, so it is
        // dropped: the id is cleared, no popup is pending and the fund stays at 500.
        Put(second, new Solution { RequestUid = first, Actions = new List<SolutionAction> { new SolutionAction { CommonDelta = 500 } } });
        SupportRequest.CheckForSolution();
        Until(() => Settings.Instance.profile.ServiceData.RequestId == null);
        Assert.False(SupportRequest.CheckSolution());
        Assert.Equal(500, Settings.Instance.fund.common);
    }
}
