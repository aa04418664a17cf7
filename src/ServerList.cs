/*
 * Parses a '|'-separated server list string into ServerInfo records, each a ','-separated field
 * line, and groups them into zones. RefreshSrvList refills the flat list and the recommended list,
 * then AddZoneList buckets servers by ZoneIndex. Bucket keys are 0-based positions in ascending
 * ZoneIndex order, not ZoneId values, and each bucket is sorted by ServerSort. The lookup methods
 * search these buckets, and GetLastLoginServer finds the last used server from PlayerPrefs.
 */
using UnityEngine;
using LitJson;
using Debuger;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ServerList
{
    public List<ServerInfo> mServerList{ get; private set; }

    /// <summary>
    /// Keys run 0 to n-1 over the distinct ZoneIndex values; mZoneIdList holds the same 0 to n-1.
    /// </summary>
    public Dictionary<int, List<ServerInfo>> mZoneList { get; private set; }
    public List<int> mZoneIdList { get; private set; }
    public List<ServerInfo> mRecomSrvList{ get; private set; }
    public int mServerCount{ get; private set; }
    /// <summary>
    /// Set only by the two-string constructor; otherwise both stay 0.
    /// </summary>
    public int mDefaultServer{ get; private set; }
    public int mAppointServer{ get; private set; }
    public List<ServerInfo> malreadyServerList { get; private set; }

    public ServerList()
    {
        mServerList = new List<ServerInfo>();
        mRecomSrvList = new List<ServerInfo>();
        malreadyServerList = new List<ServerInfo>();
        mZoneList = new Dictionary<int, List<ServerInfo>>();
        mZoneIdList = new List<int>();

    }

    public ServerList(string listStr)
        : this()
    {
        RefreshSrvList(listStr);

    }

    public ServerList(string listStr, string position)
        : this(listStr)
    {
        // Reads the first two comma fields, e.g. "3,7" gives default 3 and appoint 7; int.Parse
        // throws on non-numeric input, and a single field throws on the missing second one.
        if (position != null && position != string.Empty)
        {
            string[] arrayPosition = position.Split(',');
            mDefaultServer = int.Parse(arrayPosition[0]);
            mAppointServer = int.Parse(arrayPosition[1]);
        }
    }

    public void RefreshSrvList(string listStr)
    {
        mServerList.Clear();
        mZoneList.Clear();
        mZoneIdList.Clear();
        mRecomSrvList.Clear();
        Debug.Log("listStr=========="+listStr);

        // Empty segments, such as one after a trailing '|', are skipped; a server is also added to
        // mRecomSrvList when isRecommend is 1.
        string[] serverArray = listStr.Split('|');
        for (int i = 0; i < serverArray.Length; i++)
        {
            if (!string.IsNullOrEmpty(serverArray[i]))
            {
                ServerInfo info = new ServerInfo(serverArray[i]);
                mServerList.Add(info);

                if (info.isRecommend == 1)
                {
                    mRecomSrvList.Add(info);
                }

            }
        }
        mServerCount = mServerList.Count;
        AddZoneList();
    }

    /// <summary>
    /// Puts null entries first, then orders by ascending ServerSort.
    /// </summary>
    static int SortServerInfo(ServerInfo a, ServerInfo b)
    {
        if (a == null)
        {
            if (b == null)
            {
                return 0;
            }

            return -1;
        }
        else if (b == null)
        {
            return 1;
        }
        return a.ServerSort.CompareTo(b.ServerSort);
    }

    //排序函数
    static int SortZone(ServerInfo a, ServerInfo b)
    {
        // Orders by ascending ZoneIndex; equal indexes compare as 0.
        if (a.ZoneIndex < b.ZoneIndex)
        {
            return -1;
        }
        return a.ZoneIndex > b.ZoneIndex ? 1 : 0;
    }

    public void AddZoneList()
    {
        // Needs mZoneList and mZoneIdList to be empty, as RefreshSrvList leaves them, because
        // Dictionary.Add throws on an existing key. For example, ZoneIndex values 5,2,5,9 give
        // heads 2,5,9, so bucket 0 holds the ZoneIndex-2 server, bucket 1 the two ZoneIndex-5
        // servers and bucket 2 the ZoneIndex-9 server.
        List<ServerInfo> zoneHeads = mServerList;
        // Keeps one server per distinct ZoneIndex, so zoneHeads has one representative per zone.
        // The comparer compares only ZoneIndex.
        zoneHeads = zoneHeads.Distinct(new List_User_DistinctBy_userId()).ToList();
        zoneHeads.Sort(SortZone);

        for (int i = 0; i < zoneHeads.Count; i++)
        {
            mZoneList.Add(i, new List<ServerInfo>());
            mZoneIdList.Add(i);
        }

        // Each server lands in exactly one bucket, since the heads have distinct ZoneIndex values.
        for (int i = 0; i < zoneHeads.Count; i++)
        {
            for (int j2 = 0; j2 < mServerList.Count; j2++)
            {
                if (zoneHeads[i].ZoneIndex==mServerList[j2].ZoneIndex)
                {
                    mZoneList[i].Add(mServerList[j2]);
                }
                
            }
        }

        for (int i = 0; i < zoneHeads.Count; i++)
        {
            mZoneList[i].Sort(SortServerInfo);
        }
        Debug.Log("ok");
    }


    public class List_User_DistinctBy_userId : IEqualityComparer<ServerInfo>
    {
        public List_User_DistinctBy_userId()
        {

        }

        /// <summary>
        /// Two servers count as equal when their ZoneIndex matches; all other fields are ignored.
        /// </summary>
        public bool Equals(ServerInfo x, ServerInfo y)
        {
            if (x.ZoneIndex == y.ZoneIndex)
            {

                return true;
            }
            else {
                return false;
            }
        }
        /// <summary>
        /// Every server gets the same hash, so Distinct decides duplicates by Equals alone.
        /// </summary>
        public int GetHashCode(ServerInfo obj)
        {
            return 0;
        }
    }
    /// <summary>
    /// Linear scan over all buckets in key order, returning the first server matching both ZoneId
    /// and ServerId, or null; it relies on the keys being 0 to n-1.
    /// </summary>
    public ServerInfo GetServerById(int zoneId, int serverId)
    {
        for (int i = 0; i < mZoneList.Count; i++)
        {
            List<ServerInfo> zoneServers = mZoneList[i];
            for (int j = 0; j < zoneServers.Count; j++)
            {
                if (zoneServers[j].ZoneId == zoneId && zoneServers[j].ServerId == serverId)
                {
                    return zoneServers[j];
                }
            }
        }
        return null;
    }


    public List<ServerInfo> GetServerListByZoneId(int zoneId)
    {

        // The key looked up is the bucket position assigned in AddZoneList.
        if (mZoneList.ContainsKey(zoneId))
        {
            return mZoneList[zoneId];
        }
        return null;
    }


    public List<ServerInfo> GetServerListByZoneIndex(int index)
    {
        // Since mZoneIdList[index] equals index, an in-range index returns that bucket; anything
        // else returns null.
        if (index >= 0 && index < mZoneIdList.Count)
        {
            int zoneId = mZoneIdList[index];
            return GetServerListByZoneId(zoneId);
        }
        return null;
    }

    public ServerInfo GetLastLoginServer()
    {
        ServerInfo lastSrv = null;

        // The zone and server ids come from PlayerPrefs ints, which read 0 when unset; the result
        // is null when no bucketed server matches them.
        string lastAccount = PlayerPrefs.GetString("lastLoginAccount");
        if (lastAccount != null)
        {
            int zondId = PlayerPrefs.GetInt("lastLoginZoneId");
            int serverId = PlayerPrefs.GetInt("lastLoginServerId");

            lastSrv = GetServerById(zondId, serverId);
        }
        return lastSrv;
    }

    public ServerInfo GetRecomServerOne()
    {
        ServerInfo serverInfo = null;
        // Returns the first recommended server in list order, or null when there is none.
        if (mRecomSrvList.Count > 0)
        {
            serverInfo = mRecomSrvList[0];
        }
        return serverInfo;
    }

}

public class ServerInfo
{
    //服务器运行状态
    public enum SrvState
    {
        kSvrStateInvalid = -1,   //无效状态 
        kSvrStateMaintain = 0, //维护
        kSvrStateSmooth = 1,   //流畅
        kSvrStateCrowd = 2,   //火爆
        kSvrStateHot = 3,   //新服
        kSvrStateMax = 4, //最大状态数
    }

    public enum SrvType
    {
        kSvrTypeInvalid = -1, //无效类型
        kSvrTypeNormal = 0, //正常
        kSvrTypeNew = 1,  //新服
        kSvrTypeRecommend = 2,  //推荐服
        kSvrTypeMax = 3,  //最大
    }

    /// <summary>
    /// Reads fields 0 to 10 and 15, plus 17 and 18 when present, so a line with fewer than 16
    /// fields throws. Null or empty input leaves every property at its default.
    /// </summary>
    public ServerInfo(string info)
    {
        if (info == string.Empty||info==null)
            return;
        string[] arrInfo = info.Split(',');

        // The first four fields and the state log and fall back to 0 on bad numbers; fields 5, 7,
        // 9, 10 and 15 use int.Parse and throw instead.
        ZoneId = getParse("ZoneId",arrInfo[0]);
        IconId = getParse("IconId",arrInfo[1]);
        ServerId = getParse("ServerId",arrInfo[2]);
        LogicId = getParse("LogicId",arrInfo[3]);
        int iconState=0;
        bool bsucc= int.TryParse(arrInfo[4],out iconState);
        if (bsucc)
        {
            ServerState=iconState;
        }
        else {
            ServerState = 0;
        }
        ServerType = int.Parse(arrInfo[5]);
        ServerName = arrInfo[6];
        // IsPublic is true only when field 7 equals 1.
        IsPublic = int.Parse(arrInfo[7]) == 1 ? true : false;
        ServerIp = arrInfo[8];
        ServerPort = int.Parse(arrInfo[9]);
        ServerSort = int.Parse(arrInfo[10]);
        isRecommend = int.Parse(arrInfo[15]);

        // The zone name is read only when there are more than 17 fields, and the index only when
        // there are more than 18; otherwise the server falls into zone index 0 under the name "no".
        if (arrInfo.Length > 17)
        {
            ZoneName = arrInfo[17];
            int iZoneIndex = 0;
            // E.g. 19 fields with "4" last gives ZoneIndex 4, while exactly 18 fields keep field
            // 17 as the name and set ZoneIndex 0.
            bool bZone = arrInfo.Length > 18 && int.TryParse(arrInfo[18], out iZoneIndex);
            if (bZone)
            {
                ZoneIndex = iZoneIndex;
            }
            else {
                ZoneIndex = 0;
            }
            
        }
        else
        {
            ZoneName = "no";
            ZoneIndex = 0;
        }
    }

    /// <summary>
    /// 大区ID
    /// </summary>
    public int ZoneId { get; set; }

    /// <summary>
    /// 图标
    /// </summary>
    public int IconId { get; set; }

    /// <summary>
    /// 区内Id
    /// </summary>
    public int ServerId { get; set; }

    /// <summary>
    /// 逻辑ID
    /// </summary>
    public int LogicId { get; set; }

    /// <summary>
    /// 游戏服状态
    /// </summary>
    public int ServerState { get; set; }

    /// <summary>
    /// 游戏服类型
    /// </summary>
    public int ServerType { get; set; }

    /// <summary>
    /// 游戏服名称
    /// </summary>
    public string ServerName { get; set; }

    /// <summary>
    /// 公共区
    /// </summary>
    public bool IsPublic { get; set; }

    /// <summary>
    /// ip
    /// </summary>
    public string ServerIp { get; set; }

    /// <summary>
    /// 端口
    /// </summary>
    public int ServerPort { get; set; }

    /// <summary>
    /// 排序
    /// </summary>
    public int ServerSort { get; set; }

    /// <summary>
    /// 是否推荐服0:不是推荐服，1:是推荐服
    /// </summary>
    public int isRecommend { get; set; }

    /// <summary>
    /// 人数
    /// </summary>
    public int PlayrNum { get; set; }
    /// <summary>
    /// 大区名称
    /// </summary>
    public string ZoneName { get; set; }
    /// <summary>
    /// 大区排序
    /// </summary>
    public int ZoneIndex { get; set; }

    /// <summary>
    /// sign only labels the error log; a failed parse returns 0, the same value as a real "0".
    /// </summary>
    public int getParse(string sign,string _str)
    {
        int resultInt = 0;
        if (int.TryParse(_str, out resultInt))
        {
            return resultInt;
        }
        else
        {
            Debugger.LogError(sign+" Error Parse="+ _str);
            return 0;
        }
    }

    /// <summary>
    /// 拷贝
    /// </summary>
    public void CopyFrom(ServerInfo info)
    {
        // Copies every field except ZoneName and ZoneIndex, which keep this object's own values.
        this.ZoneId = info.ZoneId;
        this.IconId = info.IconId;
        this.ServerId = info.ServerId;
        this.LogicId = info.LogicId;
        this.ServerState = info.ServerState;
        this.ServerType = info.ServerType;
        this.ServerName = info.ServerName;
        this.IsPublic = info.IsPublic;
        this.ServerIp = info.ServerIp;
        this.ServerPort = info.ServerPort;
        this.ServerSort = info.ServerSort;
        this.isRecommend = info.isRecommend;
        this.PlayrNum = info.PlayrNum;
    }


}
