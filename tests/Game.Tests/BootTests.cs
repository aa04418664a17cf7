using System.IO;
using System.Reflection;
using Assets.Scripts.Setting;
using CommonAIClient.Unity.Battle;
using CommonUnity3D.MFUnity.LoadUtil;
using CommonUnity3D.UGUI;
using StandIns;
using UnityEngine;
using Xunit;
using static TestWorld;

/// <summary>The program's start in the example's first scene: the global object, the updater,
/// the version check, the packs and the battle templates; the global tick and chapter downloads.</summary>
public class BootTests : WorldTest
{
    static string LocalText(string key)
    {
        return ConfigMgr.Instance.GameCfg.GetTextByKey(GameConfig.Type.LocalText, key);
    }

    // The global object reads the word tables it is given, makes the battle factory and turns
    // a tap on a node that takes no touches into the "tap inside" tip.
    [Fact]
    public void GlobalBootReadsTheWordsAndTipsOutsideTaps()
    {
        AccountService.Start();
        TestWorld.FirstScene();

        Assert.True(GameConfig.IsInitWord);
        Assert.Equal("Version: ", LocalText("CUR_VERSION"));
        Assert.IsType<ZaldaraBattleFactory>(BattleFactory.Instance);
        TestWorld.Until(() => UIHost.Find("lb_text") != null);
        Assert.False(UIHost.Click("lb_text"));
        Assert.Equal(ConfigMgr.Instance.TxtCfg.GetTextByKey(TextConfig.Type.PUBLICCFG, "clickOut"), Text("lb_tip"));
    }

    // Every third memory warning frees the bundles no one holds; the count then starts again.
    [Theory]
    [InlineData(1, false)]
    [InlineData(2, true)]
    [InlineData(4, false)]
    [InlineData(5, true)]
    public void EveryThirdMemoryWarningFreesUnusedBundles(int earlier, bool freed)
    {
        GameGlobal global = new GameObject("GameGlobal").AddComponent<GameGlobal>();
        MFUnityAssetBundleManager bundles = MFUnityAssetBundleManager.GetInstance();
        string bundle = "/res/unit/role_0_1_1_1.assetbundles";
        for (int i = 0; i < earlier; i++)
        {
            global.MemoryWarning("low memory");
        }
        bundles.LoadAsset(bundle, false, false, null);
        bundles.UnloadAssetBundle(bundle, false, false);

        global.MemoryWarning("low memory");

        Assert.Equal(freed, bundles.GetAssetBundle(bundle) == null);
    }

    // In the city the audio listener follows the scene camera.
    [Fact]
    public void ListenerFollowsTheSceneCamera()
    {
        TestWorld.City();
        GameSceneMgr.Instance.SceneCamera.transform.position = new Vector3(12, 30, -7);

        UnityHost.Frame();

        Assert.Equal(new Vector3(12, 30, -7), GameObject.Find("GameGlobal").GetComponent<AudioListener>().transform.position);
    }

    // Notices run out their time only once the battle data is ready.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void NoticesRunOnceBattleDataIsReady(bool ready)
    {
        GameGlobal global = new GameObject("GameGlobal").AddComponent<GameGlobal>();
        TestWorld.UiRoot();
        global.isInitBattleDataOver = ready;
        GameAlertManager.Instance.ShowNotify("Saved");

        Frames(100);

        Assert.Equal(!ready, UIHost.Find("lb_notify") != null);
    }

    // The updater inits the platform kit, reports the start, plays the logo once, then starts
    // the update screen.
    [Fact]
    public void StartUpPlaysTheLogoThenUpdates()
    {
        AccountService.Start();

        TestWorld.FirstScene();
        Frames(30);

        int init = mLogs.IndexOf("sdkcontroller init");
        int report = mLogs.FindIndex(l => l.StartsWith("SDKExtraGameData... {\"dataType\":6,"));
        int logo = mLogs.IndexOf("Handheld.PlayFullScreenMovie: logo.mp4");
        int update = mLogs.IndexOf("CheckLogicVersion");
        Assert.True(init >= 0 && init < report && report < logo && logo < update);
        Assert.Single(mLogs.FindAll(l => l == "Handheld.PlayFullScreenMovie: logo.mp4"));
        Assert.Single(mLogs.FindAll(l => l == "CheckLogicVersion"));
    }

    // The version check takes the service addresses of the settings and, with no client update
    // to make, goes on to the packs.
    [Fact]
    public void VersionCheckGoesOnToThePacks()
    {
        AccountService.Start();

        TestWorld.FirstScene();
        TestWorld.Until(() => UIHost.Find("lb_text") != null);

        Assert.Equal("http://127.0.0.1:18080/gamecenter/client/api", DataMgr.Instance.LoginData.LoginUrl);
        Assert.Equal("http://127.0.0.1:18080/usercenter/user", DataMgr.Instance.LoginData.UserCenterUrl);
        Assert.Equal(LocalText("UPDATE_CHECKUPDATE_COMPLETE"), UpdateUI.Instance.ShowText.text);
    }

    // A client update the service asks for goes to the platform kit, with no pack download.
    [Fact]
    public void ClientUpdateGoesToTheKit()
    {
        TestWorld.StartAccountService(s =>
        {
            s.version.isupdate = 1;
            s.version.updateurl = "http://127.0.0.1:18080/client.apk";
        });

        TestWorld.FirstScene();
        TestWorld.Until(() => mLogs.Exists(l => l.EndsWith(".updateVersion (no Android platform)")));
        Frames(30);

        Assert.Null(UIHost.Find("lb_text"));
    }

    // A refused check shows the service's message and goes no further.
    [Fact]
    public void RefusedCheckShowsTheMessage()
    {
        TestWorld.StartAccountService(s =>
        {
            s.version.status = 0;
            s.version.message = "Closed for the night";
        });

        TestWorld.FirstScene();
        TestWorld.Until(() => UpdateUI.Instance.ShowText.text == "Closed for the night");
        Frames(30);

        Assert.Null(UIHost.Find("lb_text"));
    }

    // With the service out of reach the check fails with a network alert; its OK checks again.
    [Fact]
    public void UnreachableServiceOffersAnotherCheck()
    {
        TestWorld.FirstScene();
        TestWorld.Until(() => UIHost.Find("lb_text") != null);
        Assert.Contains(LocalText("UPDATE_NETWORK_ERROR"), Text("lb_text"));

        AccountService.Start();
        UIHost.Click("bt_ok");
        TestWorld.Until(() => UIHost.Find("lb_text") != null);

        Assert.StartsWith("Network: ", Text("lb_text"));
    }

    // The packs' size is asked about; once accepted they are fetched and unpacked, and the login
    // scene loaded. The updater asks the game's driver (PlatformMgr's disk space) for room.
    [Fact]
    public void AcceptedPacksLeadToTheLoginScene()
    {
        AccountService.Start();
        TestWorld.FirstScene();
        TestWorld.Until(() => UIHost.Find("lb_text") != null);
        Assert.Equal(string.Format(LocalText("CUR_DOWNLOAD"), "有线", 867 / 1024f, "K"), Text("lb_text"));

        UIHost.Click("bt_ok");
        TestWorld.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Login");

        string saved = ProjectSetting.StorageFolder + UpdateUI.UPDATE_SAVE_PATH;
        Assert.True(File.Exists(saved + ProjectSetting.UPDATE_FILE_NAME));
        Assert.True(File.Exists(saved + "res/base_pack20240101.mpq"));
        Assert.True(File.Exists(saved + "res/wild_pack20240102.mpq"));
        Assert.IsType<GameUpdateDriver>(typeof(MPQ.MPQDirver).GetField("Current", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
    }

    // Declining the download quits.
    [Fact]
    public void DeclinedPacksQuit()
    {
        AccountService.Start();
        TestWorld.FirstScene();
        TestWorld.Until(() => UIHost.Find("lb_text") != null);

        UIHost.Click("bt_cancel");

        Assert.True(UnityHost.QuitRequested);
    }

    // After the packs the battle templates load off the main thread and the flag says so.
    [Fact]
    public void BattleTemplatesLoadAfterThePacks()
    {
        AccountService.Start();
        TestWorld.FirstScene();
        TestWorld.Until(() => UIHost.Find("lb_text") != null);
        Assert.False(GameGlobal.Instance.isInitBattleDataOver);

        UIHost.Click("bt_ok");
        TestWorld.Until(() => GameGlobal.Instance.isInitBattleDataOver);

        Assert.NotNull(TianyuBattleManager.Templates.GetBuff(81010));
    }

    // In the city the rest of the packs download in the background on a wired network, and
    // every chapter is then had.
    [Fact]
    public void BackgroundDownloadFetchesEveryChapter()
    {
        PlayerPrefs.SetInt("chapterIndex", 0);

        TestWorld.City();
        TestWorld.Until(() => PlayerPrefs.GetInt("chapterIndex") == -1);

        Assert.Equal(1f, InnerUpdateUI.Instance.GetUpdatePercent());
        Assert.False(InnerUpdateUI.Instance.isUpdating);
    }

    // The server's download push for a chapter past the start's asks first, in the words for
    // the rest of the game once the background download has had it all.
    [Fact]
    public void ChapterPushAsksFirst()
    {
        PlayerPrefs.SetInt("chapterIndex", 0);
        TestWorld.City();
        TestWorld.Until(() => PlayerPrefs.GetInt("chapterIndex") == -1);

        GameServer.Push("onResourceDownloadPush", new pomelo.area.ResourceDownloadPush { is_download = 2 });
        TestWorld.Until(() => UIHost.Find("lb_text") != null);

        Assert.Equal(LocalText("CHECKZIP"), Text("lb_text"));
        Assert.Equal(2, UpdateUI.chapterIndex);
    }

    // A new chapter accepted at the login runs the update screen again for its packs, then
    // the sign-in starts again.
    [Fact]
    public void AcceptedChapterRunsTheUpdateAgain()
    {
        PlayerPrefs.SetInt("chapterIndex", 0);
        TestWorld.LoginScene();
        string saved = ProjectSetting.StorageFolder + UpdateUI.UPDATE_SAVE_PATH;
        Assert.False(File.Exists(saved + "res/wild_pack20240102.mpq"));

        UpdateUI.Instance.CheckChapter(2);
        Assert.Equal(LocalText("CHECKUPDATE"), Text("lb_text"));
        UIHost.Click("bt_ok");
        TestWorld.Until(() => UIHost.Find("lb_text") != null);
        Assert.Equal(string.Format(LocalText("CUR_DOWNLOAD"), "有线", 578 / 1024f, "K"), Text("lb_text"));
        UIHost.Click("bt_ok");
        TestWorld.Until(() => !UpdateUI.Instance.gameObject.activeSelf);

        Assert.True(File.Exists(saved + "res/wild_pack20240102.mpq"));
        Assert.NotNull(UIHost.Find("zhuce"));
    }
}
