/*
 * Runs the startup and hot-update screen. It asks a version service whether a forced client update
 * is needed, optionally copies packaged archives on Android, builds an MPQ updater against the
 * CDN, asks the player to confirm the download size, shows download and unzip progress, then
 * animates a loading bar and moves on to the Login scene. Update() is a state machine over
 * mLoadState, and onEvent records the updater's last event, which updateReady uses to pick what
 * progress to show. The normal call order is StartUpdate, InitURL, CheckLogicVersion, InitMPQ,
 * Start_Updater, onEvent code 1, LoadNextScene, and then the Start/SpeedUp/Over states. The static
 * chapterIndex, also saved in PlayerPrefs, limits which remote files count toward a download.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Setting;
using MPQ.Updater;
using Pomelo.DotNetClient;
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using CommonUI_Unity3D.Impl;
using CommonUI;
using Zaldara.CDN.DataDownload;

/// <summary>
/// 下载更新界面
/// </summary>
public class UpdateUI : MonoBehaviour, MPQUpdaterListener
{
    /// <summary>
    /// Appended to ProjectSetting.StorageFolder to form the download directory used by
    /// Start_Updater, initPath and CheckNeedUpdate.
    /// </summary>
    public const string UPDATE_SAVE_PATH = "/MPQ/";
    public const string UPDATE_BUNDLE_PATH = "/MPQ/BUNDLE/";

    /// <summary>
    /// Amount added to the slider per frame. It is set to 0.001 in the Android copy and Start
    /// states and grows by 0.001 on each SpeedUp frame, so the bar accelerates.
    /// </summary>
    private float mLoadStatespeed = 0;

    /// <summary>
    /// Null until Start_Updater or ReUpdate runs, and updateReady does nothing while it is null.
    /// Any existing instance is disposed before a new one is created.
    /// </summary>
    private MPQUpdater updater;
    /// <summary>
    /// Starts as Ready, so Update pumps the updater as soon as one exists.
    /// </summary>
    private LoadStateType mLoadState = LoadStateType.Ready;
    
    public Image bg;//背景图
    public Image bg2; //启动图
    public Slider ProgressObject; //进度条
    public Text CurVersion;//当前版本号
    public Text NextVersion;//下个版本号
    public Text DownloadPercent;//下载百分比
    public Text DownloadBytes;//下载字节数
    public Text ShowText;//当前状态文本
    /// <summary>
    /// Set only by the first Start call that finds no instance. StartUpdate passes it to
    /// SetTipDepth.
    /// </summary>
    private GameObject updateObj;
    private static GameUpdater gameUpdate;
    /// <summary>
    /// save_root and bundle_root are filled by Start_Updater or lazily by initPath. ReUpdate passes
    /// them straight to the new updater.
    /// </summary>
    private DirectoryInfo save_root;
    private DirectoryInfo bundle_root;

    /// <summary>
    /// Read from PlayerPrefs in Start. While it is 0, the Android copy shows the FIRST_EXTRACT
    /// text, and a finished copy stores 1.
    /// </summary>
    private int firstTime = 0;
    /// <summary>
    /// -1 selects every remote file. Any other value selects only files whose numeric userdata is
    /// at most this value. It is persisted under the "chapterIndex" PlayerPrefs key.
    /// </summary>
    public static int chapterIndex;
    /// <summary>
    /// Both URLs are filled from config by InitURL and replaced by the server's cdnUrl in
    /// CheckLogicVersion when it is present.
    /// </summary>
    public string mUpdateUrl = string.Empty;
    public string mVersionUrl = string.Empty;
    /// <summary>
    /// Key looked up in StreamingGameConfig. Its value must parse as an int, otherwise int.Parse
    /// throws inside Start_Updater or ReUpdate and their catch blocks run.
    /// </summary>
    private string DEFAULTCHAPTER = "DEFAULTCHAPTER";
    //战斗中
    public bool isInBattleRun = false;

    private enum LoadStateType
    {
        AndroidCopy = 0,        //Android拷贝
        Ready = 1,              //空闲：等待更新
        Start = 2,              //开始加载
        SpeedUp = 3,            //速度增加
        Over = 4,               //加载结束
    }

    //热更事件
    public int mMPQUpdaterEvent = 0;

    //MPQUpdater重试次数
    private int ReupdateCount = 0;

    private static UpdateUI mInstance = null;
    /// <summary>
    /// Assigned in Start from the component on the object named "UpdateUI", which is added there if
    /// it is missing.
    /// </summary>
    public static UpdateUI Instance
    {
        get
        {
            return mInstance;
        }
    }
    #region unity function
    // Use this for initialization
    void Start()
    {
        // Defaults to 0 when the key has never been saved.
        firstTime = PlayerPrefs.GetInt("firstTime", 0);
        if (mInstance == null)
        {
            updateObj = GameObject.Find("UpdateUI");
            if (updateObj == null)
            {
                Debugger.LogError("updateObj is null");
                return;
            }
            mInstance = updateObj.GetComponent<UpdateUI>();
            if (mInstance == null)
            {
                mInstance = updateObj.AddComponent<UpdateUI>();
            }
        }
        CurVersion.text = ConfigMgr.Instance.GameCfg.GetTextByKey(GameConfig.Type.LocalText, "CUR_VERSION") + StreamingGameConfig.Instance.GetConfigVaule(StreamingGameConfig.key_showVersion);
        ProgressObject.value = 0.0f;
        // Progress widgets stay hidden until onEvent receives event 3.
        VisibleInfos(false);
        ShowText.text = ConfigMgr.Instance.GameCfg.GetTextByKey(GameConfig.Type.LocalText, "UPDATE_INIT");
        Canvas canvas = this.gameObject.GetComponent<Canvas>();
        // A sorting order of -1 draws this canvas beneath canvases with a higher order.
        if (canvas != null)
            canvas.sortingOrder = -1;

        // Width/height divided by 640/1136. It falls below 1 on screens narrower than that ratio.
        // For example, 1080x2340 gives about 0.82, and the camera size is divided by it, about
        // 1.22 times larger, to show more vertically.
        float radio = (float)Screen.width / (float)Screen.height / 0.5633803f;
        if (radio < 1 && radio > 0)
        {
            Camera.main.orthographicSize = Camera.main.orthographicSize / radio;
        }

        // Scale factor relative to a 1136x640 layout. A root width of 2272 gives 2; at 1136 or
        // less it scales by height/640 instead.
        float scaleRate = NewUGuiManger.Instance.NewRoot.width > 1136 ? NewUGuiManger.Instance.NewRoot.width / 1136 : NewUGuiManger.Instance.NewRoot.height / 640;

        loadSplash();
        this.bg.transform.localScale = new Vector3(scaleRate, scaleRate, scaleRate);
        this.bg2.transform.localScale = new Vector3(scaleRate, scaleRate, scaleRate);

        CurVersion.transform.localPosition = new Vector3(CurVersion.transform.localPosition.x, CurVersion.transform.localPosition.y - NewUGuiManger.Instance.StageOffsetY * 2, 0);
        NextVersion.transform.localPosition = new Vector3(NextVersion.transform.localPosition.x, NextVersion.transform.localPosition.y - NewUGuiManger.Instance.StageOffsetY * 2, 0);
    }

    void loadSplash()
    {
        // Reads logo.png from streaming assets. LoadImage replaces the placeholder size and format
        // with those of the image, and the sprite uses a bottom-left pivot at 1 pixel per unit.
        string file = Application.streamingAssetsPath + "/logo.png";

        byte[] bytes = UnityDriver.UnityInstance.LoadData(file);
        Texture2D texture2d = new Texture2D(1136, 640, TextureFormat.DXT1, false);
        texture2d.LoadImage(bytes);
        Rect rect = new Rect(0, 0, texture2d.width, texture2d.height);
        bg2.sprite = Sprite.Create(texture2d, rect, new Vector2(0, 0), 1);
    }

    void Update()
    {
        // Each state handles one phase per frame: AndroidCopy polls copying, Ready pumps the
        // updater, Start and SpeedUp animate the loading bar, and Over reports to the SDK.
        switch (mLoadState)
        {
            case LoadStateType.AndroidCopy:
                updateAndroidCopy();
                break;
            case LoadStateType.Ready:
                updateReady();
                break;
            case LoadStateType.Start:
            case LoadStateType.SpeedUp:
                updateStart();
                break;
            case LoadStateType.Over:
                // Runs on every frame while the state stays Over.
                SdkController.Instance.SubmitGameData(SDK.SDKExtraGameData.TYPE_INSTALL_FINISH, string.Empty, string.Empty);
                break;
            default:
                break;
        }
    }


    /// <summary>
    /// Entry point for a full update pass. It forces the Ready state, shows this object, resolves
    /// the server URLs and, if the notice is open, waits for the player: confirming continues to
    /// CheckLogicVersion and declining quits the app.
    /// </summary>
    public void StartUpdate()
    {
        if (isInBattleRun)
        {
            GameSceneMgr.Instance.xiaobao();
        }
        NewUGuiManger.Instance.SetTipDepth(updateObj, 991);
        this.mLoadState = LoadStateType.Ready;
        this.gameObject.SetActive(true);
        this.InitURL();
        if (ShitNotice.Instance.IsOpen)
        {
            ShitNotice.Instance.Show(ConfigMgr.Instance.GameCfg.GetTextByKey(GameConfig.Type.ShitNotice, "CONTENT"), delegate ()
            {
                CheckLogicVersion();
            }, delegate ()
            {
                UnityEngine.Application.Quit();
            });
        }
        else
        {
            CheckLogicVersion();
        }
    }

    /// <summary>
    /// Polls FileUtils.GetProgress. A true result means the copy is done, so the bar fills, the
    /// first-run flag is saved and Start_Updater begins.
    /// </summary>
    private void updateAndroidCopy()
    {
        if (ProgressObject == null)
        {
            return;
        }

        long Have, Need;
        float nProgress;
        if (FileUtils.GetProgress(out Have, out Need, out nProgress))
        {
            ProgressObject.value = 1;
            mLoadState = LoadStateType.Ready;
            if (firstTime == 0)
            {
                PlayerPrefs.SetInt("firstTime", 1);
            }
            this.Start_Updater(mUpdateUrl);
        }
        else
        {
            if (firstTime == 0)
            {
                ShowText.text = ConfigMgr.Instance.GameCfg.GetTextByKey(GameConfig.Type.LocalText, "FIRST_EXTRACT");
            }
            else
            {
                ShowText.text = ConfigMgr.Instance.GameCfg.GetTextByKey(GameConfig.Type.LocalText, "EXTRACT");
            }
            // The bar creeps by 0.001 per frame but stays within [nProgress, nProgress+0.1], stays
            // at or below 0.95 until copying reports 1, and never exceeds 1. For example,
            // nProgress 0.5 and a value of 0.62 gives 0.6.
            mLoadStatespeed = 0.001f;
            ProgressObject.value += mLoadStatespeed;
            if (ProgressObject.value > nProgress + 0.1f)
            {
                ProgressObject.value = nProgress + 0.1f;
            }
            if (nProgress != 1 && ProgressObject.value > 0.95f)
            {
                ProgressObject.value = 0.95f;
            }
            if (ProgressObject.value < nProgress)
            {
                ProgressObject.value = nProgress;
            }
            ProgressObject.value = System.Math.Min(ProgressObject.value, 1);
        }
    }

    /// <summary>
    /// The copy callback reporting "NoCopy" starts the updater at once. Any other text switches to
    /// AndroidCopy, so updateAndroidCopy starts it once copying completes.
    /// </summary>
    public void InitMPQ()
    {
        Zaldara.Update.Util.CopyAndroidLocalMPQ(delegate (string txt)
        {
            Debugger.LogWarning( "CopyAndroidLocalMPQtxt===" + txt);
            if (txt == "NoCopy")
            {
                mLoadState = LoadStateType.Ready;
                Start_Updater(mUpdateUrl);
            }
            else
            {
                mLoadState = LoadStateType.AndroidCopy;
            }
        });
    }
    #endregion

    #region string path
    /// <summary>
    /// Creates the DirectoryInfo objects only if they are still null and makes the save directory
    /// if it is missing. Any exception is logged and returns false, which makes ReUpdate give up.
    /// </summary>
    private bool initPath()
    {
        try
        {
            if (save_root == null)
            {
                save_root = new DirectoryInfo(ProjectSetting.StorageFolder + UPDATE_SAVE_PATH);
            }

            if (bundle_root == null)
            {
                bundle_root = new DirectoryInfo(ProjectSetting.MPQLocalPath);
            }

            if (!save_root.Exists)
            {
                save_root.Create();
            }
            return true;
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
            return false;
        }
    }
    #endregion

    #region MPQ update

    /// <summary>
    ///  检查是否需要更新
    /// </summary>
    /// <param name="version_url"></param>
    /// <returns></returns>
    public static long CheckNeedUpdate(string version_url)
    {
        System.Diagnostics.Stopwatch time = new System.Diagnostics.Stopwatch();
        time.Start();

        DirectoryInfo save_root = new DirectoryInfo(ProjectSetting.StorageFolder + UPDATE_SAVE_PATH);
        DirectoryInfo bundle_root = new DirectoryInfo(ProjectSetting.MPQLocalPath);

        Debug.Log("========CheckNeedUpdate========" + chapterIndex);
        // The file name is concatenated onto the text of the base URL, so the base must end with a
        // slash for the file to sit inside that folder. The second lambda filters files by
        // chapter: with chapterIndex 3, userdata "2" is counted, while "5", empty or non-numeric
        // userdata is not.
        MPQUpdater.UpdateInfo mpq = MPQUpdater.CheckNeedUpdate(new Uri(new Uri(version_url) + ProjectSetting.UPDATE_FILE_NAME), ProjectSetting.UPDATE_FILE_NAME, save_root, bundle_root, (List<MPQUpdater.RemoteFileInfo> action) => {

        }, (MPQUpdater.RemoteFileInfo remoteFile) => {
            if (chapterIndex < 0)
            {
                return true;
            }
            else
            {
                int nValue;
                return !string.IsNullOrEmpty(remoteFile.userdata) && int.TryParse(remoteFile.userdata, out nValue) && nValue <= chapterIndex;
            }
        });

        time.Stop();
        Debugger.Log("CheckNeedUpdate Time==========="+time.ElapsedMilliseconds / 1000f);
        // Start_Updater treats this result as a byte count and shows it to the player as a size.
        return mpq.NeedDownload;
    }

    /// <summary>
    /// Reads the local version file and extracts a version from its text: the part after the last
    /// backslash, before the first dot, second underscore piece, characters 4 to 11.
    /// "x\\pkg_abcd12345678.mpq" gives "12345678". An empty name yields "1.0.0".
    /// </summary>
    IEnumerator GetWWWTxt(string path, System.Action<string> act)
    {
        WWW www = new WWW("file://" + path);
        yield return www;
        string[] arr1 = www.text.Split('\\');
        string[] arr2 = arr1[arr1.Length - 1].Split('.');
        if (string.IsNullOrEmpty(arr2[0]))
        {
            act("1.0.0");
        }
        else
        {
            string[] arr3 = arr2[0].Split('_');
            string name = arr3[1];
            string version = name.Substring(4, 8);
            act(version);
        }
        www.Dispose();
        www = null;
    }

    private void DisposeUpdater()
    {
        if (updater != null)
        {
            updater.Dispose();
            updater = null;
        }
    }

    /// <summary>
    /// True when everything (-1) is requested but the current chapter is limited, or when a limited
    /// current chapter is below the requested one. Current 2 with request 4 gives true; current -1
    /// with request 4 gives false; current 3 with request 1 gives false.
    /// </summary>
    private bool CheckChapterNeedUpdate(int chapter)
    {
        //需更新可下载章节
        bool needCheckUpdate = false;
        if (chapter == -1 && chapterIndex != chapter)
        {
            needCheckUpdate = true;

        }
        else if (chapterIndex != -1 && chapterIndex < chapter)
        {
            needCheckUpdate = true;

        }

        return needCheckUpdate;
    }

    public void CheckChapter(int chapter)
    {
        Debugger.Log("======CheckChapter======now chapter:" + chapterIndex + ", need chapter: " + chapter);
        if (CheckChapterNeedUpdate(chapter))
        {
            chapterIndex = chapter;
            // The stored value is read before being overwritten so that -1 (everything) selects
            // the CHECKZIP text instead of CHECKUPDATE.
            int nChapter = UnityEngine.PlayerPrefs.GetInt("chapterIndex");
            string confirmStr = ConfigMgr.Instance.GameCfg.GetTextByKey(GameConfig.Type.LocalText, "CHECKUPDATE");
            if (nChapter == -1)
            {
                confirmStr = ConfigMgr.Instance.GameCfg.GetTextByKey(GameConfig.Type.LocalText, "CHECKZIP");
            }
            PlayerPrefs.SetInt("chapterIndex", chapterIndex);
            // Confirming disposes InnerUpdateUI's updater, clears the file-system-initialized flag
            // and reruns the whole StartUpdate flow with the new chapterIndex.
            PopupBox.Instance.ShowAlert(confirmStr, delegate ()
            {
                InnerUpdateUI.Instance.DisposeUpdater();
                //重新准备最新的MpqUpdater
                Zaldara.Update.Util.setFileSystemInit(false);
                StartUpdate();
            }, TextAnchor.MiddleCenter, null);
        }
        else {
            Debug.Log("========dont need update=========" + chapter);

        }
    }

    /// <summary>
    /// A directory failure shows an alert whose button reruns StartUpdate. Otherwise it reloads
    /// chapterIndex from PlayerPrefs, defaulting to the configured chapter, builds a new updater,
    /// starts reading the version file, and either starts immediately or first asks the player when
    /// there is something to download.
    /// </summary>
    public void Start_Updater(string remote)
    {
        try
        {
            save_root = new DirectoryInfo(ProjectSetting.StorageFolder + UPDATE_SAVE_PATH);
            bundle_root = new DirectoryInfo(ProjectSetting.MPQLocalPath);
            Debugger.Log("save_root " + save_root.FullName);
            Debugger.Log("bundle_root " + bundle_root.FullName);

            if (!save_root.Exists)
            {
                save_root.Create();
            }
        }
        catch (Exception e)
        {
            PopupBox.Instance.ShowAlert("<size=22><color=white>" + ProjectSetting.StorageFolder + ConfigMgr.Instance.GameCfg.GetTextByKey(GameConfig.Type.LocalText, "FILESYSTEM_READ_ERROR") + "\n" + e.Message + "</color></size>", delegate () { this.StartUpdate(); }, TextAnchor.MiddleCenter, null);
            UnityEngine.Debug.LogException(e);
            return;
        }

        try
        {
            DisposeUpdater();
            string defaultChapter = "";
            defaultChapter = StreamingGameConfig.Instance.GetConfigVaule(DEFAULTCHAPTER);
            int nChapter = int.Parse(defaultChapter);
            chapterIndex = PlayerPrefs.GetInt("chapterIndex", nChapter);
            Debug.Log("======init chapterIndex=======" + chapterIndex+"  " + defaultChapter);
            updater = UnityDriver.CreateMPQUpdater(new Uri(new Uri(mVersionUrl), ProjectSetting.UPDATE_FILE_NAME), new String[] { remote }, ProjectSetting.UPDATE_FILE_NAME,
                 save_root, bundle_root, false, chapterIndex, this);
            ProjectSetting.UPDATE_FILE_NAME_PATH = save_root + ProjectSetting.UPDATE_FILE_NAME;
            // Runs on GameGlobal. When the file has been read, the parsed version is stored in
            // ProjectSetting and shown in NextVersion.
            GameGlobal.Instance.StartCoroutine(GetWWWTxt(ProjectSetting.UPDATE_FILE_NAME_PATH, (str) => {
                ProjectSetting.UPDATE_RES_VERSION = str;
                NextVersion.text = ConfigMgr.Instance.GameCfg.GetTextByKey(GameConfig.Type.LocalText, "res_VERSION") + str;
            }));
            long cdnFileSize = CheckNeedUpdate(mVersionUrl);
            // Size in megabytes. Below 1 MB it is shown in kilobytes instead: 524288 bytes is 0.5
            // M, which becomes 512 K. Declining the prompt quits the app.
            float showCdnFileSize = cdnFileSize / 1048576f;
            if (showCdnFileSize > 0)
            {
                string showTip = ConfigMgr.Instance.GameCfg.GetTextByKey(GameConfig.Type.LocalText, "CUR_DOWNLOAD");
                string showTipFinal = string.Format(showTip, PlatformMgr.PluginGetNetworkStatus(), showCdnFileSize, "M");
                if (showCdnFileSize < 1)
                {
                    showCdnFileSize = cdnFileSize / 1024f;
                    showTipFinal = string.Format(showTip, PlatformMgr.PluginGetNetworkStatus(), showCdnFileSize, "K");
                }
                PopupBox.Instance.ShowUpdateConfirm(showTipFinal, delegate ()
                {
                    updater.Start();
                }, delegate ()
                {
                    Application.Quit();
                }, TextAnchor.MiddleCenter);
            }
            else
            {
                updater.Start();
            }
        }
        catch (Exception exp)
        {
            PopupBox.Instance.ShowAlert("<size=22><color=white>" + ConfigMgr.Instance.GameCfg.GetTextByKey(GameConfig.Type.LocalText, "UPDATE_NETWORK_ERROR") + "\n" + exp.Message + "</color></size>", delegate () { this.StartUpdate(); }, TextAnchor.MiddleCenter, null);
            UnityEngine.Debug.LogException(exp);
        }

        // Logged even after either catch block has run.
        Debugger.Log("GameUpdater.Start_Updater " + updater + remote + string.Empty + ProjectSetting.UPDATE_FILE_NAME);
    }

    /// <summary>
    /// Listener callback from MPQUpdater. Code 1 mounts the updated file system and calls
    /// LoadNextScene once GameGlobal finishes its MPQ setup; -1 offers a retry or quit; -2 reports
    /// a full disk and quits; 3 reveals the progress widgets; 4 switches the text to extracting and
    /// fills the bar.
    /// </summary>
    public void onEvent(MPQUpdater updater, MPQUpdaterEvent e)
    {
        Debugger.Log("GameUpdater.onEvent " + updater + " " + e.EventType.ToString());
        this.mMPQUpdaterEvent = e.EventType;
        //判断当前event类型
        switch (e.EventType)
        {
            case 1:
                {
                    Zaldara.Update.Util.InitMPQFileSystem(updater);
                    GameGlobal.Instance.initMPQInit(LoadNextScene);
                    break;
                }
            case -1:
                {
                    if (ReupdateCount < 0)
                    {
                        ReUpdate();
                        ReupdateCount++;
                    }
                    else
                    {
                        // The retry button resets the counter and rebuilds the updater with
                        // ReUpdate; quitting closes the app.
                        PopupBox.Instance.ShowUpdateConfirm(ConfigMgr.Instance.GameCfg.GetTextByKey(GameConfig.Type.LocalText, "UPDATEFAILURE1"), delegate ()
                        {
                            ReupdateCount = 0;
                            this.ReUpdate();
                        }, delegate ()
                        {
                            Application.Quit();
                        }, TextAnchor.MiddleCenter);
                        ShowText.text = ConfigMgr.Instance.GameCfg.GetTextByKey(GameConfig.Type.LocalText, "UPDATEFAILURE2");
                    }

                }
                break;
            case -2:
                {
                    PopupBox.Instance.ShowAlert(ConfigMgr.Instance.GameCfg.GetTextByKey(GameConfig.Type.LocalText, "SPACEFULL"), delegate () { Application.Quit(); }, TextAnchor.MiddleCenter, null);
                }
                break;
            case 2:
                {
                    break;
                }
            case 3:
                {

                    if (!ProgressObject.gameObject.activeSelf)
                    {
                        VisibleInfos(true);
                    }
                    if (ShowText != null)
                    {
                        ShowText.text = ConfigMgr.Instance.GameCfg.GetTextByKey(GameConfig.Type.LocalText, "DOWNLOADING2");
                    }
                }
                break;
            case 4:
                {
                    if (ShowText != null)
                    {
                        ShowText.text = ConfigMgr.Instance.GameCfg.GetTextByKey(GameConfig.Type.LocalText, "EXTRACTING");
                        ProgressObject.value = 1;
                        Debugger.Log("TYPE_UNZIPProgressObject.value=" + ProgressObject.value);
                    }
                }
                break;
            default:
                {
                    break;
                }
        }
    }
    /// <summary>
    /// Reuses the stored directories via initPath, rebuilds the updater with the saved chapter and
    /// starts it without a size prompt. Exceptions are only logged, so nothing on screen changes
    /// after a failure.
    /// </summary>
    private void ReUpdate()
    {
        if (!this.initPath())
        {
            return;
        }
        try
        {
            DisposeUpdater();
            string defaultChapter = "";
            defaultChapter = StreamingGameConfig.Instance.GetConfigVaule(DEFAULTCHAPTER);
            int nChapter = int.Parse(defaultChapter);
            chapterIndex = PlayerPrefs.GetInt("chapterIndex", nChapter);
            updater = UnityDriver.CreateMPQUpdater(new Uri(new Uri(mVersionUrl) + ProjectSetting.UPDATE_FILE_NAME), new String[] { this.mUpdateUrl }, ProjectSetting.UPDATE_FILE_NAME,
                save_root, bundle_root,false,chapterIndex, this);
            updater.Start();
        }
        catch (Exception exp)
        {
            UnityEngine.Debug.LogException(exp);
        }

    }

    #endregion

    #region visiable info;
    /// <summary>
    /// All-or-nothing: if any widget reference is null, none of them is shown or hidden.
    /// </summary>
    private void VisibleInfos(bool visible)
    {
        if (ProgressObject == null || CurVersion == null
            || NextVersion == null || DownloadPercent == null || DownloadBytes == null || ShowText == null)
        {
            return;
        }

        ProgressObject.gameObject.SetActive(visible);
        CurVersion.gameObject.SetActive(visible);
        NextVersion.gameObject.SetActive(visible);
        DownloadPercent.gameObject.SetActive(visible);
        DownloadBytes.gameObject.SetActive(visible);
        ShowText.gameObject.SetActive(visible);

    }

    private void UpdateShowUnZip()
    {
        // Rounded percentage of bytes extracted. For example, 30 of 120 bytes shows 25%.
        float unzipRatio = (float)this.updater.CurrentUnzipBytes / (float)this.updater.TotalUnzipBytes;
        int decompressBar = Convert.ToInt32(unzipRatio * 100f);
        string unziping = ConfigMgr.Instance.GameCfg.GetTextByKey(GameConfig.Type.LocalText, "EXTRACTING");
        Debugger.Log("UnZip" + decompressBar);
        ShowText.text = unziping + decompressBar.ToString() + "%";
    }

    private void UpdateShowInfos()
    {
        // For example, 3145728 of 10485760 bytes gives a bar at 0.3, "30%", and "3.00/10.00M".
        float downloadRatio = (float)this.updater.CurrentDownloadBytes / (float)this.updater.TotalDownloadBytes;
        if (ProgressObject != null)
        {
            this.ProgressObject.value = downloadRatio;
        }
        if (DownloadPercent != null)
        {
            string downStr = ConfigMgr.Instance.GameCfg.GetTextByKey(GameConfig.Type.LocalText, "DOWNLOADING1");
            int downBar = Convert.ToInt32(downloadRatio * 100f);
            DownloadPercent.text = downStr + downBar.ToString() + "%";
        }
        if (DownloadBytes != null)
        {
            string strCurrentSize = string.Format("{0:0.00}/{1:0.00}M", this.updater.CurrentDownloadBytes / 1048576f, this.updater.TotalDownloadBytes / 1048576f);
            DownloadBytes.text = strCurrentSize;
        }
    }
    #endregion

    #region network
    /// <summary>
    /// The first frame in Start sets the step, switches to SpeedUp and calls initLoading once.
    /// Starting from 0, the growing step fills the bar in about 45 frames, then the state becomes
    /// Over and the scene changes.
    /// </summary>
    void updateStart()
    {
        if (ProgressObject == null)
        {
            return;
        }

        if (mLoadState == LoadStateType.Start)
        {
            mLoadStatespeed = 0.001f;
            mLoadState = LoadStateType.SpeedUp;
            GameSceneMgr.Instance.initLoading();
        }
        else if (mLoadState == LoadStateType.SpeedUp)
        {
            mLoadStatespeed += 0.001f;
        }

        if (ProgressObject.value + mLoadStatespeed > 1)
        {
            ProgressObject.value = 1;
            ShowText.text = ConfigMgr.Instance.GameCfg.GetTextByKey(GameConfig.Type.LocalText, "ENTERGAMEING");
            mLoadState = LoadStateType.Over;

            // Already in Login, the login flow is restarted in place instead of reloading the
            // scene.
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Login")
            {
                this.LoginToLogin();
            }
            else
            {
                StartCoroutine(EnterNextScene());
            }
        }
        else
        {
            ProgressObject.value += mLoadStatespeed;
        }
    }

    /// <summary>
    /// Pumps the updater each frame after refreshing the progress text for the last event, then
    /// releases the splash texture created by loadSplash.
    /// </summary>
    void updateReady()
    {
        if (this.updater == null)
        {
            return;
        }

        if (mMPQUpdaterEvent == 3)
        {
            this.UpdateShowInfos();
        }
        else if (mMPQUpdaterEvent == 4)
        {
            this.UpdateShowUnZip();
        }
        this.updater.Update();
        DestroyImmediate(bg2.sprite.texture, true);
    }
    #endregion

    #region enter next scene
    /// <summary>
    /// Status 1 means the check succeeded. cdnUrl overrides both update URLs, restype 1 resets the
    /// saved chapter to -1 (download everything), a nonzero isupdate hands off to the SDK's client
    /// update instead of InitMPQ, and network errors show an alert that retries the check.
    /// </summary>
    public void CheckLogicVersion()
    {
        UnityEngine.Debug.Log("CheckLogicVersion");
        Zaldara.Update.Util.CheckVersion(delegate (HttpRequest.ResultType msgType, TianyuNewNetClient.UpdateVersionMessage msg)
        {
            if (msgType == HttpRequest.ResultType.Success)
            {
                if (msg != null)
                {
                    if (msg.status == 1)
                    {
                        ShowText.text = ConfigMgr.Instance.GameCfg.GetTextByKey(GameConfig.Type.LocalText, "UPDATE_CHECKUPDATE_COMPLETE");
                        int nForceUpdate = Convert.ToInt32(msg.isupdate);
                        if (!string.IsNullOrEmpty(msg.cdnUrl))
                        {
                            this.mVersionUrl = msg.cdnUrl;
                            this.mUpdateUrl = msg.cdnUrl;
                        }
                        if (msg.restype == 1)
                        {
                            PlayerPrefs.SetInt("chapterIndex", -1);
                        }
                        if (nForceUpdate != 0)
                        {
                            SdkController.Instance.UpdateVersion(nForceUpdate, msg.updateurl);
                        }
                        else
                        {
                            InitMPQ();
                        }
                    }
                    else
                    {
                        ShowText.text = msg.message;
                    }
                }
                else
                {
                    ShowText.text = ConfigMgr.Instance.GameCfg.GetTextByKey(GameConfig.Type.LocalText, "UPDATE_CHECKUPDATE_FAIL");
                }
            }
            else
            {
                string strNet = string.Empty;
                if (msgType == HttpRequest.ResultType.Error)
                {
                    strNet = ConfigMgr.Instance.GameCfg.GetTextByKey(GameConfig.Type.LocalText, "UPDATE_NETWORK_ERROR");
                }
                else if (msgType == HttpRequest.ResultType.TimeOut)
                {
                    strNet = ConfigMgr.Instance.GameCfg.GetTextByKey(GameConfig.Type.LocalText, "UPDATE_NETWORK_TIMEOUT");
                }

                PopupBox.Instance.ShowAlert("<size=22><color=white>" + strNet + "</color></size>", delegate ()
                {
                    CheckLogicVersion();
                }, TextAnchor.MiddleCenter, null);
            }
        });
    }

    /// <summary>
    /// Keeps the Lua UI root alive across scene loads. Only from Ready does it move to Start, which
    /// begins the loading-bar animation in Update.
    /// </summary>
    private void LoadNextScene()
    {
        GameObject.DontDestroyOnLoad(UGUIMgr.Instance.LuaUGuiRoot.gameObject);
        GameGlobal.Instance.InitCallBack();
        if (mLoadState == LoadStateType.Ready)
        {
            ShowText.text = ConfigMgr.Instance.GameCfg.GetTextByKey(GameConfig.Type.LocalText, "LOADINGDATA");
            if (DownloadPercent != null)
            {
                DownloadPercent.text = string.Empty;
            }
            if (DownloadBytes != null)
            {
                DownloadBytes.text = string.Empty;
            }
            if (ProgressObject != null)
            {
                ProgressObject.value = 0;
            }

            this.mLoadState = LoadStateType.Start;
        }
    }
    //进入login场景
    IEnumerator EnterNextScene()
    {
        DisposeUpdater();
        GameGlobal.Instance.initShader();
        AsyncOperation loading = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("Login");
        yield return loading;
        this.gameObject.SetActive(false); ;
    }

    /// <summary>
    /// Used when the Login scene is already active: it hides this screen, drops the game socket
    /// connection and its last response, then restarts the login flow.
    /// </summary>
    private void LoginToLogin()
    {
        this.gameObject.SetActive(false);
        //断开对战服务器
        TianyuNetManage.Instance.NetClient.GameSocket.disconnect();
        TianyuNetManage.Instance.NetClient.GameSocket.ClearLastResponse();
        LoginController.Instance.isCreateRoleMenuBackThis = true;
        LoginController.Instance.OnGameStart();
    }
    #endregion
    #region 更新服务器地址
    public void InitURL()
    {
        bg2.gameObject.SetActive(false);
        CurVersion.text = ConfigMgr.Instance.GameCfg.GetTextByKey(GameConfig.Type.LocalText, "CUR_VERSION") + PublicConst.ClientVersion;
        string Url = StreamingGameConfig.Instance.GetConfigVaule(StreamingGameConfig.key_address_cs);
        if (!ProjectSetting.IsLan)
        {
            Url = StreamingGameConfig.Instance.GetConfigVaule(StreamingGameConfig.key_address);
        }
        mUpdateUrl = StreamingGameConfig.Instance.GetConfigVaule(StreamingGameConfig.key_cdn_address_cs);
        if (!ProjectSetting.IsLan)
        {
            mUpdateUrl = StreamingGameConfig.Instance.GetConfigVaule(StreamingGameConfig.key_cdn_address);
        }
        mVersionUrl = mUpdateUrl;


        Uri loginUrl = new Uri(Url);
        DataMgr.Instance.LoginData.LoginUrl = loginUrl + "gamecenter/client/api";
        DataMgr.Instance.LoginData.UserCenterUrl = loginUrl + "usercenter/user";//用户系统
        Debugger.Log("yht url =" + Url);
        Debugger.Log("res url =" + mUpdateUrl);
    }
    #endregion

    /// <summary>
    /// Registers a handler for the server's resource-download push; its is_download value is passed
    /// to CheckChapter as the required chapter.
    /// </summary>
    public void DownloadPush() {
        TianyuNetManage.Instance.NetClient.GameSocket.playerHandler.onResourceDownloadPush((pomelo.area.ResourceDownloadPush cb) => {
            CheckChapter(cb.is_download);
        });
    }
}
