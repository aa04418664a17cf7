/*
 * Connects the game to a platform login and payment SDK. SDKCallback is one component on a
 * persistent object named "(sdk_callback)", and its public methods each take a string message and
 * pass the parsed result on to DeviceData, LoginController, Lua functions or the server recharge
 * handler. SDKPayParams and SDKExtraGameData are serialized to JSON before being sent outward, and
 * SDKLoginResult carries parsed login data. SDKInterfaceAndroid implements SDKInterface by calling
 * the named Java method on the current Android activity; it logs any exception and returns the
 * type's default value instead.
 */
using UnityEngine;
using SDKMiniJSON;
using Pomelo.DotNetClient;
using TianyuNewNetClient;
using System;
using System.Collections.Generic;
using device.data;

namespace SDK
{		
	class SDKCallback : MonoBehaviour
	{
		private SDKLoginResult mSDKLoginResult;
		private static SDKCallback _instance;
		
		public static SDKCallback Instance {
			get {
				// Creates the instance lazily. An existing "(sdk_callback)" object is reused;
				// otherwise a new one is created and kept across scene loads. In both cases a new
				// SDKCallback component is added to the object.
				if (_instance == null) {
					GameObject go = GameObject.Find ("(sdk_callback)");
					if (go == null) {
						go = new GameObject ("(sdk_callback)");
						GameObject.DontDestroyOnLoad (go);
					}
					_instance = go.AddComponent<SDKCallback> ();
				}
				return _instance;
			}
		}
		
		public void Init() {
		}
		
		public void OnInitSuc (string jsonData)
		{	
			DeviceData.Instance.Parsing (jsonData);
		}
		
		public void OnUpdateSuc ()
		{
			UpdateUI.Instance.InitMPQ();
		}

		public SDKAuthSucHandler OnAuthSuccess = null;
		public SDKLogoutHandler OnLogout = null;

		/// <summary>
		/// Parses the login message and either finishes login at once or, for an account switch,
		/// keeps the result so that SDKReLogin can deliver it.
		/// </summary>
		public void OnAuthSuc (string jsonData)
		{
			Debugger.Log("OnAuthSuc:");
			Debugger.Log(jsonData);
			var result = parseAuthResult(jsonData);
			if(result.isSwitchAccount){
				mSDKLoginResult = result;
				// With no battle instance, the switched account is applied immediately. During a
				// battle, the login controller moves to AutoSwitchAccount and mSDKLoginResult
				// waits for a later SDKReLogin call.
				if(TianyuBattle.Instance == null){
					SDKReLogin();
				}else{
					LoginController.Instance.ChangeState(LoginController.State.AutoSwitchAccount);
					LuaFuncBind.ChangeAccount();
					LoginController.isChangeAccount = false;
				}
			}else{
				LoginController.Instance.LoginSuccessCB(result);
			}
		}


		/// <summary>
		/// Delivers the pending switched-account login, if there is one, and then resets the login
		/// state to None in every case.
		/// </summary>
		public void SDKReLogin(){
			if(mSDKLoginResult != null){
				LoginController.Instance.LoginSuccessCB (mSDKLoginResult);
			    // Cleared after delivery so that a second call does not log in again with the same
			    // result.
			    mSDKLoginResult = null;
			}			
			LoginController.Instance.ChangeState(LoginController.State.None);
		}
		
		public void OnSDKSwitchAccount(){
			LuaFuncBind.ChangeAccount();
		}
		
		public void OnSDKLogout(){
			if(OnLogout != null){
				OnLogout ();
			}
		}

		/// <summary>
		/// Reports a finished purchase to the game server. Pay details come from the PayParams
		/// stored in SdkController; only when those are null are they rebuilt from the message's
		/// extraPayData object. If neither source gives details, the payment is logged as failed
		/// and dropped.
		/// </summary>
		public void OnPay(string js){

			UnityEngine.Debug.Log("OnPay Callback:"+js);
				
			object obj = Json.Deserialize (js);
			System.Collections.Generic.Dictionary<string, object> dicMap = null;
			if (obj != null) {
				dicMap = obj as System.Collections.Generic.Dictionary<string, object>;

				SDKPayParams sdkPay = SdkController.Instance.PayParams;
				// Stored parameters take priority: extraPayData is read only when nothing is
				// stored.
				if( sdkPay == null && dicMap.ContainsKey("extraPayData")){
					var extraMap = dicMap["extraPayData"] as System.Collections.Generic.Dictionary<string, object>;
					if(extraMap != null){
						sdkPay = new SDKPayParams();
						object orderId = string.Empty;
						object priceValue = "0";
						object roleId = string.Empty;
						object serverId = string.Empty;
						
						extraMap.TryGetValue("orderId",out orderId);
						extraMap.TryGetValue("price",out priceValue);
						extraMap.TryGetValue("roleId",out roleId);
						extraMap.TryGetValue("serverId",out serverId);
						sdkPay.orderID = orderId.ToString();
						sdkPay.price = float.Parse(priceValue.ToString());
						sdkPay.roleId = roleId.ToString();
						sdkPay.serverId = serverId.ToString();
					}
				}

				if( sdkPay == null){
					UnityEngine.Debug.LogError("last pay data is null. pay failed.");
					return;
				}

				int transactionId = 0;
				// transactionId stays 0 for an empty or non-numeric order id, so "1024" gives 1024
				// and "A1024" gives 0.
				if(sdkPay != null && sdkPay.orderID != null && sdkPay.orderID.Trim().Length > 0)
				{
					int.TryParse(sdkPay.orderID, out transactionId);
				}

				int gameid = PublicConst.Appid;
				// Rounds the price to whole units, so 30.4 becomes 30.
				int price = Mathf.RoundToInt(sdkPay.price);
				string username = PlayerPrefs.GetString("QZLRaccount");
				string roleid =  sdkPay.roleId;
				int channelid = SDKWrapper.Instance.GetChannelID();
				// serverId must be an integer string, or int.Parse throws.
				int serverid = int.Parse( sdkPay.serverId);
				string mac = DeviceData.Instance.GetInfo("mac");
				// Read without a key check, so a message without transactionReceipt throws
				// KeyNotFoundException.
				string receipt = dicMap["transactionReceipt"].ToString();
				int payChannel = 0;
				if(dicMap.ContainsKey("payChannel")){
					payChannel = int.Parse(dicMap["payChannel"].ToString());
				}
				TianyuNetManage.Instance.NetClient.GameSocket.rechargeHandler.onReChargeRequest(
					transactionId,
					gameid,
					price,
					username,
					roleid,
					channelid,
					serverid,
					mac,
					receipt,
					payChannel,
					delegate(PomeloException ex, pomelo.area.OnReChargeResponse re) {
						// On an error, only the exception is logged. On success, the
						// first-recharge Lua UI is refreshed and the server's transaction id goes
						// to SdkController to be finished.
						if(ex != null){
							Debugger.LogError(ex.Message + "\n" + ex.StackTrace);
						}else{
							luaFunction.Instance.doLuaFunction("updateFirstRechargeUi");
							Debugger.Log("on onReChargeRequest id=" + re.s2c_transaction );
							SdkController.Instance.FinishTrasanctionId(re.s2c_transaction);
						}
					},
					null);
				
				Debugger.Log("onReChargeRequest" + transactionId + gameid + price +username +roleid + channelid + serverid +mac);
			} else {
				Debugger.Log ("wo le cao");	
			}
		}
		
		public void OnAppSchemeCallback (string scheme)
		{
			luaFunction.Instance.doLuaFunction ("openUIByScheme", scheme);
		}
		
		public void OnSDKCallback (string msg)
		{
			OnShareResult (msg);
		}

		public void OnRecordStart (string msg)
		{
			Debugger.Log("OnRecordStart:" + msg);
		}
		
		public void OnRecordStop (string msg)
		{
			Debugger.Log("OnRecordStop:" + msg);
		}
		
		/// <summary>
		/// Parses the message as an UpdateVersionMessage XML document, and the result only decides
		/// whether a success line is logged.
		/// </summary>
		public void CheckUpdateComplete (string msg)
		{
			Debugger.Log("CheckUpdateComplete" + msg);
			var vermsg = HttpMsgUtils.ParseXmlString<UpdateVersionMessage> (msg);
			if( vermsg != null){
				Debugger.Log("check update ok");
			}
		}

		/// <summary>
		/// Expects a JSON object with a result key and passes that text to the Lua function
		/// iosToUnity as both of its arguments.
		/// </summary>
		public void OnShareResult(string result){
			Debugger.Log("sharing result ok " + result);

			object obj = Json.Deserialize (result);
			if (obj != null){
				System.Collections.Generic.Dictionary<string, object> jsObj = obj as System.Collections.Generic.Dictionary<string, object>;
				string status = jsObj["result"].ToString();

				luaFunction.Instance.doLuaFunction("iosToUnity",status,status);
			}
		}
		
		/// <summary>
		/// Requires the keys status, username, sign and time; channel_username, switchAccount and
		/// isLogin are optional, and isLogin defaults to 0. Returns null when the JSON deserializes
		/// to null.
		/// </summary>
		private SDKLoginResult parseAuthResult (string js)
		{
			object obj = Json.Deserialize (js);
			if (obj != null) {
				var map = obj as System.Collections.Generic.Dictionary<string, object>;
				SDKLoginResult ret = new SDKLoginResult ();
				ret.status = map ["status"].ToString ();
				// Convert.ToInt32 accepts the deserialized number or a numeric string, and values
				// outside the int range throw OverflowException.
				ret.username = Convert.ToInt32(map ["username"]);
				ret.channelUsername = ret.channelUsername;
				if (map.ContainsKey ("channel_username")) {
					ret.channelUsername = map ["channel_username"].ToString ();
				}
				if (map.ContainsKey ("switchAccount")) {
				    // bool.Parse on the text form accepts JSON true, or "true" in any letter case.
				    // When the key is absent, isSwitchAccount stays false.
				    ret.isSwitchAccount = bool.Parse(map ["switchAccount"].ToString ());
				}
				if (map.ContainsKey ("isLogin")) {
				    ret.isLogin = int.Parse(map ["isLogin"].ToString ());
				} else {
				    ret.isLogin = 0;
				}
				ret.sign = map ["sign"].ToString ();
				ret.time = map ["time"].ToString ();
				ret.status = map ["status"].ToString ();
				return ret;
			}
			return null;
		}
	}



	/// <summary>
	/// Holds purchase parameters. Pay sends them out as JSON, and OnPay later reads orderID, price,
	/// roleId and serverId back when it reports to the server.
	/// </summary>
	public class SDKPayParams
	{
		public string productId {get;set;}
		public string productName {get;set;}
		public string productDesc {get;set;}
		public float price {get;set;}
		public int buyNum {get;set;}
		public int coinNum {get;set;}
		public string serverId {get;set;}
		public string serverName {get;set;}
		public string roleId {get;set;}
		public string roleName {get;set;}
		public int roleLevel {get;set;}
		public string vip {get;set;}
		public string orderID {get;set;}
		
		public string extension {get;set;}
		
		/// <summary>
		/// Serializes to a flat JSON object whose keys are the property names, and null strings
		/// stay in the map as JSON nulls.
		/// </summary>
		public string toJSON ()
		{
			SDKPayParams param = this;
			System.Collections.Generic.Dictionary<string,object> map = new System.Collections.Generic.Dictionary<string, object> ();
			map.Add ("productId", param.productId);
			map.Add ("productName", param.productName);
			map.Add ("productDesc", param.productDesc);
			map.Add ("price", param.price);
			map.Add ("buyNum", param.buyNum);
			map.Add ("coinNum", param.coinNum);
			map.Add ("serverId", param.serverId);
			map.Add ("serverName", param.serverName);
			map.Add ("roleId", param.roleId);
			map.Add ("roleName", param.roleName);
			map.Add ("roleLevel", param.roleLevel);
			map.Add ("vip", param.vip);
			map.Add ("orderID", param.orderID);
			map.Add ("extension", param.orderID);
			return Json.Serialize (map);
		}
	}
	



	/// <summary>
	/// Holds game-event data for the SDK. dataType takes one of the TYPE_ constants, for example
	/// TYPE_LEVEL_UP (4) for a level change.
	/// </summary>
	public class SDKExtraGameData
	{
		
		public const int TYPE_SELECT_SERVER = 1;
		public const int TYPE_CREATE_ROLE = 2;
		public const int TYPE_ENTER_GAME = 3;
		public const int TYPE_LEVEL_UP = 4;
		public const int TYPE_EXIT_GAME = 5;
		public const int TYPE_INSTALL_START = 6;
		public const int TYPE_INSTALL_FINISH = 7;
		public const int TYPE_LOAD_START = 8;
		public const int TYPE_LOAD_FINISH = 9;
		public const int TYPE_PURECHASE = 10;
		public const int TYPE_ISOPENBUT = 98;
		
		public const int TYPE_OTHER = 99;
		
		public int dataType {get;set;}
		public string roleID {get;set;} 
		public string roleName {get;set;}
		public string roleLevel {get;set;}
		public int serverID {get;set;}
		public string serverName {get;set;}
		
		//user purchasing
		public int moneyNum {get;set;}
		
		//user create
		public string roleCreateTime {get;set;}	
		public string roleLevelUpTime {get;set;}
		
		public string productId {get;set;}
		public string productName {get;set;}
		
		
		public string extend {get;set;} 

		/// <summary>
		/// Serializes every field into a flat JSON object and logs the text before returning it.
		/// </summary>
		public string toJSON()
		{
			SDKExtraGameData param = this;
			System.Collections.Generic.Dictionary<string,object> map = new System.Collections.Generic.Dictionary<string, object> ();
			
			map.Add ("dataType", param.dataType);
			map.Add ("roleID", param.roleID);
			map.Add ("roleName", param.roleName);
			map.Add ("roleLevel", param.roleLevel);
			map.Add ("serverID", param.serverID);
			map.Add ("serverName", param.serverName);
			
			map.Add ("moneyNum", param.moneyNum);
			
			map.Add ("roleCreateTime", param.roleCreateTime);
			map.Add ("roleLevelUpTime", param.roleLevelUpTime);
			
			map.Add ("productId", param.productId);
			map.Add ("productName", param.productName);
			
			map.Add ("extend", param.extend);
			
			string result = Json.Serialize (map);
			Debugger.Log("SDKExtraGameData... " + result);
			return result;
		}

	}

	public class SDKLoginResult
	{
		public int loginType { get; set; }
		public bool isSwitchAccount { get; set; }
		public int username { get; set; }
		public string channelUsername { get; set; }
		public string sign{ get; set; }
		public string time { get; set; }
		public string status {get;set;}
		public int isLogin {get; set;}
	}
	
	class SDKInterfaceAndroid : SDKInterface
	{
		AndroidJavaObject jo;
		/// <summary>
		/// Reads UnityPlayer.currentActivity once. The using block frees only the class handle, and
		/// jo is kept for every later call.
		/// </summary>
		public SDKInterfaceAndroid ()
		{
			using (AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
				jo = jc.GetStatic<AndroidJavaObject> ("currentActivity");
			}
		}
		
		/// <summary>
		/// Calls a Java method that returns T. Any exception is logged and default(T) is returned,
		/// so a failure appears as 0, false or null rather than as an error.
		/// </summary>
		private T SDKCall<T> (string method, params System.Object[] param)
		{
			try {
				return jo.Call<T> (method, param);
			} catch (Exception ex) {
				Debugger.LogException(ex);
			}
			return default(T);
		}
		
		private void SDKCall (string method, params System.Object[] param)
		{
			try {
				jo.Call (method, param);
			} catch (Exception ex) {
				Debugger.LogException(ex);
			}
		}
		
		public void UpdateVersion (int updateType, string updateUrl)
		{
			SDKCall ("updateVersion", updateType, updateUrl);
		}

		public void InitSDK ()
		{
			SDKCall ("initSDK");
		}
		
		public int GetChannelID ()
		{
			return SDKCall<int> ("getChannelID");
		}

		public int  GetChildChannelId()
		{	
			return SDKCall<int> ("getChildChannelID");
		}
		
		public int GetAppID ()
		{
			// Test Android builds take the app id from the streaming config instead of from the
			// activity, and that value must be an integer string.
			if(Assets.Scripts.Setting.ProjectSetting.IsTestAndroid){
				return int.Parse(StreamingGameConfig.Instance.GetConfigVaule(StreamingGameConfig.key_appid));
			}
			return SDKCall<int> ("getAppId");
		}

		public int GetYhtVersion ()
		{
			return SDKCall<int> ("getGameVersion");
		}

		public int GetPlatform ()
		{
			return SDKCall<int> ("getPlatform");
		}

		public int GetDefualtShareUrl ()
		{
			return SDKCall<int> ("getDefaultShareURL");
		}

		public string GetSDKParams(string key)
		{
			return SDKCall<string>("getSDKParams", key);
		}

		public void Login ()
		{
			SDKCall ("login");
		}

		public void ShareNew (string title, string conten, string url)
		{
			SDKCall ("share", title, conten, url);
		}

		public void SwitchAccount ()
		{
			SDKCall ("switchAccount");
		}

		public void Logout ()
		{
			SDKCall ("logout");
		}

		public void ShowUserCenter ()
		{
			SDKCall ("showUserCenter");
		}

		public void SubmitGameData (SDKExtraGameData data)
		{
			SDKCall ("submitGameData", data.toJSON ());
		}

		public void SDKExit ()
		{
			SDKCall ("sdkExit");
		}

		public bool IsSupportExit ()
		{
			return SDKCall<bool> ("isSupportExit");
		}
		
		public bool IsSupportBack ()
		{
			return SDKCall<bool> ("isSupportBack");
		}
		
		public bool IsSupportLogout ()
		{
			return SDKCall<bool> ("isSupportLogout");
		}
		
		public bool IsSupportUserCenter ()
		{
			return SDKCall<bool> ("isSupportUserCenter");
		}

		public void Pay (SDKPayParams data)
		{
			SDKCall ("pay", data.toJSON ());
		}
	

		public void SessionOpen ()
		{
		}

		
		public void SetBrightness (int value)
		{
			SDKCall ("setBrightness", value);
		}

		public void ShowSystemPopup (string message, string title, string cancelText, string confirmText)
		{
		}

		public string GetApnsID ()
		{
			return "0";
		}

		public void StartRecord ()
		{
		}
		
		public void StopRecord ()
		{
		}

		public string GetIMEI ()
		{
			return SDKCall<string>("getIMEI");
		}

		public string GetIDFA ()
		{
			return string.Empty;
		}

		public string GetIDFV ()
		{
			return string.Empty;
		}
		
		public string GetADID ()
		{
			return SDKCall<string>("getADID");
		}

		public string GetDeviceStr ()
		{
			return SDKCall<string>("getDeviceStr");
		}

		public void FinishTrasanctionId(string tid)
		{

		}
	}
}
