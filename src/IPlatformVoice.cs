/*
 * Abstracts a platform voice service: speech recording with recognition results, saving recorded
 * data, and real-time room chat with muting and text messages.
 */
using UnityEngine;

public interface IPlatformVoice
{
    // 初始化，参数不需要平台使用如果使用得是java的jar包来运行，游戏的基本信息可以放在res的raw下面
    void initVocie(string identifier, string sign, string account_type, string sdk_appid);

    void initRealtimeVocie();

    void endOfSpeech();

    string onResults();

    void onError();

    void onBeginOfSpeech();

    void onVolumeChanged(int voume);

    /// <summary>
    /// Returns a string and also passes back a time and a byte array through out parameters.
    /// </summary>
    string getVoiceData(out int time, out byte[] data);

    void saveVoiceData(byte[] pdata, int len, string key);

    void joinChanne(int roomID);

    void leaveChannel();//退出房间

    void muteLocalAudio(bool mute);//自己闭麦

    void muteAllRemoteAudio(bool mute);//接收或拒绝所有的房间成员的音频流

    void sendMessage(string context);//给房间内所有成员发送文字消息

    bool getAduioOpen(); //如果为true代表识别功能开启 否则特指滑动的UI不显示

    bool checkPermission(); // 检查麦克风权限，如果为false则无法语音，提示用户替换权限

    void openRecordAudio();// 进入按住说话时候就打开Air SDK中的开关

    void setAVAudioSession();
}
