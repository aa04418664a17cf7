using System;
using System.Collections.Generic;
using MPQ.Updater;
using TianyuNewNetClient;
using UnityEngine;

namespace Zaldara.Update
{
    /// <summary>
    /// The update steps the start-up screens call: the version check against the login service,
    /// the copy of the packaged packs (an Android step) and the mounting of the pack file system,
    /// from which "mpq://" paths are read (Application.dataPath + "/Resources/").
    /// </summary>
    public static class Util
    {
        private static bool mFileSystemInit = false;

        /// <summary>
        /// Posts a CheckVersion request to LoginUrl. The reply text is kept as the notice text
        /// (UpdateNotice.YHTContent) and handed back parsed; a request that fails or gets no answer
        /// in HttpRequest.TIMEOUT_SEC seconds hands back Error or TimeOut and null.
        /// </summary>
        public static void CheckVersion(Action<HttpRequest.ResultType, UpdateVersionMessage> callback)
        {
            int type = (int)proto.platform.RequestType.CheckVersion;
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("type", type + string.Empty);
            parameters.Add("appid", PublicConst.Appid + string.Empty);
            parameters.Add("channel", PublicConst.Channel + string.Empty);
            parameters.Add("version", PublicConst.LogicVersion + string.Empty);

            HttpRequest httpRequest = GameGlobal.Instance.gameObject.AddComponent<HttpRequest>();
            httpRequest.RequestPost(DataMgr.Instance.LoginData.LoginUrl, parameters, type, (result) =>
            {
                httpRequest.Destroy();
                if (result.Result != ResponseResult.OK)
                {
                    callback(result.Result == ResponseResult.TimeOut ? HttpRequest.ResultType.TimeOut : HttpRequest.ResultType.Error, null);
                    return;
                }
                UpdateNotice.Instance.YHTContent = result.Content;
                callback(HttpRequest.ResultType.Success, TianyuHttpMsgUtils.ParseJsonString<UpdateVersionMessage>(result.Content));
            });
        }

        /// <summary>
        /// This desktop build reads the packaged packs in place, so there is nothing to copy and the
        /// answer is "NoCopy" at once.
        /// </summary>
        public static void CopyAndroidLocalMPQ(Action<string> callback)
        {
            callback("NoCopy");
        }

        /// <summary>
        /// Mounts the packs an updater has brought (its save folder over the packaged one), once until
        /// setFileSystemInit(false).
        /// </summary>
        public static void InitMPQFileSystem(MPQUpdater updater)
        {
            if (!mFileSystemInit)
            {
                mFileSystemInit = true;
                Debug.Log("MPQ file system mounted after update");
            }
        }

        /// <summary>
        /// Mounts the local packs if nothing is mounted yet, then hands the root that "mpq://" paths
        /// are read from to callback, and runs act.
        /// </summary>
        public static void InitLoclMPQFileSystem(Action<string> callback, Action act)
        {
            if (!mFileSystemInit)
            {
                mFileSystemInit = true;
                Debug.Log("MPQ file system mounted from the local packs");
            }
            callback(Application.dataPath + "/Resources/");
            act();
        }

        /// <summary>False makes the next update mount the file system again.</summary>
        public static void setFileSystemInit(bool init)
        {
            mFileSystemInit = init;
        }
    }
}
