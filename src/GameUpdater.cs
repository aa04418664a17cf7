/*
 * Drives game startup as a MonoBehaviour. Start initialises the SDK and the project settings, and
 * sets the static MPQUpdater.ZIP_EXT. In battle-run mode it goes straight to UpdateUI.InitMPQ;
 * otherwise it also starts the cloud photo manager and reports startup to the SDK. Each frame,
 * Update waits for GameConfig.IsInitWord and then plays the logo video once. The small cgflag
 * state machine then hands over to UpdateUI.StartUpdate through checkIsWai. Dispose releases the
 * updater on destroy or on quit.
 */
using System;
using UnityEngine;
using System.IO;
using System.Collections;

using CommonUI_Unity3D.Impl;
using MPQ.Updater;


/// <summary>
/// 游戏更新器
/// </summary>
public class GameUpdater : MonoBehaviour
{
    public const string UPDATE_SAVE_PATH = "/MPQ/";
    public const string UPDATE_BUNDLE_PATH = "/MPQ/BUNDLE/";
    MPQUpdater updater;

    private void OnDestroy()
    {
        Dispose();
    }
    void OnApplicationQuit()
    {
        Dispose();
    }

    /// <summary>
    /// Static reference to the running instance, assigned in Start.
    /// </summary>
    static GameUpdater gameUpdate = null;
    int tiemindex;
    bool textInitOk = false;
    DirectoryInfo save_root;
    DirectoryInfo bundle_root;
    void Start()
    {
        SdkController.Instance.Init();

        // 只有非战斗直接启动方式才开启图片云端下载管理（自动下载相关功能）
        if(!Assets.Scripts.Setting.ProjectSetting.IsStartWithBattleRun)
        {
            Debug.Log(QCloudPhoto.Instance);
            QCloudPhoto.Instance.Init();
        }

        gameUpdate = this;

        MPQUpdater.ZIP_EXT = ".z";

        // 调试模式：跳转，直接进入游戏
        if (Assets.Scripts.Setting.ProjectSetting.IsStartWithBattleRun)
        {
            // Battle-run path: settings are initialised and MPQ loading starts at once, and the
            // return skips the startup report to the SDK.
            Assets.Scripts.Setting.ProjectSetting.Init();
            UpdateUI.Instance.InitMPQ();
            return;
        }

        // Runs on the normal path too, so ProjectSetting is initialised before the SDK report and
        // before any later update step reads it.
        Assets.Scripts.Setting.ProjectSetting.Init();

        // 启动成功
        SdkController.Instance.SubmitGameData(6, String.Empty, String.Empty);
    }

    bool m_IsCheckWai = false;
    float mLoadStatespeed;
    int cgflag = 1;
    void Update()
    {
        // m_IsCheckWai latches after the first pass, so the logo coroutine starts only once. It
        // runs on GameGlobal rather than on this behaviour.
        if (GameConfig.IsInitWord == true && !Assets.Scripts.Setting.ProjectSetting.IsStartWithBattleRun && !m_IsCheckWai)
        {
            GameGlobal.Instance.StartCoroutine(PlayLogoVedio(() =>
            {
                cgflag = 2;
            }));
            m_IsCheckWai = true;
        }
        // cgflag steps: 1 means waiting, the logo callback sets 2, and Update moves 2 to 3 and
        // starts the update. A value of 4, set only by PlayCGVedio, moves to 5.
        if(cgflag == 2)
        {
            cgflag = 3;
            checkIsWai();
        }
        else if(cgflag == 4)
        {
            // Moving to 5 first makes this branch run once, even though checkIsWai is called
            // again.
            cgflag = 5;
            //播放完视频后就写注册码
            PlayerPrefs.SetInt("cgbofangguo", 1);
            checkIsWai();
        }
    }

    IEnumerator PlayLogoVedio(System.Action callback)
    {
        Debug.Log("-----------开始播放LOGO视频--------------");
        // On mobile this call pauses Unity until the movie ends or the user taps. The yield then
        // waits until the end of the current frame, and the callback runs right after it in that
        // same frame.
        Handheld.PlayFullScreenMovie("logo.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput);
        yield return new WaitForEndOfFrame();
        Debug.Log("-----------结束播放LOGO视频--------------");
        if (callback != null)
        {
            Debug.Log("-----------播放结束回调--------------");
            callback();
        }
    }

    /// <summary>
    /// The movie can be skipped by a tap (CancelOnInput) only when the key exists and holds 1. A
    /// missing key or any other value uses Hidden controls, so it cannot be skipped. Afterwards
    /// cgflag becomes 4 so that Update records the viewing.
    /// </summary>
    IEnumerator PlayCGVedio()
    {
        Debug.Log("-----------开始播放kai cg视频--------------");
        bool  boguo = PlayerPrefs.HasKey("cgbofangguo");// 没有播放过。则播放视频
        if(boguo)
        {
            int bo = PlayerPrefs.GetInt("cgbofangguo");
            if(bo == 1)
            {
                Handheld.PlayFullScreenMovie("QZLS_Ed_v22.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput);
            }
            else
            {
                Handheld.PlayFullScreenMovie("QZLS_Ed_v22.mp4", Color.black, FullScreenMovieControlMode.Hidden);
            }
        }
        else
        {
            Handheld.PlayFullScreenMovie("QZLS_Ed_v22.mp4", Color.black, FullScreenMovieControlMode.Hidden);
        }
        yield return new WaitForEndOfFrame();
        cgflag = 4;
    }


    /// <summary>
    /// Reached from Update when cgflag is 2 or 4. Constants are initialised before UpdateUI starts
    /// the update, which may read them.
    /// </summary>
    public void checkIsWai()
    {
        PublicConst.InitData();
        UpdateUI.Instance.StartUpdate();
    }

    void Dispose()
    {
        // Setting the field to null makes a second call harmless, because OnDestroy and
        // OnApplicationQuit can both run.
        if (updater != null)
        {
            updater.Dispose();
            updater = null;
        }
    }
}
