// Stand-in for the GCloud voice service's engine interface (gcloud_voice.IGCloudVoice); see README.
using System;

namespace gcloud_voice
{
    /// <summary>
    /// The voice engine: requests return a GCloudVoiceErr value (declared in src) at once and finish
    /// later through the completion events, which Poll raises.
    /// </summary>
    public interface IGCloudVoice
    {
        enum GCloudVoiceCompleteCode
        {
            GV_ON_JOINROOM_SUCC = 1,
            GV_ON_QUITROOM_SUCC,
            GV_ON_MESSAGE_KEY_APPLIED_SUCC,
            GV_ON_UPLOAD_RECORD_DONE,
            GV_ON_DOWNLOAD_RECORD_DONE,
            GV_ON_STT_SUCC,
            GV_ON_PLAYFILE_DONE,
        }

        delegate void ApplyMessageKeyCompleteHandler(GCloudVoiceCompleteCode code);

        delegate void RoomCompleteHandler(GCloudVoiceCompleteCode code, string roomName, int memberID);

        delegate void MemberVoiceHandler(int[] members, int count);

        delegate void RecordFileCompleteHandler(GCloudVoiceCompleteCode code, string filePath, string fileID);

        delegate void PlayRecordFileCompleteHandler(GCloudVoiceCompleteCode code, string filePath);

        delegate void SpeechToTextHandler(GCloudVoiceCompleteCode code, string fileID, string result);

        event ApplyMessageKeyCompleteHandler OnApplyMessageKeyComplete;
        event RoomCompleteHandler OnJoinRoomComplete;
        event RoomCompleteHandler OnQuitRoomComplete;
        event MemberVoiceHandler OnMemberVoice;
        event RecordFileCompleteHandler OnUploadReccordFileComplete;
        event RecordFileCompleteHandler OnDownloadRecordFileComplete;
        event PlayRecordFileCompleteHandler OnPlayRecordFilComplete;
        event SpeechToTextHandler OnSpeechToText;

        int SetAppInfo(string appID, string appKey, string openID);

        int Init();

        /// <summary>mode is a GCloudVoiceMode; that enum is declared in src, which this library can't see.</summary>
        int SetMode(Enum mode);

        int Poll();

        int Pause();

        int Resume();

        int JoinTeamRoom(string roomName, int timeoutMS);

        int QuitRoom(string roomName, int timeoutMS);

        int OpenMic();

        int CloseMic();

        int OpenSpeaker();

        int CloseSpeaker();

        int SetSpeakerVolume(int volume);

        int ApplyMessageKey(int timeoutMS);

        int SetMaxMessageLength(int milliseconds);

        int StartRecording(string filePath);

        int StopRecording();

        int UploadRecordedFile(string filePath, int timeoutMS);

        int DownloadRecordedFile(string fileID, string downloadFilePath, int timeoutMS);

        int PlayRecordedFile(string downloadFilePath);

        int StopPlayFile();

        int SpeechToText(string fileID, int language, int timeoutMS);

        /// <summary>Fills bytes[0] with the recorded file's size and seconds[0] with its length.</summary>
        int GetFileParam(string filePath, int[] bytes, float[] seconds);
    }
}
