/*
 * Supplies the MPQ update driver with disk figures for a path by forwarding the free-space and
 * total-space queries to PlatformMgr.
 */
using UnityEngine;

using MPQ;
using CommonUI_Unity3D.Impl;


/// <summary>
/// 游戏更新器
/// </summary>
public class GameUpdateDriver : MPQDirver
{
    public GameUpdateDriver()
        : base()
    { }
    public override long GetAvaliableSpace(string path)
    {
        return PlatformMgr.GetFreeSpace(path);
    }

    public override long GetTotalSpace(string path)
    {
        return PlatformMgr.GetHardDiskSpace(path);
    }
}
