/*
 * Sends chat messages and voice clips to a chat server as multipart/form-data POSTs and fetches
 * voice files. Every result is handed back through VoiceDataManger queues, so callbacks run
 * wherever VoiceDataManger.UpdateTask is called. SendChatMessage routes voice messages to
 * GCloudVoiceMgr and text to sendToYiHaoTong, which packs form fields into a SendData and starts
 * uploadRead on a new thread. The upload methods share one recipe: add a JSON serverData field,
 * write each field as a form part, optionally add a file part holding the clip bytes, close with
 * the boundary, then queue the reply's status for mResponse.
 */
using UnityEngine;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using CommonNetwork.Http;
using SDKMiniJSON;
using Object = System.Object;

public class VoiceSendAndDown
{
    /// <summary>
    /// Carries one upload's inputs from the caller to a worker thread or async callback. mArg is
    /// changed by the upload methods, which add a serverData entry, and request is filled only by
    /// HttpUploadFile, for uploadReadCallback to read back.
    /// </summary>
    public class SendData
    {
        public SendData(string url, Dictionary<string, string> arg,string faName,string attch,int toRid, int isVoice, Action<Object> response)
        {
            mUrl = url;
            mArg = arg;
            mFaName = faName;
            mAttch = attch;
            mToRid = toRid;
            mIsVoice = isVoice;
            mResponse = response;
        }
        public string mUrl { get; set; }
        public Dictionary<string, string> mArg { get; set; }
        public string mFaName { get; set; }

        public string mAttch { get; set; }

        public int mToRid { get; set; }

        public int mIsVoice { get; set; }

        public Action<Object> mResponse { get; set; }
        public System.Net.HttpWebRequest request { get; set; }
    }

    /// <summary>
    /// Bundles a download's URL, an optional prepared HttpWebRequest and the callback that receives
    /// the bytes. HttpdownFile needs mRequest set, while the other download methods read only mUrl.
    /// </summary>
    public class DownData
    {
        public DownData(string url, System.Net.HttpWebRequest request, Action<byte[]> data)
        {
            mUrl = url;
            mRequest = request;
            mData = data;
        }
        public string mUrl { get; set; }
        public System.Net.HttpWebRequest mRequest { get; set; }
        public Action<byte[]> mData { get; set; }
    }
    /// <summary>
    /// Each body part opens with "--" plus this value, the body ends with "--" plus it plus "--",
    /// and it is the boundary parameter of every Content-Type set here, which is how the server
    /// splits the parts.
    /// </summary>
    private static String BOUNDARY = "---------------------------123821742118716"; //边界标识
    private static Dictionary<string, string> headers;
    /// <summary>
    /// Built on first read and then shared; it holds only the multipart Content-Type header that
    /// HttpUploadFileByWWW passes to AlltollHttpRequest.
    /// </summary>
    public static Dictionary<String, string> Headers
    {
        get
        {
            if (headers == null)
            {
                headers = new Dictionary<string, string>();
                headers.Add("Content-Type", "multipart/form-data;charset=utf-8;boundary=" + BOUNDARY);
            }
            return headers;
        }
    }

    /// <summary>
    /// Builds the whole multipart body in memory and posts it through AlltollHttpRequest. The reply
    /// text is cast to SimpleJson.JsonObject, so it must be a JSON object. Only the success
    /// callback queues mResponse; the error callback just logs.
    /// </summary>
    private void HttpUploadFileByWWW(Object data)
    {
        SendData sendData = data as SendData;
        var textPart = new StringBuilder();
        StringBuilder builer = new StringBuilder();

        Dictionary<string, string> serverData = new Dictionary<string, string>();
        Int32 time = 0;
        byte[] voicedata;
        PlatformVoiceMgr.getVoiceData(out time, out voicedata);


        // serverData travels as one JSON string field, and the ints become decimal strings by
        // concatenation with an empty string.
        serverData.Add("toName", sendData.mFaName);
        serverData.Add("attach", sendData.mAttch);
        serverData.Add("toRid", sendData.mToRid + string.Empty);
        serverData.Add("sound", time + string.Empty);
        // Dictionary.Add throws if mArg already holds serverData, so a given SendData can be
        // posted only once by these methods.
        sendData.mArg.Add("serverData", SDKMiniJSON.Json.Serialize(serverData));

        // 以文本格式上传参数
        foreach (var p in sendData.mArg)
        {
            textPart.Append("\r\n").Append("--").Append(BOUNDARY).Append("\r\n");
            textPart.Append("Content-Disposition: form-data; name=\"" + p.Key + "\"\r\n\r\n");
            textPart.Append(p.Value);
        }

        #region 上传文件
        if (sendData.mIsVoice > 0)
        {
            textPart.Append("\r\n").Append("--").Append(BOUNDARY).Append("\r\n");
            textPart.Append(string.Format("Content-Disposition:form-data;name=\"file\";filename=\"{0}\"\r\nContent-Type:application/octet-stream\r\n\r\n", "test"));
        }
        #endregion

        // 结束边界
        byte[] fs = Encoding.UTF8.GetBytes(textPart.ToString());
        byte[] footer = Encoding.UTF8.GetBytes("\r\n--" + BOUNDARY + "--\r\n");

        // Body layout is the field parts, then the clip bytes, then the closing boundary. For
        // example, 400 bytes of text parts and a 3000-byte clip put the clip at offset 400 and the
        // footer at offset 3400.
        byte[] body = new byte[fs.Length + voicedata.Length + footer.Length];
        Array.Copy(fs, 0, body, 0, fs.Length);
        Array.Copy(voicedata, 0, body, fs.Length, voicedata.Length);
        Array.Copy(footer, 0, body, fs.Length + voicedata.Length, footer.Length);

        Debugger.Log("==================chars4====="+body.Length);

        AlltollHttpRequest.Request(sendData.mUrl, null, body, Headers, (result) =>
        {
            Debugger.Log("HttpUploadFile===============" + result.text);
            SimpleJson.JsonObject reply = (SimpleJson.JsonObject)SimpleJson.SimpleJson.DeserializeObject(result.text);
            Object status;
            reply.TryGetValue("status", out status);
            // Handed to VoiceDataManger, so mResponse runs when UpdateTask next drains the queue;
            // a reply without a status key passes null.
            VoiceDataManger.AddTask(new VoiceDataManger.QueueTask() { action = sendData.mResponse, data = status });


        }, (result, a, b) => {
            Debugger.Log("HttpUploadFile=======error========" + result);

        });
    }
    /// <summary>
    /// Runs on the thread started by sendToYiHaoTong and posts through WebClient's ConnectAsync.
    /// Because of that thread, getVoiceData reaches the Android implementation off the main thread,
    /// where it attaches to the JVM around its Java calls.
    /// </summary>
    private void uploadRead(System.Object data)
    {
        System.Uri url = null;

        SendData sendData = data as SendData;
        url = new System.Uri(sendData.mUrl);

        WebClient client = new WebClient(url);
        client.Request.Method = "POST";
        client.Request.Referer = url.AbsoluteUri;
        client.Request.ContentType = "multipart/form-data;charset=utf-8;boundary=" + BOUNDARY;


        var textPart = new StringBuilder();
        StringBuilder builer = new StringBuilder();

        Dictionary<string, string> serverData = new Dictionary<string, string>();

        Int32 time = 0;
        byte[] voicedata;
        // Clip bytes are read only for voice messages. Text messages get an empty array, so the
        // copies below still work with length zero.
        if (sendData.mIsVoice >= 1)
        {
            PlatformVoiceMgr.getVoiceData(out time, out voicedata);
        }
        else
        {
            voicedata = new byte[0];
        }
        // Overwrites whatever duration getVoiceData returned, so the sound field always carries
        // GCloudVoiceMgr's value.
        time = GCloudVoiceMgr.Instance.getTime();
        serverData.Add("toName", sendData.mFaName);
        serverData.Add("attach", sendData.mAttch);
        serverData.Add("toRid", sendData.mToRid + string.Empty);
        serverData.Add("sound", time + string.Empty);
        sendData.mArg.Add("serverData", SDKMiniJSON.Json.Serialize(serverData));

        // Each field becomes CRLF, "--" and the boundary, CRLF, a Content-Disposition line naming
        // the field, a blank line, and then the raw value.
        foreach (var p in sendData.mArg)
        {
            
            textPart.Append("\r\n").Append("--").Append(BOUNDARY).Append("\r\n");
            textPart.Append("Content-Disposition: form-data; name=\"" + p.Key + "\"\r\n\r\n");
            textPart.Append(p.Value);
        }

        #region 上传文件
        // The file part header, with a fixed filename, is added only for voice messages, and the
        // clip bytes copied next become that part's content.
        if (sendData.mIsVoice > 0)
        {
            textPart.Append("\r\n").Append("--").Append(BOUNDARY).Append("\r\n");
            textPart.Append(string.Format("Content-Disposition:form-data;name=\"file\";filename=\"{0}\"\r\nContent-Type:application/octet-stream\r\n\r\n", "test"));
        }
        #endregion

        // 结束边界
        byte[] fs = Encoding.UTF8.GetBytes(textPart.ToString());
        byte[] footer = Encoding.UTF8.GetBytes("\r\n--" + BOUNDARY + "--\r\n");
        // Content is allocated to the exact total length, so the three copies below fill it with
        // no gap: text parts, then clip, then closing boundary.
        client.Request.Content = new byte[fs.Length + voicedata.Length + footer.Length];
        Array.Copy(fs, 0, client.Request.Content, 0, fs.Length);
        Array.Copy(voicedata, 0, client.Request.Content, fs.Length, voicedata.Length);
        Array.Copy(footer, 0, client.Request.Content, fs.Length + voicedata.Length, footer.Length);

        // When a response arrives, the callback reads the whole body, parses it as a JSON object
        // and queues its status for mResponse. A body that is not a JSON object leaves dict null,
        // so TryGetValue throws and the catch only logs, as it also does when no response arrives.
        // finally disposes www on every path, including the early return.
        client.ConnectAsync((www) =>
        {
            try
            {
                if (www.Response != null)
                {
                    byte[] downdata = client.Response.ReadContentToEnd();
                    string result = Encoding.UTF8.GetString(downdata);
                    Debugger.Log("HttpUploadFile===============" + result);
                    Dictionary<string, object> dict = SDKMiniJSON.Json.Deserialize(result) as Dictionary<string, object>;
                    object status =  null;
                    dict.TryGetValue("status", out status);
                    VoiceDataManger.AddTask(new VoiceDataManger.QueueTask() { action = sendData.mResponse, data = status });
                    return;
                }
                else
                {
                    Debugger.Log("HttpUploadFile========shibai!!!!!=======");
                }
            }
            catch (Exception e)
            {
                Debugger.LogError(e.Message);
            }
            finally
            {
                www.Dispose();
            }
        });
    }

    /// <summary>
    /// Completes the BeginGetRequestStream started by HttpUploadFile, with the SendData as
    /// AsyncState. It writes the parts straight into the request stream instead of building one
    /// array, then blocks on GetResponse inside this callback.
    /// </summary>
    private void uploadReadCallback(IAsyncResult asynchronousResult)
    {
        System.Net.HttpWebRequest request = null;
        SendData sendData = asynchronousResult.AsyncState as SendData;
        request = sendData.request;

        byte[] footer = Encoding.UTF8.GetBytes("\r\n--" + BOUNDARY + "\r\n");
        byte[] footer1 = Encoding.UTF8.GetBytes("\r\n--" + BOUNDARY + "--\r\n");
        var textPart = new StringBuilder();
        StringBuilder builer = new StringBuilder();

        Dictionary<string, string> serverData = new Dictionary<string, string>();
        Int32 time = 0;
        byte[] voicedata;
        PlatformVoiceMgr.getVoiceData(out time, out voicedata);


        serverData.Add("toName", sendData.mFaName);
        serverData.Add("attach", sendData.mAttch);
        serverData.Add("toRid", sendData.mToRid + string.Empty);
        serverData.Add("sound", time + string.Empty);
        sendData.mArg.Add("serverData", SDKMiniJSON.Json.Serialize(serverData));

        // 以文本格式上传参数
        foreach (var p in sendData.mArg)
        {
            textPart.Append("\r\n").Append("--").Append(BOUNDARY).Append("\r\n");
            textPart.Append("Content-Disposition: form-data; name=\"" + p.Key + "\"\r\n\r\n");
            textPart.Append(p.Value);
        }
        byte[] fs = Encoding.UTF8.GetBytes(textPart.ToString());
        System.IO.Stream requestStream = request.EndGetRequestStream(asynchronousResult);

        requestStream.Write(fs, 0, fs.Length);
        // 上传文件
        if (voicedata != null && voicedata.Length > 0)
        {
            // Here the file part depends on the clip being non-empty rather than on mIsVoice, and
            // the clip bytes follow its header directly.
            builer.Append("\r\n").Append("--").Append(BOUNDARY).Append("\r\n");
            builer.Append(string.Format("Content-Disposition:form-data;name=\"file\";filename=\"{0}\"\r\nContent-Type:application/octet-stream\r\n\r\n", "test"));
            byte[] st = Encoding.UTF8.GetBytes(builer.ToString());
            requestStream.Write(st, 0, st.Length);
            requestStream.Write(voicedata, 0, voicedata.Length);
        }
        // 结束边界
        requestStream.Write(footer1, 0, footer1.Length);
        // The request stream is closed before GetResponse, so the body is complete before the
        // response is read.
        requestStream.Close();

        // 获取响应结果
        System.Net.HttpWebResponse response = request.GetResponse() as System.Net.HttpWebResponse;
        System.IO.Stream myResponseStream = response.GetResponseStream();
        System.IO.StreamReader myStreamReader = new System.IO.StreamReader(myResponseStream, Encoding.UTF8);
        string retString = myStreamReader.ReadToEnd();
        Debugger.Log("HttpUploadFile===============" + retString);
        Dictionary<string, object> dict = SDKMiniJSON.Json.Deserialize(retString) as Dictionary<string, object>;
        object status = null;
        dict.TryGetValue("status", out status);
        // A reply without a status key queues null for mResponse.
        VoiceDataManger.AddTask(new VoiceDataManger.QueueTask() { action = sendData.mResponse, data = status });
        myResponseStream.Close();
        response.Close();
        request.Abort();
    }

    /// <summary>
    /// Prepares a POST with a fresh CookieContainer and redirects allowed, stores it on the
    /// SendData so the callback can reach it, and returns at once; the body is written later in
    /// uploadReadCallback.
    /// </summary>
    private void HttpUploadFile(Object data)
    {
        SendData sendData = data as SendData;
        sendData.request = System.Net.WebRequest.Create(sendData.mUrl) as System.Net.HttpWebRequest;


        System.Net.CookieContainer cookie = new System.Net.CookieContainer();
        sendData.request.CookieContainer = cookie;
        sendData.request.AllowAutoRedirect = true;
        sendData.request.Method = "POST";
        sendData.request.ContentType = "multipart/form-data;charset=utf-8;boundary=" + BOUNDARY;
        sendData.request.BeginGetRequestStream(new AsyncCallback(uploadReadCallback), sendData);
    }

    //发送聊天信息
    public void SendChatMessage(int chanle, string context, string faName, string attch, int isVoice, int toRid, byte[] data, Action<Object> response)
    {
        // Voice messages go through GCloudVoiceMgr: the arguments are stored in its mSendData
        // before UploadRecordedFile starts, and data is not used on this path. Other messages are
        // posted directly.
        if (isVoice>0)
        {
            GCloudVoiceMgr.Instance.mSendData.setData(chanle, context, faName, attch, isVoice, toRid, response);
            GCloudVoiceMgr.Instance.UploadRecordedFile();
            return;
        }

        sendToYiHaoTong(chanle, context, faName, attch, isVoice, toRid, data, response);
    }
    /// <summary>
    /// Builds the form fields for one message and uploads them on a new thread. The target URL
    /// comes from StreamingGameConfig, and response later runs through VoiceDataManger with the
    /// reply's status.
    /// </summary>
    public void sendToYiHaoTong(int chanle, string context, string faName, string attch, int isVoice, int toRid, byte[] data, Action<Object> response)
    {
        Dictionary<string, string> fields = new Dictionary<string, string>();
        fields.Add("appid", PublicConst.Appid + string.Empty);
        // serverId joins the appid, two underscores, the last login zone id from PlayerPrefs, then
        // the current server ip and port separated by single underscores; for appid 7 and zone 2
        // it starts with "7__2_".
        string key = PublicConst.Appid + "__" + PlayerPrefs.GetInt("lastLoginZoneId") + "_" + AccountData.Instance.CurSrvInfo.ServerIp + "_" + AccountData.Instance.CurSrvInfo.ServerPort;
        fields.Add("serverId", key);
        fields.Add("realServerId", "0");
        fields.Add("channel", chanle + string.Empty);
        fields.Add("account", AccountData.Instance.Uid + string.Empty);
        fields.Add("myRoleId", DataMgr.Instance.UserData.RoleID + string.Empty);
        // chatType is 0 when isVoice is 1 or more and 1 otherwise, so isVoice 0 gives 1 and
        // isVoice 2 gives 0.
        int chatype = 1;
        if (isVoice >= 1)
        {
            chatype = 0;
        }
        fields.Add("chatType", chatype + string.Empty);
        fields.Add("chatContent", context + string.Empty);
        fields.Add("isContainLink", "1");
        fields.Add("isContainFace", "1");
        SendData sendData = new SendData(StreamingGameConfig.Instance.GetConfigVaule(StreamingGameConfig.key_yuyin_address), fields, faName, attch, toRid, isVoice, response);
        // One new thread per message runs uploadRead, which reads the clip, builds the body and
        // starts ConnectAsync.
        Thread s1 = new Thread(new ParameterizedThreadStart(uploadRead));
        s1.Start(sendData);
    }
    /// <summary>
    /// Blocks the calling thread on GetResponse of DownData.mRequest, reads the whole body and
    /// queues it for mData through VoiceDataManger.
    /// </summary>
    public static void HttpdownFile(Object data)
    {
        DownData downData = data as DownData;
        System.Net.HttpWebResponse response = downData.mRequest.GetResponse() as System.Net.HttpWebResponse;
        Stream myResponseStream = response.GetResponseStream();
        List<byte> reData = new List<byte>();
        //分1k接收流
        byte[] getFileData = new byte[1024];
        // Reads in 1024-byte chunks until Read returns 0, and Take(len) keeps only the bytes each
        // read filled. For example, a 2500-byte body read in full chunks arrives as 1024, 1024 and
        // 452.
        int len = myResponseStream.Read(getFileData, 0, getFileData.Length);
        while (len > 0)
        {
            reData.AddRange(getFileData.Take(len));
            len = myResponseStream.Read(getFileData, 0, getFileData.Length);
        }
        myResponseStream.Close();
        response.Close();
        downData.mRequest.Abort();
        VoiceDataManger.AddDownTask(new VoiceDataManger.QueueDownTask() { action = downData.mData, data = reData.ToArray() });

    }

    /// <summary>
    /// Fetches mUrl with a plain request through AlltollHttpRequest and queues result.bytes for
    /// mData; no error callback is passed.
    /// </summary>
    public static void downVoiceFileByWWW(Object data)
    {
        DownData downData = data as DownData;
        AlltollHttpRequest.Request(downData.mUrl, null, null, null, (result) =>
        {
            VoiceDataManger.AddDownTask(new VoiceDataManger.QueueDownTask() { action = downData.mData, data = result.bytes });
        }, null);
    }
    /// <summary>
    /// Downloads mUrl with a GET through WebClient's ConnectAsync. When a response arrives, the
    /// full body is queued for mData; a missing response or an exception only logs, and mData is
    /// not called. www is disposed in every case.
    /// </summary>
    private static void downVoiceFileBydll(System.Object data)
    {
        DownData downData = data as DownData;
        System.Uri url = new System.Uri(downData.mUrl);

        WebClient client = new WebClient(url);
        client.Request.Method = "GET";
        client.Request.Referer = url.AbsoluteUri;
        
        client.ConnectAsync((www) =>
        {
            try
            {
                if (www.Response != null)
                {
                    byte[] downdata = client.Response.ReadContentToEnd();
                    Debugger.Log("downVoiceFileBydll=====ok==========");
                    VoiceDataManger.AddDownTask(new VoiceDataManger.QueueDownTask() { action = downData.mData, data = downdata });
                }
                else
                {
                    Debugger.Log("downVoiceFileBydll========shibai!!!!!=======");
                }
            }
            catch (Exception e)
            {
                Debugger.LogError(e.Message);
            }
            finally
            {
                www.Dispose();
            }
        });
    }
    /// <summary>
    /// Logs the key and asks GCloudVoiceMgr to download it into the fixed file name below;
    /// GCloudVoiceMgr handles completion.
    /// </summary>
    public static void downVoiceFile(string key,Action<byte[]> onDownloaded)
    {
        Debugger.Log("downVoiceFile-----------------------" + key);
        GCloudVoiceMgr.Instance.DownloadRecordedFile(key, "yuyinxia.wav");
    }
}
