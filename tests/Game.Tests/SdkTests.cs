/*
 * Catches the JSON report that SdkController writes to the Unity log and checks its fields. The
 * constructor resets the world and the user data, fills in a known role, and only then calls Init.
 * OnLog keeps the text after the report prefix, and each test parses that text with Report after
 * one SDK call. The device tests call the three DeviceHelper parsers directly, with no logging
 * involved.
 */
using System;
using System.Text.Json;
using SDK;
using UnityEngine;
using Xunit;

public class SdkTests : IDisposable
{
    /// <summary>
    /// Text of the latest report only; each matching log line overwrites it, and it stays null
    /// until one arrives.
    /// </summary>
    string mReport;

    public SdkTests()
    {
        TestWorld.Fresh();
        // The handler is attached before Init so that logs from Init are caught too.
        // UnityHost.LogMessage is static, so Dispose must detach it, or later tests would write
        // into this instance.
        UnityHost.LogMessage += OnLog;
        // Clearing first keeps role data set by earlier tests out of the reports.
        DataMgr.Instance.Clear();
        UserDatas user = DataMgr.Instance.UserData;
        user.RoleID = "77";
        user.Name = "Hero";
        user.ServerName = "S1";
        user.CreateTime = "1700";
        // Type 3 expects exactly these values back: level 12 as the string "12", diamonds 300 as
        // moneyNum and server 5.
        user.SetAttribute(UserDatas.NotiFyStatus.LEVEL, 12, false);
        user.SetAttribute(UserDatas.NotiFyStatus.DIAMOND, 300, false);
        user.SetAttribute(UserDatas.NotiFyStatus.ServerID, 5, false);
        SdkController.Instance.Init();
    }

    public void Dispose()
    {
        UnityHost.LogMessage -= OnLog;
    }

    void OnLog(LogType type, string text)
    {
        if (text.StartsWith("SDKExtraGameData... "))
        {
            // For example, "SDKExtraGameData... {\"dataType\":3}" leaves "{\"dataType\":3}".
            mReport = text.Substring("SDKExtraGameData... ".Length);
        }
    }

    JsonElement Report()
    {
        return JsonDocument.Parse(mReport).RootElement;
    }

    // The report takes the role's data; types 1, 2, 98 and 99 override some of it.
    [Theory]
    [InlineData(3, "", "", "77", "Hero", "12", 300, null)]
    [InlineData(1, "", "", "null", "null", "1", 0, null)]
    [InlineData(2, "Neo", "88", "88", "Neo", "1", 0, null)]
    [InlineData(98, "on", "", "77", "Hero", "12", 300, "on")]
    [InlineData(99, "open", "", "77", "Hero", "12", 300, "open")]
    public void ReportOverridesByType(int type, string name, string rid, string roleId, string roleName, string level, int money, string extend)
    {
        SdkController.Instance.SubmitGameData(type, name, rid);

        JsonElement report = Report();
        Assert.Equal(type, report.GetProperty("dataType").GetInt32());
        Assert.Equal(roleId, report.GetProperty("roleID").GetString());
        Assert.Equal(roleName, report.GetProperty("roleName").GetString());
        Assert.Equal(level, report.GetProperty("roleLevel").GetString());
        Assert.Equal(money, report.GetProperty("moneyNum").GetInt32());
        Assert.Equal(5, report.GetProperty("serverID").GetInt32());
        Assert.Equal("S1", report.GetProperty("serverName").GetString());
        Assert.Equal(extend, report.GetProperty("extend").GetString());
    }

    // A purchase report carries the order paid last, its price cut to whole units.
    [Fact]
    public void PurchaseReportTakesThePayOrder()
    {
        SdkController.Instance.pay(new SDKPayParams { productId = "p6", productName = "Gems", price = 6.99f, orderID = "42" });

        SdkController.Instance.SubmitGameData(10, string.Empty, string.Empty);

        JsonElement report = Report();
        Assert.Equal("77", report.GetProperty("roleID").GetString());
        // A price of 6.99 must come out as 6, so it is cut, not rounded.
        Assert.Equal(6, report.GetProperty("moneyNum").GetInt32());
        Assert.Equal("p6", report.GetProperty("productId").GetString());
        Assert.Equal("Gems", report.GetProperty("productName").GetString());
    }

    // Keys missing from the device text become "default" or 0, in all three records.
    [Theory]
    [InlineData("connector")]
    [InlineData("role")]
    [InlineData("area")]
    public void DeviceInfoDefaultsMissingKeys(string record)
    {
        // Only mac, channelId and imei are given, so every other field has to fall back to its
        // default.
        string json = "{\"mac\":\"aa:bb\",\"channelId\":3,\"imei\":\"860\"}";
        pomelo.connector.PlayerDeviceInfo info = record == "connector" ? DeviceHelper.parseDeviceInfo(json)
            : record == "role" ? DeviceHelper.parseDeviceInfoR(json) : DeviceHelper.parseDeviceInfoP(json);

        Assert.Equal("aa:bb", info.mac);
        Assert.Equal(3, info.channelId);
        Assert.Equal("860", info.imei);
        Assert.Equal(0, info.osType);
        Assert.Equal("default", info.deviceType);
        Assert.Equal("default", info.osversion);
        Assert.Equal("default", info.idfa);
        Assert.Equal("default", info.idfv);
        Assert.Equal("default", info.deviceModel);
        Assert.Equal("default", info.adid);
    }

    // Text that is not JSON gives no record.
    [Fact]
    public void DeviceInfoOfNoJsonIsNull()
    {
        // Bad text must give null here; an exception would fail the test.
        Assert.Null(DeviceHelper.parseDeviceInfo("not json"));
    }
}
