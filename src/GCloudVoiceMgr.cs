/*
 * Wraps a voice engine singleton for two flows: recorded voice chat messages and real-time team
 * rooms. Recorded messages run StartRecording, then UploadRecordedFile, then the upload callback
 * requests speech-to-text, then the text callback sends a chat message built from mSendData and
 * the recording length. Received messages run DownloadRecordedFile, and the download callback
 * plays the file. init must run first because it alone assigns m_voiceengine and subscribes the
 * callbacks, and Update must be called every frame to poll the engine. The paths in FileName,
 * DownFileName and RoomId are shared state between each request and its callback.
 */
using UnityEngine;
using gcloud_voice;
using Assets.Scripts.Game.GameMenu;

public class GCloudVoiceMgr
{

    private static GCloudVoiceMgr mInstance;
    IGCloudVoice m_voiceengine;

    /// <summary>
    /// Parameters of the voice message being sent, stored by setData before recording and read
    /// later in OnSpeechToTextHandler. That handler reads mChanle, mFaName, mToRid and mResponse.
    /// </summary>
    public class SendData
    {
        public int mChanle { get; set; }
        public string mContext { get; set; }
        public string mFaName { get; set; }
        public string mAttch { get; set; }
        public int mToRid { get; set; }
        public int mIsVoice { get; set; }

        public System.Action<object> mResponse { get; set; }

        public void setData(int chanle, string context, string faName, string attch, int isVoice,
            int toRid, System.Action<object> response)
        {
            this.mChanle = chanle;
            this.mContext = context;
            this.mFaName = faName;
            this.mAttch = attch;
            this.mToRid = toRid;
            this.mIsVoice = isVoice;
            this.mResponse = response;
        }
    }

    /// <summary>
    /// There is only one pending message slot, so calling setData again before the speech-to-text
    /// callback arrives changes where the earlier result is sent.
    /// </summary>
    public SendData mSendData = new SendData();

    public GCloudVoiceMgr()
    {

    }

    public string FileID { get; set; }
    public string FileName { get; set; }
    public string DownFileName { get; set; }

	public string RoomId { get; set; }

    /// <summary>
    /// Lazily created on first access. The engine itself is not ready until init is called on this
    /// instance.
    /// </summary>
    public static GCloudVoiceMgr Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new GCloudVoiceMgr();
            }
            return mInstance;
        }
    }


    public void init()
    {
        m_voiceengine = GCloudVoice.GetEngine();

        Debug.Log("DataMgr.Instance.UserData.RoleID======GCloudVoice init======" + DataMgr.Instance.UserData.RoleID);

        string appid = StreamingGameConfig.Instance.GetConfigVaule("tengxunAppid");
        string appkey = StreamingGameConfig.Instance.GetConfigVaule("tengxunAppKey");

        // The current role ID is passed as the user identity, so the user data must be loaded
        // before init.
        m_voiceengine.SetAppInfo(appid, appkey, DataMgr.Instance.UserData.RoleID);
        m_voiceengine.Init();
        m_voiceengine.ApplyMessageKey(60000);
        m_voiceengine.SetMaxMessageLength(60000);
        // Handlers are attached after Init and ApplyMessageKey are called. destoryComlete removes
        // exactly this set of handlers.
        m_voiceengine.OnApplyMessageKeyComplete += OnApplyMessageKeyComplete;

        m_voiceengine.OnDownloadRecordFileComplete += OnDownloadRecordFileComplete;
        m_voiceengine.OnJoinRoomComplete += OnJoinRoomComplete;
        m_voiceengine.OnMemberVoice += OnMemberVoice;
        m_voiceengine.OnPlayRecordFilComplete += OnPlayRecordFilComplete;
        m_voiceengine.OnQuitRoomComplete += OnQuitRoomComplete;
        m_voiceengine.OnUploadReccordFileComplete += OnUploadReccordFileComplete;
        m_voiceengine.OnSpeechToText += OnSpeechToTextHandler;
    }



    public void destoryComlete()
    {
        // Must follow init, since m_voiceengine is null until then. Every handler added in init is
        // removed here.
        m_voiceengine.OnApplyMessageKeyComplete -= OnApplyMessageKeyComplete;

        m_voiceengine.OnDownloadRecordFileComplete -= OnDownloadRecordFileComplete;
        m_voiceengine.OnJoinRoomComplete -= OnJoinRoomComplete;
        m_voiceengine.OnMemberVoice -= OnMemberVoice;
        m_voiceengine.OnPlayRecordFilComplete -= OnPlayRecordFilComplete;
        m_voiceengine.OnQuitRoomComplete -= OnQuitRoomComplete;
        m_voiceengine.OnUploadReccordFileComplete -= OnUploadReccordFileComplete;
        m_voiceengine.OnSpeechToText -= OnSpeechToTextHandler;
    }




    public void SetMode(GCloudVoiceMode mode)
    {
        m_voiceengine.SetMode(mode);
    }


    public void StartRecording(string fileName)
    {
        // The path is stored in FileName because UploadRecordedFile and getTime read it later
        // without taking a parameter.
        FileName = Application.persistentDataPath + "/" + fileName;

        // When the platform reports audio unavailable, nothing is recorded and a localized tip
        // from the Lua text config is shown instead.
        if (PlatformVoiceMgr.getAduioOpen())
        {
            Debug.Log("StartRecording========="+FileName);

            SetMode(GCloudVoiceMode.Translation);
            int ret = m_voiceengine.StartRecording(FileName);
        }
        else {
            FloatingTipsU.Instance.ShowFloatingTips(luaFunction.Instance.getLuaString("textConfig/AllText", "chat_tips6"));
        }
    }

    public int getTime()
    {
        // One-element arrays act as out parameters filled in by GetFileParam.
        int[] fileBytes = new int[] { 0 };
        float[] time = new float[] { 0 };
        int ret = m_voiceengine.GetFileParam(FileName, fileBytes, time);
        Debug.Log("getTime---------------------" + ret);
        Debug.Log("time---------------------" + time[0]);
        // FileName is cleared on every call, so a second call before the next recording queries an
        // empty path and returns 0.
        FileName = string.Empty;

        if (ret == (int)GCloudVoiceErr.GCLOUD_VOICE_SUCC)
        {
            // The length is truncated toward zero, for example 3.8 becomes 3. Any non-success code
            // yields 0.
            return (int)time[0];
        }

        return 0;
    }
    public void StopRecording()
    {
        m_voiceengine.StopRecording();
    }

    public void UploadRecordedFile()
    {
        // Recording is stopped before upload so that the file at FileName is complete. The result
        // arrives in OnUploadReccordFileComplete.
        StopRecording();
        Debug.Log("now time----1---------------"+Time.time);
        m_voiceengine.UploadRecordedFile(FileName, 60000);
    }

    public void DownloadRecordedFile(string fileid, string downName)
    {
        // The local path is kept in DownFileName because the download callback plays that path
        // rather than the one it receives.
        DownFileName = Application.persistentDataPath + "/" + downName;
        SetMode(GCloudVoiceMode.Translation);

        m_voiceengine.DownloadRecordedFile(fileid, DownFileName, 60000);
    }

    public void PlayRecordedFile(string downloadFilePath)
    {
        // The speaker volume is set before every playback.
        m_voiceengine.SetSpeakerVolume(700);
        m_voiceengine.PlayRecordedFile(downloadFilePath);
    }

    public void StopPlayFile() {
        m_voiceengine.StopPlayFile();
    }

    #region 生命周期管理
    //in update
    public void Update()
    {
        // Before init there is no engine, so polling is skipped. The engine's completion callbacks
        // are delivered through these Poll calls.
        if (m_voiceengine != null)
        {
            m_voiceengine.Poll();
        }
    }

    public void OnApplicationPause(bool pauseStatus)
    {
        Debug.Log("Voice OnApplicationPause: " + pauseStatus);
        // Only a true flag pauses the engine. OnApplicationResume acts only on false, so both
        // methods expect the same flag that Unity passes to OnApplicationPause.
        if (pauseStatus == true)
        {
            if (m_voiceengine == null)
            {
                return;
            }

            m_voiceengine.Pause();
        }
    }

    public void OnApplicationResume(bool pauseStatus)
    {
        Debug.Log("Voice OnApplicationPause: " + pauseStatus);
        if (pauseStatus == true)
        {
        }
        else
        {
            if (m_voiceengine == null)
            {
                return;
            }

            m_voiceengine.Resume();
        }
    }
    #endregion

    #region 语音基础功能

    public void JoinTeamRoom(string room)
    {
        Debug.Log("JoinTeamRoom------------------"+room);
        // The room name is stored because QuitRoom takes no argument and leaves RoomId.
        RoomId = room;
        SetMode(GCloudVoiceMode.RealTime);
        // The mic and speaker are opened only once OnJoinRoomComplete reports success.
        m_voiceengine.JoinTeamRoom(room, 15000);
    }

    public void QuitRoom()
    {
        m_voiceengine.QuitRoom(RoomId, 15000);
    }


    public void OpenMic()
    {
        m_voiceengine.OpenMic();
    }

    public void CloseMic()
    {
        m_voiceengine.CloseMic();
    }

    public void OpenSpeaker()
    {
        m_voiceengine.OpenSpeaker();
    }

    public void CloseSpeaker()
    {
        m_voiceengine.CloseSpeaker();
    }
    #endregion


    /// <summary>
    /// 关闭麦克风
    /// </summary>
    public void setMic(bool noOpen)
    {
        // Despite the summary, true closes the mic and false opens it.
        if (noOpen)
        {
            CloseMic();
        }
        else
        {
            OpenMic();
        }
    }

    /// <summary>
    /// 关闭扬声器
    /// </summary>
    public void setSeapker(bool noOpen)
    {
        // true closes the speaker and false opens it.
        if (noOpen)
        {
            CloseSpeaker();
        }
        else
        {
            OpenSpeaker();
        }
    }

    #region 接收SDK返回的回调消息
    void OnJoinRoomComplete(IGCloudVoice.GCloudVoiceCompleteCode code, string roomName, int memberID)
    {
        Debug.Log("OnJoinRoomComplete" + code);
        Debug.Log("OnJoinRoomComplete roomName====" + roomName);
        Debug.Log("OnJoinRoomComplete memberID====" + memberID);

        if (code == IGCloudVoice.GCloudVoiceCompleteCode.GV_ON_JOINROOM_SUCC)
        {
            this.OpenMic();
            this.OpenSpeaker();
        }
    }

    void OnQuitRoomComplete(IGCloudVoice.GCloudVoiceCompleteCode code, string roomName, int memberID)
    {
        Debug.Log("OnQuitRoomComplete" + code);
        Debug.Log("OnQuitRoomComplete roomName====" + roomName);
        Debug.Log("OnQuitRoomComplete memberID====" + memberID);
        if (code == IGCloudVoice.GCloudVoiceCompleteCode.GV_ON_QUITROOM_SUCC)
        {
        }
    }

    void OnMemberVoice(int[] members, int count)
    {
    }

    void OnApplyMessageKeyComplete(IGCloudVoice.GCloudVoiceCompleteCode code)
    {
        Debug.Log("OnApplyMessageKeyComplete" + code);
    }

  


    void OnUploadReccordFileComplete(IGCloudVoice.GCloudVoiceCompleteCode code, string filepath, string fileid)
    {
        Debug.Log("OnUploadReccordFileComplete" + code);
        Debug.Log("OnUploadReccordFileComplete filepath=" + filepath);
        Debug.Log("OnUploadReccordFileComplete fileid=" + fileid);
        // The platform audio session is set on every upload result, whether it succeeded or
        // failed.
        PlatformVoiceMgr.setAVAudioSession();

        if (code == IGCloudVoice.GCloudVoiceCompleteCode.GV_ON_UPLOAD_RECORD_DONE)
        {
            // The file ID returned by the upload becomes the key for speech-to-text, and that
            // result arrives in OnSpeechToTextHandler.
            FileID = fileid;

            Debug.Log("now time----2---------------" + Time.time);
            m_voiceengine.SpeechToText(FileID, 0, 6000);
            FloatingTipsU.Instance.ShowFloatingTips(luaFunction.Instance.getLuaString("textConfig/AllText", "chat_tips2"));
        }
        else
        {
            // On failure a tip is shown and the Lua function iosToUnity is called, so the Lua side
            // is notified even though no message is sent.
            FloatingTipsU.Instance.ShowFloatingTips(luaFunction.Instance.getLuaString("textConfig/AllText", "chat_tips6"));

            luaFunction.Instance.doLuaFunction("iosToUnity", "fasong", "chenggong");

        }
    }

    void OnSpeechToTextHandler(IGCloudVoice.GCloudVoiceCompleteCode code, string fileID, string result)
    {
        Debug.Log("OnSpeechToTextHandler" + code);
        Debug.Log("OnUploadReccordFileComplete fileID=" + fileID);
        Debug.Log("OnUploadReccordFileComplete result=" + result);
        if (code == IGCloudVoice.GCloudVoiceCompleteCode.GV_ON_STT_SUCC)
        {
            FileID = fileID;

            Debug.Log("now time----3--------------" + Time.time);
            // getTime reads the recording at FileName, which still holds the path from
            // StartRecording, and then clears it.
            int time = GCloudVoiceMgr.Instance.getTime();

            // The recognized text plus a closing font tag becomes the message body, and the
            // uploaded file ID becomes the attachment.
            DataMgr.Instance.LoginData.SendChatMessage(mSendData.mChanle, result + "</font>", mSendData.mFaName, FileID, 0,
            mSendData.mToRid, time, mSendData.mResponse);
        }
        else
        {
            FloatingTipsU.Instance.ShowFloatingTips(luaFunction.Instance.getLuaString("textConfig/AllText", "chat_tips6"));

            luaFunction.Instance.doLuaFunction("iosToUnity", "fasong", "chenggong");
        }
    }

    void OnDownloadRecordFileComplete(IGCloudVoice.GCloudVoiceCompleteCode code, string filepath, string fileid)
    {
        Debug.Log("OnDownloadRecordFileComplete" + code);
        Debug.Log("OnDownloadRecordFileComplete filepath=" + filepath);
        Debug.Log("OnDownloadRecordFileComplete fileid=" + fileid);
        if (code == IGCloudVoice.GCloudVoiceCompleteCode.GV_ON_DOWNLOAD_RECORD_DONE)
        {
            // DownFileName, set in DownloadRecordedFile, is played rather than filepath, so a
            // second download started before this callback arrives replaces the path that gets
            // played.
            PlayRecordedFile(DownFileName);
        }
    }

    void OnPlayRecordFilComplete(IGCloudVoice.GCloudVoiceCompleteCode code, string filepath)
    {
        Debug.Log("OnPlayRecordFilComplete" + code);
        Debug.Log("OnPlayRecordFilComplete filepath=" + filepath);

        // The audio session is reset whatever the result code is. Lua is notified only when
        // playback finished normally.
        PlatformVoiceMgr.setAVAudioSession();
        
        if (code == IGCloudVoice.GCloudVoiceCompleteCode.GV_ON_PLAYFILE_DONE)
        {
            luaFunction.Instance.doLuaFunction("iosToUnity", "wancheng", "wancheng");
        }
    }
    #endregion
}
