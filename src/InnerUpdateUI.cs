/*
 * Downloads the remaining chapter content in the background through an MPQUpdater, and receives
 * that updater's events as its listener. A singleton is created lazily. StartUpdate reads the
 * saved chapter from PlayerPrefs; unless it is -1, it starts the download at once on Wi-Fi or
 * wired networks, or after the user accepts a size prompt built from CheckNeedUpdate.
 * Start_Updater and ReUpdate build the updater. OnUpdate must be polled every frame to drive the
 * updater and refresh the progress. onEvent stores the finished chapter, retries on error or warns
 * when the disk is full, and EventManager events tell the welfare-centre button to refresh.
 */
using UnityEngine;
using System.Collections;
using MPQ.Updater;
using CommonUI_Unity3D.Impl;
using System.IO;

public class InnerUpdateUI : MPQUpdaterListener
{
    private static InnerUpdateUI mInstance;
    MPQUpdater updater;
    static GameUpdater gameUpdate;
    DirectoryInfo save_root;
    DirectoryInfo bundle_root;
    /// <summary>
    /// Progress from 0 to 1. It is forced to 1 whenever the saved chapter is -1 or a completion
    /// event arrives.
    /// </summary>
    private float mUpdatePercent = 0.0f;
    public bool isUpdating = false;
    /// <summary>
    /// Set once the user accepts the mobile-data prompt, so later StartUpdate calls skip the prompt
    /// until StopUpdate clears it.
    /// </summary>
    private bool can4GUpdate = false;
    /// <summary>
    /// Holds the raw EventType of the last updater event.
    /// </summary>
    public int mMPQUpdaterEvent = 0;                //记录更新器事件
    private int ReupdateCount;

    public static InnerUpdateUI Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new InnerUpdateUI();
                //如果循环结束则判断更新进度完成
                if (mInstance.GetSaveChapter() == -1)
                {
                    mInstance.mUpdatePercent = 1f;
                }
            }
            return mInstance;
        }
    }

    /// <param name="needCheckLine">是否是线路下载</param>
    public void StartUpdate(bool needCheckLine)
    {
        // -1 means no pending chapter; the method then does nothing.
        int curSaveChapter = this.GetSaveChapter();
        //更新未完成则继续下载
        if(curSaveChapter != -1)
        {
            // The status string from the plugin is matched exactly, including its localised
            // wired-network text.
            if (PlatformMgr.PluginGetNetworkStatus().Equals("Wi-Fi") || PlatformMgr.PluginGetNetworkStatus().Equals("有线") || can4GUpdate)
            {
                Start_Updater(UpdateUI.Instance.mUpdateUrl);
            }
            else
            {
                // On mobile data with needCheckLine false nothing starts, and the user must start
                // the download later.
                if (needCheckLine)
                {
                    long needDownSize = CheckNeedUpdate(UpdateUI.Instance.mVersionUrl);
                    // 1048576 bytes per MB. For example, 524288 bytes gives 0.5, which is below 1,
                    // so the text is redone as 524288/1024 = 512 with the unit "K".
                    float shownSize = needDownSize / 1048576f;
                    string tipFormat = ConfigMgr.Instance.GameCfg.GetTextByKey(GameConfig.Type.LocalText, "CUR_DOWNLOAD");
                    string needDown = string.Format(tipFormat, PlatformMgr.PluginGetNetworkStatus(), shownSize, "M");
                    if (shownSize < 1)
                    {
                        shownSize = (needDownSize / 1024f);
                        needDown = string.Format(tipFormat, PlatformMgr.PluginGetNetworkStatus(), shownSize, "K");
                    }
                    // Confirming allows mobile data and starts the download; cancelling does
                    // nothing.
                    PopupBox.Instance.ShowUpdateConfirm(needDown,
                    () =>
                    {
                        can4GUpdate = true;
                        Start_Updater(UpdateUI.Instance.mUpdateUrl);
                    },
                        () => { }, TextAnchor.MiddleCenter);

                }
            }

        }
        
    }
    public void StopUpdate()
    {
        can4GUpdate = false;
        DisposeUpdater();
        EventManager.Fire("Event.welfareCenter.InnerUpdate.refreshBtnText");
    }

    /// <summary>
    /// Uses two try blocks. If creating the folders fails, the method returns before any updater is
    /// touched. Both roots are cached and reused later by ReUpdate.
    /// </summary>
    public void Start_Updater(string remote)
    {
        try
        {
            if (save_root == null)
            {
                save_root = new DirectoryInfo(Assets.Scripts.Setting.ProjectSetting.StorageFolder + GameUpdater.UPDATE_SAVE_PATH);
            }
            if (bundle_root == null)
            {
                bundle_root = new DirectoryInfo(Assets.Scripts.Setting.ProjectSetting.MPQLocalPath);
            }
            Debugger.Log("save_root " + save_root.FullName);
            Debugger.Log("bundle_root " + bundle_root.FullName);
            if (!save_root.Exists)
            {
                save_root.Create();
            }
        }
        catch (System.Exception e)
        {
            UnityEngine.Debug.LogException(e);
            return;
        }

        try
        {
            // Disposing first keeps at most one updater alive and clears isUpdating before the new
            // one starts.
            DisposeUpdater();
            // The version file URI is resolved with Uri(base, relative), which replaces the last
            // path segment of the version URL unless that URL ends in '/'.
            updater = UnityDriver.CreateMPQUpdater(new System.Uri(new System.Uri(UpdateUI.Instance.mVersionUrl), Assets.Scripts.Setting.ProjectSetting.UPDATE_FILE_NAME),
                new string[] { remote }, Assets.Scripts.Setting.ProjectSetting.UPDATE_FILE_NAME, save_root, bundle_root, false, chapterIndex, this);
            // Set before Start so it applies to this run.
            updater.DoNotUnzip = true;
            // The path text of save_root ends with '/' from UPDATE_SAVE_PATH, so the file name
            // joins directly to it.
            Assets.Scripts.Setting.ProjectSetting.UPDATE_FILE_NAME_PATH = save_root + Assets.Scripts.Setting.ProjectSetting.UPDATE_FILE_NAME;
            // Parses the local update file with GetWWWTxt. The callback here ignores the result.
            GameGlobal.Instance.StartCoroutine(this.GetWWWTxt(Assets.Scripts.Setting.ProjectSetting.UPDATE_FILE_NAME_PATH, (str) =>
            {
            }
                    ));
            updater.Start();
            isUpdating = true;
            EventManager.Fire("Event.welfareCenter.InnerUpdate.refreshBtnText");
        }
        catch (System.Exception e)
        {
            UnityEngine.Debug.LogException(e);
        }
    }

    /// <summary>
    /// Runs synchronously, and the Stopwatch only logs how long it takes in seconds. The predicate
    /// decides which remote files count towards the size.
    /// </summary>
    public long CheckNeedUpdate(string version_url)
    {
        System.Diagnostics.Stopwatch time = new System.Diagnostics.Stopwatch();
        time.Start();
        if (save_root == null)
        {
            save_root = new DirectoryInfo(Assets.Scripts.Setting.ProjectSetting.StorageFolder + GameUpdater.UPDATE_SAVE_PATH);
        }
        if (bundle_root == null)
        {
            bundle_root = new DirectoryInfo(Assets.Scripts.Setting.ProjectSetting.MPQLocalPath);
        }
        MPQUpdater.UpdateInfo updateInfo = MPQ.Updater.MPQUpdater.CheckNeedUpdate(new System.Uri(new System.Uri(version_url) + Assets.Scripts.Setting.ProjectSetting.UPDATE_FILE_NAME),
            Assets.Scripts.Setting.ProjectSetting.UPDATE_FILE_NAME, save_root, bundle_root, new System.Action<System.Collections.Generic.List<MPQUpdater.RemoteFileInfo>>((action)=>{ }), new System.Predicate<MPQUpdater.RemoteFileInfo>((remoteFile)=>{
		// A negative chapterIndex counts every file. Otherwise a file counts only if its userdata
		// parses to an int no larger than chapterIndex; with 3, "2" counts while "5" or "" does
		// not.
		if (chapterIndex < 0)
	        {
	            return true;
	        }
	       	int index;
		return !string.IsNullOrEmpty(remoteFile.userdata) && int.TryParse(remoteFile.userdata, out index) && index <= chapterIndex;
            }));

        time.Stop();
        Debugger.Log("CheckNeedUpdate Time==========="+time.ElapsedMilliseconds/1000f);

        // The byte count returned here feeds the size prompt in StartUpdate.
        return updateInfo.NeedDownload;

    }

    /// <summary>
    /// Called from onEvent on an error event. It reuses the save and bundle roots cached by
    /// Start_Updater.
    /// </summary>
    void ReUpdate()
    {
        try
        {
            DisposeUpdater();
            // The version URI is built by appending the file name to the URL text, not by relative
            // resolution as in Start_Updater.
            updater = UnityDriver.CreateMPQUpdater(new System.Uri(new System.Uri(UpdateUI.Instance.mVersionUrl) + Assets.Scripts.Setting.ProjectSetting.UPDATE_FILE_NAME),
                new string[] { UpdateUI.Instance.mUpdateUrl }, Assets.Scripts.Setting.ProjectSetting.UPDATE_FILE_NAME, save_root, bundle_root, false, chapterIndex, this);
            updater.DoNotUnzip = true;
            updater.Start();
            isUpdating = true;
            EventManager.Fire("Event.welfareCenter.InnerUpdate.refreshBtnText");
        }
        catch (System.Exception e)
        {
            UnityEngine.Debug.LogException(e);
        }
    }

    /// <summary>
    /// isUpdating is cleared only when an updater existed.
    /// </summary>
    public void DisposeUpdater()
    {
        if (updater != null)
        {
            updater.Dispose();
            updater = null;
            isUpdating = false;
        }
    }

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

            string str = arr3[1];
            string tipsStr = str.Substring(4, 8);
            act(tipsStr);
        }
        www.Dispose();
        www = null;
    }

    public void onEvent(MPQUpdater updater, MPQUpdaterEvent e)
    {
        Debugger.Log("GameUpdater.onEvent " + updater + " " + e.EventType.ToString());
        // Recorded before the switch, so every event type is kept, even those with no handling.
        this.mMPQUpdaterEvent = e.EventType;
        switch (e.EventType)
        {
            case 1://完成
                //更新进度
                PlayerPrefs.SetInt("chapterIndex", chapterIndex);
                this.DisposeUpdater();
                mUpdatePercent = 1f;
                EventManager.Fire("Event.welfareCenter.InnerUpdate.refreshBtn");
                break;
            case -1://错误
                // Any error disposes the current updater and builds a fresh one with the same
                // settings.
                ReUpdate();
                break;
            case -2://磁盘空间不足
                // The updater stays alive until the alert is dismissed, and only then is it
                // disposed and the button refreshed.
                PopupBox.Instance.ShowAlert(ConfigMgr.Instance.GameCfg.GetTextByKey(GameConfig.Type.LocalText, "SPACEFULL"), () => { this.DisposeUpdater();
                EventManager.Fire("Event.welfareCenter.InnerUpdate.refreshBtnText"); }, TextAnchor.MiddleCenter, null);
                break;
            // Event types 2 to 4 need no action here.
            case 2:
                {
                    break;
                }
            case 3:
                {
                    break;
                }
            case 4:
                {
                    break;
                }
            default:
                break;
        }
    }

    /// <summary>
    /// 得到更新进度
    /// </summary>
    /// <returns>The update percent.</returns>
    public float GetUpdatePercent()
    {
        return mUpdatePercent;
    }

    /// <summary>
    /// 更新进度轮询
    /// </summary>
    public void OnUpdate()
    {
        // Progress is sampled before Update advances the download. If TotalDownloadBytes is 0,
        // float division gives NaN or infinity rather than throwing.
        if (updater != null)
        {
            mUpdatePercent = (float)updater.CurrentDownloadBytes / (float)updater.TotalDownloadBytes;
            updater.Update();
        }
    }
    /// <summary>
    /// Shared by every instance. It is passed to the updater, used by the size filter, and saved to
    /// PlayerPrefs on completion.
    /// </summary>
    private static int chapterIndex = -1;

    /// <summary>
    /// 获取存储的章节
    /// </summary>
    public int GetSaveChapter()
    {
        // UpdateUI.chapterIndex is the fallback when no value is saved yet. A result of -1 also
        // marks progress as complete.
        int tempChapterIndex =  PlayerPrefs.GetInt("chapterIndex", UpdateUI.chapterIndex);
        if (mUpdatePercent != 1 && tempChapterIndex == -1)
        {
            mUpdatePercent = 1;
        }
        return tempChapterIndex;
    }
}
