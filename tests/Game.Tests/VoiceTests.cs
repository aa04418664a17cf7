using System.Collections.Specialized;
using System.Linq;
using StandIns;
using UnityEngine;
using Xunit;

/// <summary>Voice and chat once in the city: the voice engine is the GCloud stand-in, which answers
/// each request through its events at the next Poll (GameGlobal polls it every frame).</summary>
public class VoiceTests : WorldTest
{
    public VoiceTests()
    {
        TestWorld.City();
    }

    bool Logged(string text)
    {
        lock (mLogs)
        {
            return mLogs.Contains(text);
        }
    }

    static NameValueCollection[] ChatReports()
    {
        return AccountService.Running.Reports.Where(r => r.Key == "/chat/report").Select(r => r.Value).ToArray();
    }

    // Entering the game starts the voice engine for the role, which applies for its message key.
    [Fact]
    public void EngineStartsForTheRole()
    {
        Assert.True(Logged("DataMgr.Instance.UserData.RoleID======GCloudVoice init======" + DataMgr.Instance.UserData.RoleID));
        Assert.True(Logged("OnApplyMessageKeyComplete" + gcloud_voice.IGCloudVoice.GCloudVoiceCompleteCode.GV_ON_MESSAGE_KEY_APPLIED_SUCC));
    }

    // A text message goes to the chat monitoring service with the role and the channel.
    [Fact]
    public void TextChatIsReported()
    {
        DataMgr.Instance.LoginData.SendChatMessage(2, "hello", string.Empty, string.Empty, 0, 0, 0, null);

        TestWorld.Until(() => ChatReports().Length > 0);
        NameValueCollection report = ChatReports().Single();
        Assert.Equal("hello", report["talkTxt"]);
        Assert.Equal("2", report["talkType"]);
        Assert.Equal("Aldren", report["roleName"]);
        Assert.Equal(DataMgr.Instance.UserData.RoleID.ToString(), report["roleId"]);
    }

    // A voice message is uploaded, turned into text, then sent as that text with its file.
    [Fact]
    public void VoiceChatIsUploadedThenSentAsText()
    {
        DataMgr.Instance.LoginData.SendChatMessage(3, string.Empty, "Bob", string.Empty, 1, 77, 0, null);
        Assert.Empty(ChatReports());

        TestWorld.Until(() => ChatReports().Length > 0);
        Assert.Equal("</font>", ChatReports().Single()["talkTxt"]);
        Assert.Equal("3", ChatReports().Single()["talkType"]);
        Assert.False(string.IsNullOrEmpty(GCloudVoiceMgr.Instance.FileID));
    }

    // A voice clip is downloaded as "yuyinxia.wav" and then played.
    [Fact]
    public void VoiceClipIsDownloadedThenPlayed()
    {
        VoiceSendAndDown.downVoiceFile("clip-1", null);

        string file = Application.persistentDataPath + "/yuyinxia.wav";
        Assert.Equal(file, GCloudVoiceMgr.Instance.DownFileName);
        UnityHost.Frame();
        Assert.True(Logged("OnDownloadRecordFileComplete fileid=clip-1"));
        UnityHost.Frame();
        Assert.True(Logged("OnPlayRecordFilComplete filepath=" + file));
    }

    // The server's voice push makes the Android bridge; the team room is then joined in
    // real time and left again through it.
    [Fact]
    public void TeamRoomIsJoinedAndLeft()
    {
        GameServer.Push("onTimPush", new pomelo.area.TimPush { identifier = "1", sign = "s", account_type = "t", sdk_appid = "a" });
        UnityHost.Frame();
        Assert.True(Logged("AndroidJavaObject com.branoren.fox.Record.initVoice (no Android platform)"));

        PlatformVoiceMgr.joinChanne(42);
        UnityHost.Frame();
        Assert.True(Logged("OnJoinRoomComplete" + gcloud_voice.IGCloudVoice.GCloudVoiceCompleteCode.GV_ON_JOINROOM_SUCC));
        Assert.True(Logged("OnJoinRoomComplete roomName====42"));

        PlatformVoiceMgr.leaveChannel();
        UnityHost.Frame();
        Assert.True(Logged("OnQuitRoomComplete roomName====42"));
    }
}
