// Stand-in for the GCloud voice service (gcloud_voice.GCloudVoice): a device and a service that record,
// send and play nothing; every request succeeds through its completion event on the next Poll. See README.
using System;
using System.Collections.Generic;

namespace gcloud_voice
{
    public static class GCloudVoice
    {
        private static IGCloudVoice engine;

        static GCloudVoice()
        {
            UnityEngine.UnityHost.WorldReset += () => engine = null;
        }

        /// <summary>The one engine of the process (of the world: a reset world gets a new one).</summary>
        public static IGCloudVoice GetEngine()
        {
            if (engine == null)
            {
                engine = new VoiceEngine();
            }
            return engine;
        }

        private sealed class VoiceEngine : IGCloudVoice
        {
            // GCloudVoiceErr.GCLOUD_VOICE_SUCC (the enum is declared in src).
            private const int Success = 0;

            private readonly List<Action> completions = new List<Action>();

            public event IGCloudVoice.ApplyMessageKeyCompleteHandler OnApplyMessageKeyComplete;
            public event IGCloudVoice.RoomCompleteHandler OnJoinRoomComplete;
            public event IGCloudVoice.RoomCompleteHandler OnQuitRoomComplete;
            public event IGCloudVoice.MemberVoiceHandler OnMemberVoice;
            public event IGCloudVoice.RecordFileCompleteHandler OnUploadReccordFileComplete;
            public event IGCloudVoice.RecordFileCompleteHandler OnDownloadRecordFileComplete;
            public event IGCloudVoice.PlayRecordFileCompleteHandler OnPlayRecordFilComplete;
            public event IGCloudVoice.SpeechToTextHandler OnSpeechToText;

            /// <summary>Queues a completion for the next Poll; the request itself succeeds.</summary>
            private int Complete(Action completion)
            {
                completions.Add(completion);
                return Success;
            }

            public int Poll()
            {
                Action[] due = completions.ToArray();
                completions.Clear();
                foreach (Action completion in due)
                {
                    completion();
                }
                return Success;
            }

            public int ApplyMessageKey(int timeoutMS)
            {
                return Complete(() => OnApplyMessageKeyComplete?.Invoke(IGCloudVoice.GCloudVoiceCompleteCode.GV_ON_MESSAGE_KEY_APPLIED_SUCC));
            }

            /// <summary>The local player is the room's only member, member 0.</summary>
            public int JoinTeamRoom(string roomName, int timeoutMS)
            {
                return Complete(() => OnJoinRoomComplete?.Invoke(IGCloudVoice.GCloudVoiceCompleteCode.GV_ON_JOINROOM_SUCC, roomName, 0));
            }

            public int QuitRoom(string roomName, int timeoutMS)
            {
                return Complete(() => OnQuitRoomComplete?.Invoke(IGCloudVoice.GCloudVoiceCompleteCode.GV_ON_QUITROOM_SUCC, roomName, 0));
            }

            /// <summary>The service gives each upload a new file ID.</summary>
            public int UploadRecordedFile(string filePath, int timeoutMS)
            {
                // The ID is a random GUID made locally and nothing is uploaded, unlike the real
                // service, which returns the ID of the file it stored.
                string fileID = Guid.NewGuid().ToString("N");
                return Complete(() => OnUploadReccordFileComplete?.Invoke(IGCloudVoice.GCloudVoiceCompleteCode.GV_ON_UPLOAD_RECORD_DONE, filePath, fileID));
            }

            public int DownloadRecordedFile(string fileID, string downloadFilePath, int timeoutMS)
            {
                // No file is fetched or written to downloadFilePath in this stub; the event only
                // reports success, while the real engine downloads the recording there.
                return Complete(() => OnDownloadRecordFileComplete?.Invoke(IGCloudVoice.GCloudVoiceCompleteCode.GV_ON_DOWNLOAD_RECORD_DONE, downloadFilePath, fileID));
            }

            public int PlayRecordedFile(string downloadFilePath)
            {
                return Complete(() => OnPlayRecordFilComplete?.Invoke(IGCloudVoice.GCloudVoiceCompleteCode.GV_ON_PLAYFILE_DONE, downloadFilePath));
            }

            /// <summary>Nothing was recorded, so nothing is recognised: the text is empty.</summary>
            public int SpeechToText(string fileID, int language, int timeoutMS)
            {
                return Complete(() => OnSpeechToText?.Invoke(IGCloudVoice.GCloudVoiceCompleteCode.GV_ON_STT_SUCC, fileID, string.Empty));
            }

            /// <summary>A recording made here holds nothing: no bytes, no seconds.</summary>
            public int GetFileParam(string filePath, int[] bytes, float[] seconds)
            {
                bytes[0] = 0;
                seconds[0] = 0;
                return Success;
            }

            public int SetAppInfo(string appID, string appKey, string openID)
            {
                return Success;
            }

            public int Init()
            {
                return Success;
            }

            public int SetMode(Enum mode)
            {
                return Success;
            }

            public int Pause()
            {
                return Success;
            }

            public int Resume()
            {
                return Success;
            }

            public int OpenMic()
            {
                return Success;
            }

            public int CloseMic()
            {
                return Success;
            }

            public int OpenSpeaker()
            {
                return Success;
            }

            public int CloseSpeaker()
            {
                return Success;
            }

            public int SetSpeakerVolume(int volume)
            {
                return Success;
            }

            public int SetMaxMessageLength(int milliseconds)
            {
                return Success;
            }

            /// <summary>
            /// Nothing is recorded and no file is written to filePath in this stub, whereas the
            /// real engine records the microphone into that file.
            /// </summary>
            public int StartRecording(string filePath)
            {
                return Success;
            }

            public int StopRecording()
            {
                return Success;
            }

            public int StopPlayFile()
            {
                return Success;
            }
        }
    }
}
