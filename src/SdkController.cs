/*
 * A MonoBehaviour singleton that fronts SDKWrapper for the game. It forwards login, pay, share and
 * query calls. In test Android builds it reads channel, app, version and platform ids from the
 * streaming config instead of the SDK. It also builds the game-data report sent to the SDK and
 * handles the Escape (back) key. pay stores its parameters in PayParams, which SubmitGameData
 * reads for purchase reports, so pay must come before such a report.
 */
using System;
using UnityEngine;

using SDK;
using Assets.Scripts.Setting;
using Assets.Scripts.Game;
using Debuger;

public class SdkController : MonoBehaviour
{
  public SdkController()
  {
    // The constructor records every instance it builds, including the one AddComponent makes
    // inside Instance.
    _instance = this;
  }

  private static SdkController _instance = null;

  public SDKPayParams PayParams { get; set; }

  // Use this for initialization
  void Start()
  {
  }

  // Update is called once per frame
  void Update()
  {
    // When the SDK supports back, Escape closes an open popup first, then the current UI, and
    // exits only when no UI is open. Without that support, Escape exits directly.
    if (Input.GetKeyUp(KeyCode.Escape))
    {
      if (SDKWrapper.Instance.IsSupportBack())
      {
        if (!PopupBox.Instance.IsShow)
        {
          NewUGui ui = NewUGuiManger.Instance.GetNowUi();
          if (ui == null)
          {
            ExitGame();
          }
          else
          {
            NewUGuiManger.Instance.CloseNowUi();
          }
        }
        else
        {
          PopupBox.Instance.close();
        }
      }
      else
      {
        ExitGame();
      }
    }
  }

  public void ExitGame()
  {
    // The exit report is sent only while a battle instance exists, with empty name and role id.
    if (TianyuBattle.Instance != null)
    {
      Instance.SubmitGameData(SDKExtraGameData.TYPE_EXIT_GAME, string.Empty, string.Empty);
    }

    // The SDK's own exit is used when supported; otherwise a localized confirm popup appears,
    // where confirming quits the application and cancelling does nothing.
    if (SDKWrapper.Instance.IsSupportExit())
    {
       SDKWrapper.Instance.SDKExit();
    }
    else
    {
       PopupBox.Instance.ShowConfirmAlert(string.Format("<size=22><color=white>{0}</color></size>", ConfigMgr.Instance.GameCfg.GetTextByKey(GameConfig.Type.LocalText, "EXIT_GAME"))
        , () => { Application.Quit(); }
       , () => { return; }, TextAnchor.MiddleCenter, string.Empty, string.Empty);
    }
  
  }

  public static SdkController Instance
  {
    get
    {
      if (_instance == null)
      {
        // An existing object named "sdkController" is reused, and a new component is added to it
        // either way. A newly created object is kept across scene loads.
        GameObject sdkObject = GameObject.Find("sdkController");
        if (sdkObject == null)
        {
          sdkObject = new GameObject("sdkController");
          GameObject.DontDestroyOnLoad(sdkObject);
        }
        _instance = sdkObject.AddComponent<SdkController>();
      }
      return _instance;
    }
  }

  public void Init()
  {
    InitSdk();
  }

  public int GetChannleID()
  {
    int nChannelID = 0;
    if(ProjectSetting.IsTestAndroid)
    {
      // In test Android builds the value comes from the streaming config, and int.Parse throws if
      // that text is not a number.
      nChannelID =  int.Parse(StreamingGameConfig.Instance.GetConfigVaule(StreamingGameConfig.key_channel));
    }else
    {
      nChannelID = SDKWrapper.Instance.GetChannelID();
    }
    return nChannelID;
  }

  public int GetChildChannleID()
  {
    return SDKWrapper.Instance.GetChildChannelID();
  }

  public string GetMac()
  {
    return PlatformMgr.PluginGetUUID();
  }

  public string GetAccount()
  {
    return AccountData.Instance.Account;
  }

  public int GetOSType()
  {
    return 6;
  }

  public void UpdateVersion(int updateType, string updateUrl)
  {
    SDKWrapper.Instance.UpdateVersion(updateType, updateUrl);
  }

  public int GetAppID()
  {
    int nAppID  = 0;
    if(ProjectSetting.IsTestAndroid)
    {
      // Same test-build rule as GetChannleID, here for the app id that VersionController compares
      // against.
      nAppID =   int.Parse(StreamingGameConfig.Instance.GetConfigVaule(StreamingGameConfig.key_appid));
    }else
    {
      nAppID = SDKWrapper.Instance.GetAppID();   
    }
   
    return nAppID;
  }

  public int GetYhtVersion()
  {
    int nVersion  = 0;
    if(ProjectSetting.IsTestAndroid)
    {
      nVersion =   int.Parse(StreamingGameConfig.Instance.GetConfigVaule(StreamingGameConfig.key_yhtVersion));
    }else
    {
      nVersion = SDKWrapper.Instance.GetYhtVersion();   
    }
   
    return nVersion;
  }

  public int GetPlatform()
  {
    int nPlat  = 0;
    if(ProjectSetting.IsTestAndroid)
    {
      nPlat =   int.Parse(StreamingGameConfig.Instance.GetConfigVaule(StreamingGameConfig.key_platform));
    }else
    {
      nPlat = SDKWrapper.Instance.GetPlatform();   
    }
    // The platform id is logged whichever source supplied it.
    Debugger.Log("--sdk controller Platform=" + nPlat);
    return nPlat;
  }

  public int GetDefualtShareUrl()
  {
    return SDKWrapper.Instance.GetDefualtShareUrl();
  }

  public void ShowSystemPopup(string message, string title, string cancelText, string confirmText)
  {
     PopupBox.Instance.ShowAlert(message, () =>
     {
	   }, TextAnchor.MiddleCenter, cancelText);
  }

  private void InitSdk()
  {
    SDKWrapper.Instance.Init();
    Debugger.Log("sdkcontroller init");
    // SDK init runs before getDevice, whose body is empty.
    getDevice();
  }

  public void Login()
  {
    SDKWrapper.Instance.Login();
  }

  public void SwitchAccount()
  {
    SDKWrapper.Instance.SwitchAccount();
  }

  public void SubmitGameData(int dataType, string name, string rid)
  {
    SDKExtraGameData gamedata = new SDKExtraGameData();
    gamedata.dataType = dataType;
    // The defaults come from the current user data: level, diamond count and server id are read as
    // ints with 0 as fallback, and roleLevelUpTime is always "-1".
    if (DataMgr.Instance.UserData != null)
    {
      gamedata.roleID = DataMgr.Instance.UserData.RoleID;
      gamedata.roleLevel = DataMgr.Instance.UserData.TryToGetIntAttribute(UserDatas.NotiFyStatus.LEVEL, 0).ToString();
      gamedata.roleName = DataMgr.Instance.UserData.Name;
      gamedata.moneyNum = DataMgr.Instance.UserData.TryToGetIntAttribute(UserDatas.NotiFyStatus.DIAMOND, 0);
      gamedata.serverID = DataMgr.Instance.UserData.TryToGetIntAttribute(UserDatas.NotiFyStatus.ServerID, 0);
      gamedata.serverName = DataMgr.Instance.UserData.ServerName;
      gamedata.roleCreateTime = DataMgr.Instance.UserData.CreateTime;
      gamedata.roleLevelUpTime = "-1";
    }
    else
    {
      gamedata.roleID = "0";
      gamedata.roleLevel = "0";
      gamedata.roleName = "null";
      gamedata.moneyNum = 0;
      gamedata.serverID = 0;
      gamedata.serverName = "null";
      gamedata.roleCreateTime = "-1";
      gamedata.roleLevelUpTime = "-1";
    }

    // Type-specific values then override the defaults. Create-role uses the passed name and rid at
    // level 1, select-server clears the role fields, and the other and open types put name into
    // extend.
    if (dataType == SDKExtraGameData.TYPE_CREATE_ROLE)
    {
      gamedata.roleID = rid;
      gamedata.roleName = name;
      gamedata.roleLevel = "1";
      gamedata.moneyNum = 0;
    } 
    else if (dataType == SDKExtraGameData.TYPE_SELECT_SERVER)
    {
      gamedata.roleID = "null";
      gamedata.roleLevel = "1";
      gamedata.roleName = "null";
      gamedata.moneyNum = 0;
    }
    else if (dataType == SDKExtraGameData.TYPE_PURECHASE)
    {
      gamedata.roleID = DataMgr.Instance.UserData.RoleID;
      // The int cast drops any fractional part of the price, e.g. 6.5 becomes 6.
      gamedata.moneyNum = (int)PayParams.price;
      gamedata.productId = PayParams.productId;
      gamedata.productName = PayParams.productName;
    }
    else if(dataType == SDKExtraGameData.TYPE_OTHER)
    {
      gamedata.extend = name;
    }
    else if(dataType == SDKExtraGameData.TYPE_ISOPENBUT)
    {
      gamedata.extend = name;
    }

    SDKWrapper.Instance.SubmitGameData(gamedata);
  }

  public void PlatformSharing(int platform, string conten, string label, string imagePath,string url)
  {
    // Only label, content and url reach ShareNew.
    SDKWrapper.Instance.ShareNew(label, conten,url);
  }

  public void pay(SDKPayParams data)
  {
    // PayParams is stored before paying so a later purchase report can read the product data.
    PayParams = data;
    SDKWrapper.Instance.Pay(data);
  }

  public void getDevice()
  {
  }
  public void CallURL(string url,string str)
  {
    // The second argument is the address that gets opened.
    Application.OpenURL(str);
  }

  public void SessionOpen()
  {
    SDKWrapper.Instance.SessionOpen();
  }

  public void SetBrightness(int value)
  {
    SDKWrapper.Instance.SetBrightness(value);
  }

  public string GetApnsID()
  {
    return SDKWrapper.Instance.GetApnsID();
  }

  public void FinishTrasanctionId(string tid)
  {
    SDKWrapper.Instance.FinishTrasanctionId(tid);
  }
}
