using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A test in a fresh world (TestWorld.Fresh before and after it) that keeps the texts the game
/// logs (mLogs) and, once RecordRequests has run, the routes of the requests the game socket sends
/// (mRoutes).
/// </summary>
public abstract class WorldTest : IDisposable
{
    protected readonly List<string> mLogs = new List<string>();
    protected readonly List<string> mRoutes = new List<string>();

    protected WorldTest()
    {
        TestWorld.Fresh();
        UnityHost.LogMessage += OnLog;
    }

    public virtual void Dispose()
    {
        UnityHost.LogMessage -= OnLog;
        if (TianyuNetManage.Instance.NetClient != null)
        {
            TianyuNetManage.Instance.NetClient.GameSocket.RequestStartEvent -= OnRequest;
        }
        TestWorld.Fresh();
    }

    /// <summary>Notes the game socket's requests from now on (the socket is there once the game has started).</summary>
    protected void RecordRequests()
    {
        TianyuNetManage.Instance.NetClient.GameSocket.RequestStartEvent += OnRequest;
    }

    void OnLog(LogType type, string text)
    {
        // The servers' threads log too.
        lock (mLogs)
        {
            mLogs.Add(text);
        }
    }

    void OnRequest(string route, object msg)
    {
        mRoutes.Add(route);
    }
}
