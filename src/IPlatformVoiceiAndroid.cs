using UnityEngine;
using System.Security;

public class IPlatformVoiceiAndroid : IPlatformVoice
{
    /// <summary>
    /// Every non-empty method forwards to the static method of the same or similar name on this
    /// Java class.
    /// </summary>
    private AndroidJavaClass mjo = new AndroidJavaClass("com.branoren.fox.Record");
    public void initVocie(string identifier, string sign, string account_type, string sdk_appid)
    {
        mjo.CallStatic("initVoice", identifier, sign, account_type, sdk_appid);
    }

    public void initRealtimeVocie()
    {
        mjo.CallStatic("initRealtimeVocie");
    }

    public void endOfSpeech()
    {
        mjo.CallStatic("stopRecord");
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
        mjo.CallStatic("startRecord");
    }

    public void onVolumeChanged(int voume)
    {
    }

    public void saveVoiceData(byte[] pdata, int len, string key)
    {
        mjo.CallStatic("saveVoiceData", pdata, len, key);
    }

    public string getVoiceData(out int time,out byte[] data)
    {
        // Attaches the calling thread to the JVM before the static calls, because uploadRead
        // reaches this from a worker thread.
        AndroidJNI.AttachCurrentThread();
        time = mjo.CallStatic<int>("getVoiceTime");
        data = mjo.CallStatic<byte[]>("getVoiceData");
        AndroidJNI.DetachCurrentThread();
        // The tag is fixed. The duration and clip bytes come back only through the out parameters.
        return "#yuyin";
    }

    public void joinChanne(int roomID)
    {
        mjo.CallStatic("joinChanne", roomID);
    }

    public void leaveChannel()
    {
        mjo.CallStatic("leaveChannel");
    }

    public void muteLocalAudio(bool mute)
    {
        mjo.CallStatic("muteLocalAudio", mute);
    }

    public void muteAllRemoteAudio(bool mute)
    {
        mjo.CallStatic("muteAllRemoteAudio", mute);
    }

    public void sendMessage(string context)
    {
        mjo.CallStatic("sendMessage", context);
    }

    public bool getAduioOpen()
    {
        return mjo.CallStatic<bool>("getAduioOpen");
    }

    public bool checkPermission()
    {
        return mjo.CallStatic<bool>("checkPermission");
    }

    public void openRecordAudio()
    {
        mjo.CallStatic("openRecordAudio");
    }

    public void setAVAudioSession()
    {
    }
}
