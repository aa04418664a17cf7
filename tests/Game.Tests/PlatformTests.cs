using System;
using CommonUnity3D.UGUI;
using SDK;
using StandIns;
using UnityEngine;
using Xunit;
using static TestWorld;

/// <summary>The platform kit's side: start-up, sign-in and payment callbacks as the native side sends
/// them, the back key, the build's identity and the pass-through services.</summary>
public class PlatformTests : WorldTest
{
    public override void Dispose()
    {
        GameServer.ConfirmRecharge = false;
        base.Dispose();
    }

    /// <summary>A message of the kit's native side, sent as it sends them: to the method of that name
    /// on the "(sdk_callback)" object.</summary>
    static void Native(string method, params object[] args)
    {
        Type callback = typeof(SdkController).Assembly.GetType("SDK.SDKCallback");
        Component target = GameObject.Find("(sdk_callback)").GetComponentsInChildren(callback)[0];
        callback.GetMethod(method).Invoke(target, args);
    }

    static void PressBack()
    {
        UnityHost.PressKey(KeyCode.Escape);
        UnityHost.Frame();
        UnityHost.ReleaseKey(KeyCode.Escape);
        UnityHost.Frame();
    }

    // The updater's start inits the kit: crash reports on, then the kit's init, and the object
    // the native side calls back, kept across scenes.
    [Fact]
    public void StartInitsTheKit()
    {
        TestWorld.LoginScene();

        int bugly = mLogs.FindIndex(l => l.StartsWith("BuglyAgent: exception handler enabled"));
        int init = mLogs.FindIndex(l => l.EndsWith(".initSDK (no Android platform)"));
        Assert.True(bugly >= 0 && bugly < init);
        Assert.NotNull(GameObject.Find("(sdk_callback)"));
    }

    // The kit's init answer fills the device record; its update answer goes on to the packs.
    [Fact]
    public void KitAnswersFillTheDeviceAndGoOn()
    {
        TestWorld.StartAccountService(s => s.version.isupdate = 1);
        TestWorld.FirstScene();
        TestWorld.Until(() => mLogs.Exists(l => l.EndsWith(".updateVersion (no Android platform)")));

        Native("OnInitSuc", "{\"mac\":\"aa:bb\",\"model\":\"Pad 3\"}");
        Native("OnUpdateSuc");
        TestWorld.Until(() => UIHost.Find("lb_text") != null);

        Assert.Equal("aa:bb", device.data.DeviceData.Instance.GetInfo("mac"));
        Assert.StartsWith("Network: ", Text("lb_text"));
    }

    // The kit's sign-in with status 1 signs the account in and offers the servers.
    [Fact]
    public void KitSignInOffersTheServers()
    {
        TestWorld.LoginScene();

        Native("OnAuthSuc", "{\"status\":\"1\",\"username\":100007,\"sign\":\"abc\",\"time\":\"1700000000\"}");
        TestWorld.Until(() => UIHost.Find("lb_severname") != null);

        Assert.Equal(100007, AccountData.Instance.Uid);
        Assert.Equal("100007", PlayerPrefs.GetString("QZLRaccount"));
        Assert.Equal("青云", Text("lb_severname"));
    }

    // A sign-in of any other status is ignored.
    [Fact]
    public void KitSignInOfAnotherStatusIsIgnored()
    {
        TestWorld.LoginScene();
        AccountData.Instance.Uid = 0;

        Native("OnAuthSuc", "{\"status\":\"0\",\"username\":100007,\"sign\":\"abc\",\"time\":\"1700000000\"}");
        Frames(30);

        Assert.Equal(0, AccountData.Instance.Uid);
        Assert.Null(UIHost.Find("lb_severname"));
    }

    // A switched account outside the game signs in at once.
    [Fact]
    public void SwitchedAccountSignsInAtOnce()
    {
        TestWorld.LoginScene();

        Native("OnAuthSuc", "{\"status\":\"1\",\"username\":100008,\"sign\":\"abc\",\"time\":\"1700000000\",\"switchAccount\":\"true\"}");
        TestWorld.Until(() => UIHost.Find("lb_severname") != null);

        Assert.Equal(100008, AccountData.Instance.Uid);
    }

    // A switched account in the game goes to the login state machine and the Lua side, and is
    // not signed in yet.
    [Fact]
    public void SwitchedAccountInTheGameWaits()
    {
        TestWorld.City();
        LoginController.isChangeAccount = true;
        TestWorld.LuaRecord("ChangeAccount");

        Native("OnAuthSuc", "{\"status\":\"1\",\"username\":100008,\"sign\":\"abc\",\"time\":\"1700000000\",\"switchAccount\":\"true\"}");

        Assert.Equal(new[] { "ChangeAccount" }, TestWorld.LuaCalls());
        Assert.False(LoginController.isChangeAccount);
        Assert.NotEqual(100008, AccountData.Instance.Uid);
    }

    // The kit's logout reaches the handler the game set on the wrapper.
    [Fact]
    public void KitLogoutReachesTheHandler()
    {
        SdkController.Instance.Init();
        int logouts = 0;
        SDKWrapper.Instance.OnSDKLogout = () => logouts++;

        Native("OnSDKLogout");

        Assert.Equal(1, logouts);
    }

    // The order goes to the kit as JSON whose "extension" is the order id.
    [Fact]
    public void PayHandsTheOrderToTheKit()
    {
        SdkController.Instance.Init();
        SDKPayParams order = new SDKPayParams { productId = "p6", price = 6, orderID = "42", extension = "other" };

        SdkController.Instance.pay(order);

        Assert.Contains(mLogs, l => l.EndsWith(".pay (no Android platform)"));
        Assert.Same(order, SdkController.Instance.PayParams);
        Assert.Contains("\"extension\":\"42\"", order.toJSON());
    }

    // The kit's paid answer asks the server to credit the order; it is finished only when the
    // server confirms it (by default the order is unpaid).
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void PaidAnswerIsCreditedOnlyWhenConfirmed(bool confirmed)
    {
        TestWorld.City();
        GameServer.ConfirmRecharge = confirmed;
        TestWorld.LuaRecord("updateFirstRechargeUi");
        SdkController.Instance.pay(new SDKPayParams { productId = "p6", price = 6, orderID = "42", roleId = "1001", serverId = "1" });

        Native("OnPay", "{\"transactionReceipt\":\"receipt-1\"}");
        Frames(3);

        Assert.Equal(confirmed, mLogs.Contains("on onReChargeRequest id=42"));
        Assert.Equal(confirmed, TestWorld.LuaCalls().Contains("updateFirstRechargeUi"));
        Assert.Equal(!confirmed, mLogs.Exists(l => l.StartsWith("order not paid")));
    }

    // With no order of this session, the one the kit echoes is credited; with neither, nothing.
    [Theory]
    [InlineData(",\"extraPayData\":{\"orderId\":\"77\",\"price\":\"6.5\",\"roleId\":\"1001\",\"serverId\":\"1\"}", true)]
    [InlineData("", false)]
    public void EchoedOrderIsCredited(string extra, bool credited)
    {
        TestWorld.City();
        GameServer.ConfirmRecharge = true;

        Native("OnPay", "{\"transactionReceipt\":\"receipt-2\"" + extra + "}");
        Frames(3);

        Assert.Equal(credited, mLogs.Contains("on onReChargeRequest id=77"));
        Assert.Equal(!credited, mLogs.Contains("last pay data is null. pay failed."));
    }

    // The back key, with no back support from the kit, asks whether to quit; OK quits.
    [Fact]
    public void BackKeyAsksToQuit()
    {
        TestWorld.LoginScene();

        PressBack();
        Assert.Contains(ConfigMgr.Instance.GameCfg.GetTextByKey(GameConfig.Type.LocalText, "EXIT_GAME"), Text("lb_text"));
        Assert.False(UnityHost.QuitRequested);
        UIHost.Click("bt_ok");

        Assert.True(UnityHost.QuitRequested);
        Assert.DoesNotContain(mLogs, l => l.StartsWith("SDKExtraGameData... {\"dataType\":5,"));
    }

    // In the game the back key first reports the exit to the kit; cancel stays.
    [Fact]
    public void BackKeyInTheGameReportsTheExit()
    {
        TestWorld.City();

        PressBack();
        UIHost.Click("bt_cancel");

        Assert.Contains(mLogs, l => l.StartsWith("SDKExtraGameData... {\"dataType\":5,"));
        Assert.False(UnityHost.QuitRequested);
        Assert.Null(UIHost.Find("lb_text"));
    }

    // A test build takes its identity from its settings, and its app id names no edition.
    [Fact]
    public void TestBuildIdentityComesFromTheSettings()
    {
        SdkController.Instance.Init();

        Assert.Equal(1, SdkController.Instance.GetAppID());
        Assert.Equal(1, SdkController.Instance.GetChannleID());
        Assert.Equal(1, SdkController.Instance.GetYhtVersion());
        Assert.Equal(1, SdkController.Instance.GetPlatform());
        Assert.False(VersionController.isKorea() || VersionController.isTaiwan() || VersionController.isVn()
            || VersionController.isWelbevia() || VersionController.isQuavinorEn() || VersionController.isQuavinorCn());
    }

    // Sharing and brightness pass to the kit, a web address opens, and the kit's scheme and
    // share answers go to the Lua side.
    [Fact]
    public void ServicesPassThrough()
    {
        SdkController.Instance.Init();
        TestWorld.LuaRecord("openUIByScheme", "iosToUnity");

        SdkController.Instance.PlatformSharing(1, "Come and play", "Title", string.Empty, "http://127.0.0.1/share");
        SdkController.Instance.SetBrightness(80);
        SdkController.Instance.CallURL("ignored", "http://127.0.0.1/help");
        Native("OnAppSchemeCallback", "game://bag");
        Native("OnSDKCallback", "{\"result\":\"1\"}");

        Assert.Contains(mLogs, l => l.EndsWith(".share (no Android platform)"));
        Assert.Contains(mLogs, l => l.EndsWith(".setBrightness (no Android platform)"));
        Assert.Contains("Application.OpenURL: http://127.0.0.1/help", mLogs);
        Assert.Equal(new[] { "openUIByScheme game://bag", "iosToUnity 1 1" }, TestWorld.LuaCalls());
    }
}
