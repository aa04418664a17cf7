using UnityEngine;
using System;
using SDKMiniJSON;

public class PlatformVoiceMgr
{
    private IPlatformVoice mIPlatform;
    private static PlatformVoiceMgr mPlatformMgr;
    public void InitPlatFormManager(string identifier, string sign, string account_type, string sdk_appid)
    {
        mPlatformMgr = this;
#if UNITY_ANDROID
        mIPlatform = new IPlatformVoiceiAndroid();
#endif
#if UNITY_IOS
        mIPlatform = new IPlatformVoiceios();
#endif
        mIPlatform.initVocie(identifier, sign, account_type, sdk_appid);
    }

    public static void endOfSpeech()
    {
        if (mPlatformMgr == null || mPlatformMgr.mIPlatform == null)
        {
            return;
        }
        GCloudVoiceMgr.Instance.StopRecording();
    }

    public static string onResults()
    {
        if (mPlatformMgr == null || mPlatformMgr.mIPlatform == null)
        {
            return string.Empty;
        }
        return mPlatformMgr.mIPlatform.onResults();
    }

    public static void onError()
    {
        if (mPlatformMgr == null || mPlatformMgr.mIPlatform == null)
        {
            return;
        }
        mPlatformMgr.mIPlatform.onError();
    }

    public static void saveVoiceData(string key)
    {
        if (mPlatformMgr == null || mPlatformMgr.mIPlatform == null || key == string.Empty)
        {
            return;
        }

        VoiceSendAndDown.downVoiceFile(key, (byte[] data) =>
        {
            string[] keyArr = key.Split('/');
            string lastKey = keyArr[keyArr.Length - 1];
            string voiceKey = key;
            if (lastKey != null && lastKey != string.Empty)
            {
                voiceKey = lastKey;
            }

            mPlatformMgr.mIPlatform.saveVoiceData(data, data.Length, voiceKey);
        });
    }

    public static void onBeginOfSpeech()
    {
        if (mPlatformMgr == null || mPlatformMgr.mIPlatform == null)
        {
            return;
        }
        GCloudVoiceMgr.Instance.StartRecording("yuyin.wav");
    }

    public static string getVoiceData(out int time, out byte[] data)
    {
        if (mPlatformMgr == null || mPlatformMgr.mIPlatform == null)
        {
            time = 0;
            data = new byte[0];
            return "#yuyin";
        }

        return mPlatformMgr.mIPlatform.getVoiceData(out time, out data);
    }

    public static void joinChanne(int roomID)
    {
        if (mPlatformMgr == null || mPlatformMgr.mIPlatform == null)
        {
            return;
        }
        GCloudVoiceMgr.Instance.JoinTeamRoom(roomID.ToString());
    }

    public static void leaveChannel()
    {
        if (mPlatformMgr == null || mPlatformMgr.mIPlatform == null)
        {
            return;
        }
        GCloudVoiceMgr.Instance.QuitRoom();
    }

    public static void muteLocalAudio(bool mute)
    {
        if (mPlatformMgr == null || mPlatformMgr.mIPlatform == null)
        {
            return;
        }
    }

    public static void muteAllRemoteAudio(bool mute)
    {
        if (mPlatformMgr == null || mPlatformMgr.mIPlatform == null)
        {
            return;
        }
    }

    public static void sendMessage(string context)
    {
        if (mPlatformMgr == null || mPlatformMgr.mIPlatform == null)
        {
            return;
        }
        mPlatformMgr.mIPlatform.sendMessage(context);
    }

    public static bool getAduioOpen()
    {
        if (mPlatformMgr == null || mPlatformMgr.mIPlatform == null)
        {
            return true;
        }
        return mPlatformMgr.mIPlatform.getAduioOpen();
    }

    public static bool checkPermission()
    {
        if (mPlatformMgr == null || mPlatformMgr.mIPlatform == null)
        {
            return true;
        }
        return mPlatformMgr.mIPlatform.checkPermission();
    }

    public static void openRecordAudio()
    {
        if (mPlatformMgr == null || mPlatformMgr.mIPlatform == null)
        {
            return;
        }
        mPlatformMgr.mIPlatform.openRecordAudio();
    }

    public static void setAVAudioSession()
    {
        if (mPlatformMgr == null || mPlatformMgr.mIPlatform == null)
        {
            return;
        }
        mPlatformMgr.mIPlatform.setAVAudioSession();
    }
}
