/*
 * Implements IPlatformVoice on Android by forwarding calls to static methods of one Java class
 * through Unity's JNI bridge, so recording, playback and channel state all live on the Java side.
 * Recording starts in onBeginOfSpeech and stops in endOfSpeech, and getVoiceData then reads the
 * clip's duration and bytes back. onError, onVolumeChanged and setAVAudioSession do nothing, and
 * onResults returns an empty string.
 */
using UnityEngine;
using System.Security;

public class IPlatformVoiceiAndroid : IPlatformVoice
{
    private AndroidJavaClass mRecordClass = new AndroidJavaClass("com.branoren.fox.Record");
    public void initVocie(string identifier, string sign, string account_type, string sdk_appid)
    {
        mRecordClass.CallStatic("initVoice", identifier, sign, account_type, sdk_appid);
    }

    public void initRealtimeVocie()
    {
        mRecordClass.CallStatic("initRealtimeVocie");
    }

    public void endOfSpeech()
    {
        mRecordClass.CallStatic("stopRecord");
    }

    public string onResults()
    {
        return string.Empty;
    }

    public void onError()
    {
    }

    public void onBeginOfSpeech()
    {
        mRecordClass.CallStatic("startRecord");
    }

    public void onVolumeChanged(int voume)
    {
    }

    public void saveVoiceData(byte[] pdata, int len, string key)
    {
        mRecordClass.CallStatic("saveVoiceData", pdata, len, key);
    }

    /// <summary>
    /// Attaches the calling thread to the JVM before the two Java calls and detaches it afterwards,
    /// because VoiceSendAndDown.uploadRead reaches this through PlatformVoiceMgr on a thread it
    /// created itself. The returned tag is a fixed string, while time and data come from Java.
    /// </summary>
    public string getVoiceData(out int time,out byte[] data)
    {
        AndroidJNI.AttachCurrentThread();
        time = mRecordClass.CallStatic<int>("getVoiceTime");
        data = mRecordClass.CallStatic<byte[]>("getVoiceData");
        AndroidJNI.DetachCurrentThread();
        return "#yuyin";
    }

    public void joinChanne(int roomID)
    {
        mRecordClass.CallStatic("joinChanne", roomID);
    }

    public void leaveChannel()
    {
        mRecordClass.CallStatic("leaveChannel");
    }

    public void muteLocalAudio(bool mute)
    {
        mRecordClass.CallStatic("muteLocalAudio", mute);
    }

    public void muteAllRemoteAudio(bool mute)
    {
        mRecordClass.CallStatic("muteAllRemoteAudio", mute);
    }

    public void sendMessage(string context)
    {
        mRecordClass.CallStatic("sendMessage", context);
    }

    public bool getAduioOpen()
    {
        return mRecordClass.CallStatic<bool>("getAduioOpen");
    }

    public bool checkPermission()
    {
        return mRecordClass.CallStatic<bool>("checkPermission");
    }

    public void openRecordAudio()
    {
        mRecordClass.CallStatic("openRecordAudio");
    }

    public void setAVAudioSession()
    {
    }
}
