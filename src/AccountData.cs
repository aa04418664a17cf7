/*
 * Keeps the signed-in account's session data in one shared instance, created on first access to
 * Instance. Account and Sign log every value they receive. For a null or whitespace-only value
 * they also log the caller's file, line and method, then store the value anyway, so blank
 * credentials can be traced. The remaining properties are plain stores that other code reads and
 * writes.
 */
using UnityEngine;
using System.Diagnostics;

public class AccountData
{
    #region 角色信息

    public class SrvRoleInfo
    {
        public int RoleId { get; set; }
        public string Name { get; set; }
        public byte Pro { get; set; }
        public int Level { get; set; }

    }

    #endregion
    private string username = null;

    public string Account
    {
        get
        {
            return username;
        }
        set
        {
            UnityEngine.Debug.Log("set account:" + value);
            // Trim makes a value of only spaces count as blank too. Frame 0 is this setter, so
            // frame 1 names the code that made the assignment.
            if (value == null || value.Trim().Length == 0)
            {
                try
                {
                    var stackTrace = new StackTrace(true);
                    var callFile = stackTrace.GetFrame(1).GetFileName();
                    var callLines = stackTrace.GetFrame(1).GetFileLineNumber();
                    var callMethod = stackTrace.GetFrame(1).GetMethod().Name;
                    UnityEngine.Debug.Log(callFile + "---" + callLines + "---" + callMethod);
                }
                catch (System.Exception errors)
                {
                    // Any failure while reading the stack is logged rather than thrown, so the
                    // assignment below still happens.
                    UnityEngine.Debug.LogError(errors);
                }
            }
            // The value is kept even when blank; the check above only reports it.
            username = value;
        }
    }

    public string Password { get; set; }

    public int Uid { get; set; }

    private string token = null;

    private static AccountData mInstance = null;
    public static AccountData Instance
    {
        get
        {
            // Created lazily on the first read; every later read returns the same object.
            if (mInstance == null)
            {
                mInstance = new AccountData();
            }
            return mInstance;
        }
    }

    public string Sign
    {
        get
        {
            return token;
        }
        set
        {
            UnityEngine.Debug.Log("set sign:" + value);
            // Same caller tracing as Account, applied to the sign value.
            if (value == null || value.Trim().Length == 0)
            {
                try
                {
                    var stackTrace = new StackTrace(true);
                    var callFile = stackTrace.GetFrame(1).GetFileName();
                    var callLines = stackTrace.GetFrame(1).GetFileLineNumber();
                    var callMethod = stackTrace.GetFrame(1).GetMethod().Name;
                    UnityEngine.Debug.Log(callFile + "---" + callLines + "---" + callMethod);
                }
                catch (System.Exception errors)
                {
                    UnityEngine.Debug.LogError(errors);
                }
            }
            token = value;
        }
    }

    public ulong TimeStamp { get; set; }

    public string RefreshToken { get; set; }

    public string RechargeToken { get; set; }

    public string CheckCode { get; set; }

    public string SdkExpansion { get; set; }

    public string SdkVersion { get; set; }

    public string GameServerIp { get; set; }

    public int GameServerPort { get; set; }

    //-1,表示账号要移动服务器 0表示账号没有登陆 1：表示登陆验证成功但没有登陆进入 2表示已登陆进入
    public int isLogin { get; set; }

    public ServerInfo CurSrvInfo { get; set; }

}
