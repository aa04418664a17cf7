/*
 * Builds and sends the account requests used during login. Register, login, server list and
 * activation-code checks go out as HTTP form posts built from a string dictionary. Each post
 * attaches a temporary HttpRequest component to the global game object and destroys that component
 * once the reply callback has run. Entering a server, random names, role creation and player
 * binding go through the network client's login handler instead. Chat messages go out either as an
 * uploaded voice recording or as JSON text, with a copy of the text posted to a URL read from the
 * streaming game config.
 */
using UnityEngine;
using System.Collections.Generic;
using Pomelo.DotNetClient;
using pomelo.connector;
using device.data;
using System;

public class LoginData
{
    // 官网
    public const string OfficialUrl = "official.example/common";

    /// <summary>
    /// Backing store for LoginUrl. Both URLs start empty until assigned, and each post uses
    /// whichever value is current at call time.
    /// </summary>
    string mGameCenterUrl = string.Empty;
    string mUserCenterUrl = string.Empty;

    public VoiceSendAndDown sendAndDown = new VoiceSendAndDown();

    public string LoginUrl
    {
        get
        {
            return mGameCenterUrl;
        }
        set
        {
            mGameCenterUrl = value;
        }
    }

    public string UserCenterUrl
    {
        get
        {
            return mUserCenterUrl;
        }
        set
        {
            mUserCenterUrl = value;
        }
    }
    /// <summary>
    /// Posts a registration to UserCenterUrl. Numbers are sent as decimal strings, and the child
    /// channel comes from SdkController rather than from a parameter. response may be null.
    /// </summary>
    public void GetRegisterData(string account, string password, int appid, int channel, int ostype, int logintype, string mac, HttpRequest.Response response)
    {
        int type = (int)proto.platform.RequestType.REGISTER;
        Dictionary<string, string> parameters = new Dictionary<string, string>();

        parameters.Add("type", type + string.Empty);
        parameters.Add("username", account);
        parameters.Add("appid", appid + string.Empty);
        parameters.Add("channel", channel + string.Empty);  //主渠道
        parameters.Add("childrenChannel", SdkController.Instance.GetChildChannleID() + string.Empty);
        parameters.Add("ostype", ostype + string.Empty);
        parameters.Add("logintype", logintype + string.Empty);
        parameters.Add("mac", mac);
        parameters.Add("clientUA", PlatformMgr.GetUserAgent());
        // password must not be null, because its Length is read. An empty password leaves the
        // field out; a non-empty one is RSA-encrypted with the default key before it is added.
        if (password.Length > 0) //渠道登录类型（0表示无验证，1表示通过相应SDK验证，以下是游戏内部账户体系）
        {
            string encryptedPassword = Pomelo.DotNetClient.HttpMsgUtils.GetRSAStringWithDefaultKey(password);

            parameters.Add("password", encryptedPassword);
        }

        // The callback calls response first and then destroys the component, so each call creates
        // and removes its own HttpRequest.
        HttpRequest httpRequest = GameGlobal.Instance.gameObject.AddComponent<HttpRequest>();
        httpRequest.RequestPost(UserCenterUrl, parameters, type, (result) =>
        {
            if (response != null)
            {
                response(result);
            }

            httpRequest.Destroy();
        });
    }
    /// <summary>
    /// Sends the login form to UserCenterUrl. It has the same fields as registration plus version,
    /// and expansion and sdkversion are added only when non-empty. None of the string arguments may
    /// be null, since their Length is read.
    /// </summary>
    public void GetLoginData(string account, string password, int appid, int channel, int ostype, int logintype, int version, string mac, string sdkExpansion, string sdkVersion, HttpRequest.Response response)
    {
        int type = (int)proto.platform.RequestType.LOGIN;

        // Fills the shared device data and hands it to the login handler before the HTTP login is
        // posted.
        initDeviceInfo(appid, channel, version);

        Dictionary<string, string> parameters = new Dictionary<string, string>();

        parameters.Add("type", type + string.Empty);
        parameters.Add("username", account);
        parameters.Add("appid", appid + string.Empty);
        parameters.Add("channel", channel + string.Empty);  //主渠道
        parameters.Add("childrenChannel", SdkController.Instance.GetChildChannleID() + string.Empty);
        parameters.Add("ostype", ostype + string.Empty);
        parameters.Add("logintype", logintype + string.Empty);
        parameters.Add("version", version + string.Empty);
        parameters.Add("mac", mac);
        parameters.Add("clientUA", PlatformMgr.GetUserAgent());

        if (password.Length > 0) //渠道登录类型（0表示无验证，1表示通过相应SDK验证，以下是游戏内部账户体系）
        {
            string encryptedPassword = Pomelo.DotNetClient.HttpMsgUtils.GetRSAStringWithDefaultKey(password);
            parameters.Add("password", encryptedPassword);
        }

        if (sdkExpansion.Length > 0)
        {
            parameters.Add("expansion", sdkExpansion);
        }

        if (sdkVersion.Length > 0)
        {
            parameters.Add("sdkversion", sdkVersion);
        }


        HttpRequest httpRequest = GameGlobal.Instance.gameObject.AddComponent<HttpRequest>();
        httpRequest.RequestPost(UserCenterUrl, parameters, type, (result) =>
        {
            if (response != null)
            {
                response(result);
            }

            httpRequest.Destroy();
        });
    }
    /// <summary>
    /// Requests the server list from LoginUrl under the same LOGIN request type as login. Channel,
    /// OS type and device id come from PublicConst and PlatformMgr. Time and token come from
    /// AccountData.Instance, so they must already hold values when this is called.
    /// </summary>
    public void GetSvrListData(string account, int appid, int version, HttpRequest.Response response)
    {
        int type = (int)proto.platform.RequestType.LOGIN;
        Dictionary<string, string> parameters = new Dictionary<string, string>();

        parameters.Add("type", type + string.Empty);
        parameters.Add("username", account);
        parameters.Add("appid", appid + string.Empty);
        parameters.Add("channel", PublicConst.Channel + string.Empty);  //主渠道
        parameters.Add("childrenChannel", SdkController.Instance.GetChildChannleID() + string.Empty);
        parameters.Add("version", version + string.Empty);
        parameters.Add("mac", PlatformMgr.PluginGetUUID());
        parameters.Add("ostype", PublicConst.OSType + string.Empty);
        parameters.Add("apnsID", SdkController.Instance.GetApnsID());
        parameters.Add("time", AccountData.Instance.TimeStamp.ToString());
        parameters.Add("token", AccountData.Instance.Sign);
        parameters.Add("clientUA", PlatformMgr.GetUserAgent());

        HttpRequest httpRequest = GameGlobal.Instance.gameObject.AddComponent<HttpRequest>();
        httpRequest.RequestPost(LoginUrl, parameters, type, (result) =>
        {
            if (response != null)
            {
                response(result);
            }

            httpRequest.Destroy();
        });
    }


    /// <summary>
    /// Posts a chat line to the URL stored under a config key. It includes the area and server ids
    /// saved in PlayerPrefs, where GetInt yields 0 for a key never saved, and the current role from
    /// DataMgr.UserData. The post uses request type 0, the reply is discarded, and only the
    /// component cleanup runs.
    /// </summary>
    public void SendChat(int chanle,string context)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>();

        parameters.Add("areaId", PlayerPrefs.GetInt("lastLoginZoneId") + string.Empty);
        parameters.Add("appid", PublicConst.Appid + string.Empty);
        parameters.Add("serverId", PlayerPrefs.GetInt("lastLoginServerId") + string.Empty);
        parameters.Add("roleName", DataMgr.Instance.UserData.Name + string.Empty);
        parameters.Add("roleId", DataMgr.Instance.UserData.RoleID + string.Empty);
        parameters.Add("personLv", DataMgr.Instance.UserData.Level + string.Empty);
        parameters.Add("vipLv", DataMgr.Instance.UserData.Vip + string.Empty);
        parameters.Add("talkType", chanle + string.Empty);
        parameters.Add("talkTxt", context + string.Empty);

        DateTime noew = DateTime.Now;
        string time = string.Format("{0}-{1}-{2} {3}-{4}-{5}", noew.Year, noew.Month, noew.Day, noew.Hour, noew.Minute, noew.Second);

        parameters.Add("ipAddr", string.Empty);
        parameters.Add("macAddr", PlatformMgr.PluginGetUUID() + string.Empty);

        string url = StreamingGameConfig.Instance.GetConfigVaule("yuyinjiankong");

        HttpRequest httpRequest = GameGlobal.Instance.gameObject.AddComponent<HttpRequest>();
        httpRequest.RequestPost(url, parameters, 0, (result) =>
        {
            httpRequest.Destroy();
        });
    }

    /// <summary>
    /// 聊天消息
    /// </summary>
    public void SendChatMessage(int chanle, string context,string faName,string attch, int isVoice,int toRid,int time, Action<object> response)
    {
        // Any positive isVoice takes the voice path: the message fields and response are stored in
        // the voice manager's send data, then the recorded file is uploaded. Nothing is posted
        // from here on this path.
        if (isVoice > 0)
        {
            GCloudVoiceMgr.Instance.mSendData.setData(chanle, context, faName, attch, isVoice, toRid, response);
            GCloudVoiceMgr.Instance.UploadRecordedFile();
        }
        else
        {
            // Text path: the fields are packed as a JSON object, with sound carrying the time
            // argument. The same text is reported through SendChat before the JSON goes to
            // PlatformVoiceMgr.
            Dictionary<string, object> sendData = new Dictionary<string, object>();
            sendData.Add("scope", chanle);
            sendData.Add("content", context);
            sendData.Add("toName", faName);
            sendData.Add("attach", attch);
            sendData.Add("toRid", toRid);
            sendData.Add("sound", time);

            string s = SDKMiniJSON.Json.Serialize(sendData);
            SendChat(chanle, context);
            PlatformVoiceMgr.sendMessage(s);
        }
    }


    /// <summary>
    /// Posts an activation code check to LoginUrl under the ExchangeActivationCode request type.
    /// The arguments are logged before the request is built.
    /// </summary>
    public void GetActivationCodeVerify(string account, int appid, int channel, string activation, HttpRequest.Response response)
    {
        Debugger.Log(string.Format("Requet GetActivationCodeVerify account={0} appid={1} channel={2} activation={3}", account, appid, channel, activation));

        int type = (int)proto.platform.RequestType.ExchangeActivationCode;
        Dictionary<string, string> parameters = new Dictionary<string, string>();

        parameters.Add("type", type + string.Empty);
        parameters.Add("username", account);
        parameters.Add("appid", appid + string.Empty);
        parameters.Add("channel", channel + string.Empty);  //主渠道
        parameters.Add("childrenChannel", SdkController.Instance.GetChildChannleID() + string.Empty);
        parameters.Add("activation", activation);

        HttpRequest httpRequest = GameGlobal.Instance.gameObject.AddComponent<HttpRequest>();
        httpRequest.RequestPost(LoginUrl, parameters, type, (result) =>
        {
            if (response != null)
            {
                response(result);
            }

            httpRequest.Destroy();
        });
    }

    /// <summary>
    /// Writes appid, channel, child channel and version as strings into the shared DeviceData, with
    /// userSource fixed to "0". It then points the login handler's device at that same object and
    /// logs it as JSON.
    /// </summary>
    public void initDeviceInfo(int appid, int channel,int version)
    {

        device.data.DeviceData.Instance.SetInfo("userSource", "0");
        device.data.DeviceData.Instance.SetInfo("appid", appid+"");
        device.data.DeviceData.Instance.SetInfo("channel", channel+"");
        device.data.DeviceData.Instance.SetInfo("childChannel", SdkController.Instance.GetChildChannleID() + "");
        device.data.DeviceData.Instance.SetInfo("version", version+"");

        TianyuNetManage.Instance.NetClient.LoginHandler.device = device.data.DeviceData.Instance.device;
        Debugger.Log("DeviceInfo="+SDKMiniJSON.Json.Serialize(device.data.DeviceData.Instance.device));
    }

    /// <summary>
    /// Asks the login handler to enter a game server, with channel and OS type from PublicConst and
    /// device info parsed from the SDK device string. action runs only for a non-null reply. The
    /// return value is the handler's LastEntryResponse as read when Request_EntryServer returns,
    /// not a value taken inside the callbacks.
    /// </summary>
    public EntryResponse GetEntryServerData(string account, string sign, ulong time, int logicSvrId, string ip, int port, string mac, string clientUA, int isLogin, Action<EntryResponse> action, Action<pomelo.gate.QueryEntryResponse> action2, Action<Pomelo.DotNetClient.PomeloException> erroraction)
    {
        PlayerDeviceInfo deviceInfo = DeviceHelper.parseDeviceInfo(SDK.SDKWrapper.Instance.GetDeviceStr());
        TianyuNetManage.Instance.NetClient.LoginHandler.Request_EntryServer(account, sign, time, logicSvrId, ip, port, mac, clientUA, isLogin, PublicConst.Channel, PublicConst.OSType, SdkController.Instance.GetChildChannleID(), deviceInfo, msg =>
        {
            if (action != null && msg != null)
            {
                action(msg);
            }
        }, msg1 =>
        {
            // A non-null gate reply has its public host and port, cast to int, stored in
            // AccountData.Instance before action2 sees it. A null reply still reaches action2 as
            // null, so action2 must not be null.
            if (msg1 != null)
            {
                AccountData.Instance.GameServerIp = msg1.s2c_pubHost;
                AccountData.Instance.GameServerPort = (int)msg1.s2c_port;
                action2(msg1);
            }
            else {
                action2(null);
            }
        }, erroraction);


        return TianyuNetManage.Instance.NetClient.LoginHandler.LastEntryResponse;
    }

    /// <summary>
    /// action runs only for a non-null reply. The return value is LastRandomName as read right
    /// after the request call.
    /// </summary>
    public GetRandomNameResponse GetRandomNameData(int sex, Action<GetRandomNameResponse> action, Action<Pomelo.DotNetClient.PomeloException> erroraction)
    {
		TianyuNetManage.Instance.NetClient.LoginHandler.Request_RandomName(sex, msg =>
        {
            if (action != null && msg != null)
            {
                action(msg);
            }
        }, erroraction);
        return TianyuNetManage.Instance.NetClient.LoginHandler.LastRandomName;
    }

    /// <summary>
    /// Device info here is parsed with parseDeviceInfoR into a PlayerDeviceInfoR, unlike the
    /// PlayerDeviceInfo used for entry and binding.
    /// </summary>
    public CreatePlayerResponse GetCreateRoleData(int weaponid, int sex, string name,int touID,List<CreatePlayerAvatarInfoNew> c2s_avatar_list,int c2_head_id , Action<CreatePlayerResponse> action, Action<Pomelo.DotNetClient.PomeloException> erroraction)
    {
        PlayerDeviceInfoR deviceInfo = DeviceHelper.parseDeviceInfoR(SDK.SDKWrapper.Instance.GetDeviceStr());
        TianyuNetManage.Instance.NetClient.LoginHandler.Request_CreateRole(weaponid, sex, name, touID,c2s_avatar_list,c2_head_id, deviceInfo, msg =>
        {
            if (action != null && msg != null)
            {
                action(msg);
            }
        }, erroraction);
        return TianyuNetManage.Instance.NetClient.LoginHandler.LastCreateRole;
    }

    public BindPlayerResponse GetBindPlayerData(string playerId, Action<BindPlayerResponse> action, Action<Pomelo.DotNetClient.PomeloException> erroraction)
    {
        PlayerDeviceInfo deviceInfo = DeviceHelper.parseDeviceInfo(SDK.SDKWrapper.Instance.GetDeviceStr());

        // int.Parse throws before any request is sent if playerId is null, is not a plain integer
        // string, or lies outside the int range.
        TianyuNetManage.Instance.NetClient.LoginHandler.Request_BindPlayer(int.Parse(playerId), deviceInfo,  msg =>
        {
            if (action != null && msg != null)
            {
                action(msg);
            }
        }, erroraction);
        return TianyuNetManage.Instance.NetClient.LoginHandler.LastBindPlayer;
    }

}
