/*
 * Implements IPlatformVoice on iOS with no native work: the void methods are empty, and the
 * queries return empty or false values.
 */
using UnityEngine;

public class IPlatformVoiceios : IPlatformVoice
{
    public void initVocie(string identifier, string sign, string account_type, string sdk_appid)
    {
    }

    public void initRealtimeVocie()
    {
    }

    public void endOfSpeech()
    {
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
    }

    public void onVolumeChanged(int voume)
    {
    }

    public void saveVoiceData(byte[] pdata, int len,string key)
    {
    }

    /// <summary>
    /// Returns a zero duration and a non-null empty array, so an upload built from this result
    /// carries no clip bytes.
    /// </summary>
    public string getVoiceData(out int time,out byte[] data)
    {
        time = 0;
        data = new byte[0];
        return string.Empty;
    }

    public void joinChanne(int roomID)
    {
    }

    public void leaveChannel()
    {
    }

    public void muteLocalAudio(bool mute)
    {
    }

    public void muteAllRemoteAudio(bool mute)
    {
    }

    public void sendMessage(string context)
    {
    }

    public bool getAduioOpen()
    {
        return false;
    }

    /// <summary>
    /// Returns false here, whereas PlatformVoiceMgr reports true when it has no platform at all.
    /// </summary>
    public bool checkPermission()
    {
        return false;
    }

    public void openRecordAudio()
    {
    }

    public void setAVAudioSession()
    {
    }
}
