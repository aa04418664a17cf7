/*
 * Turns JSON text of device details into one of three device-info records, and each record is
 * filled field by field in the same way. Each parser deserializes with the Json helper, treats the
 * top value as a string-keyed dictionary and copies ten keys. Text keys fall back to "default"
 * when absent, and the two integer keys, channelId and osType, fall back to 0. Input that
 * deserializes to null yields null instead of a record. The three methods differ only in the
 * record type they build: two come from the connector namespace and one from the area namespace.
 */
using UnityEngine;
using pomelo.player;
using pomelo.area;
using pomelo.connector;
using SDKMiniJSON;

public class DeviceHelper {
	public DeviceHelper () {
	}

	/// <summary>
	/// Builds a connector PlayerDeviceInfo. For example, {"mac":"aa"} yields mac "aa", "default" in
	/// every other text field and 0 in both integers. The top value must be a JSON object: for an
	/// array, map is null and the first ContainsKey call throws instead of returning null.
	/// </summary>
	static public pomelo.connector.PlayerDeviceInfo parseDeviceInfo(string js) {
		object obj = Json.Deserialize(js);
		if (obj != null) {
			var map = obj as System.Collections.Generic.Dictionary<string, object>;
			pomelo.connector.PlayerDeviceInfo ret = new pomelo.connector.PlayerDeviceInfo ();
			if(map.ContainsKey("mac")){
				// Each present value is stored through ToString, so a JSON number or boolean
				// arrives as its text form, and a key that is present with JSON null throws here.
				ret.mac = map["mac"].ToString();
			}else{
				ret.mac = "default";
			}

			if(map.ContainsKey("channelId")){
				// The value is round-tripped through text, so the JSON number 12 becomes "12" and
				// parses to 12. A fractional 1.5 or a non-numeric string makes int.Parse throw
				// FormatException.
				ret.channelId = int.Parse(map["channelId"].ToString());
			}else{
				ret.channelId = 0;
			}

			if(map.ContainsKey("osType")){
				ret.osType = int.Parse(map["osType"].ToString());
			}else{
				ret.osType = 0;
			}

			if(map.ContainsKey("deviceType")){
				ret.deviceType = map["deviceType"].ToString();
			}else{
				ret.deviceType = "default";
			}

			if(map.ContainsKey("osversion")){
				ret.osversion = map["osversion"].ToString();
			}else{
				ret.osversion = "default";
			}
			if(map.ContainsKey("idfa")){
				ret.idfa = map["idfa"].ToString();
			}else{
				ret.idfa = "default";
			}
			if(map.ContainsKey("idfv")){
				ret.idfv = map["idfv"].ToString();
			}else{
				ret.idfv = "default";
			}
			
			if(map.ContainsKey("imei")){
				ret.imei = map["imei"].ToString();
			}else{
				ret.imei = "default";
			}

			if(map.ContainsKey("deviceModel")){
				ret.deviceModel = map["deviceModel"].ToString();
			}else{
				ret.deviceModel = "default";
			}

			if(map.ContainsKey("adid")){
				ret.adid = map["adid"].ToString();
			}else{
				ret.adid = "default";
			}
			return ret;
		}
		return null;
	}


	/// <summary>
	/// Uses the same keys, defaults and parsing rules as parseDeviceInfo but fills a connector
	/// PlayerDeviceInfoR, so a change to the key list belongs in all three parsers.
	/// </summary>
	static public pomelo.connector.PlayerDeviceInfoR parseDeviceInfoR(string js) {
		object obj = Json.Deserialize(js);
		if (obj != null) {
			var map = obj as System.Collections.Generic.Dictionary<string, object>;
			pomelo.connector.PlayerDeviceInfoR ret = new pomelo.connector.PlayerDeviceInfoR ();
			if(map.ContainsKey("mac")){
				ret.mac = map["mac"].ToString();
			}else{
				ret.mac = "default";
			}
			
			if(map.ContainsKey("channelId")){
				ret.channelId = int.Parse(map["channelId"].ToString());
			}else{
				ret.channelId = 0;
			}
			
			if(map.ContainsKey("osType")){
				ret.osType = int.Parse(map["osType"].ToString());
			}else{
				ret.osType = 0;
			}
			
			if(map.ContainsKey("deviceType")){
				ret.deviceType = map["deviceType"].ToString();
			}else{
				ret.deviceType = "default";
			}
			
			if(map.ContainsKey("osversion")){
				ret.osversion = map["osversion"].ToString();
			}else{
				ret.osversion = "default";
			}
			if(map.ContainsKey("idfa")){
				ret.idfa = map["idfa"].ToString();
			}else{
				ret.idfa = "default";
			}
			if(map.ContainsKey("idfv")){
				ret.idfv = map["idfv"].ToString();
			}else{
				ret.idfv = "default";
			}
			
			if(map.ContainsKey("imei")){
				ret.imei = map["imei"].ToString();
			}else{
				ret.imei = "default";
			}
			
			if(map.ContainsKey("deviceModel")){
				ret.deviceModel = map["deviceModel"].ToString();
			}else{
				ret.deviceModel = "default";
			}
			
			if(map.ContainsKey("adid")){
				ret.adid = map["adid"].ToString();
			}else{
				ret.adid = "default";
			}
			return ret;
		}
		return null;
	}

	/// <summary>
	/// Uses the same mapping once more and produces the area-namespace PlayerDeviceInfoP record.
	/// </summary>
	static public pomelo.area.PlayerDeviceInfoP parseDeviceInfoP(string js) {
		object obj = Json.Deserialize(js);
		if (obj != null) {
			var map = obj as System.Collections.Generic.Dictionary<string, object>;
			pomelo.area.PlayerDeviceInfoP ret = new pomelo.area.PlayerDeviceInfoP ();
			if(map.ContainsKey("mac")){
				ret.mac = map["mac"].ToString();
			}else{
				ret.mac = "default";
			}
			
			if(map.ContainsKey("channelId")){
				ret.channelId = int.Parse(map["channelId"].ToString());
			}else{
				ret.channelId = 0;
			}
			
			if(map.ContainsKey("osType")){
				ret.osType = int.Parse(map["osType"].ToString());
			}else{
				ret.osType = 0;
			}
			
			if(map.ContainsKey("deviceType")){
				ret.deviceType = map["deviceType"].ToString();
			}else{
				ret.deviceType = "default";
			}
			
			if(map.ContainsKey("osversion")){
				ret.osversion = map["osversion"].ToString();
			}else{
				ret.osversion = "default";
			}
			if(map.ContainsKey("idfa")){
				ret.idfa = map["idfa"].ToString();
			}else{
				ret.idfa = "default";
			}
			if(map.ContainsKey("idfv")){
				ret.idfv = map["idfv"].ToString();
			}else{
				ret.idfv = "default";
			}
			
			if(map.ContainsKey("imei")){
				ret.imei = map["imei"].ToString();
			}else{
				ret.imei = "default";
			}
			
			if(map.ContainsKey("deviceModel")){
				ret.deviceModel = map["deviceModel"].ToString();
			}else{
				ret.deviceModel = "default";
			}
			
			if(map.ContainsKey("adid")){
				ret.adid = map["adid"].ToString();
			}else{
				ret.adid = "default";
			}
			return ret;
		}
		return null;
	}


}
