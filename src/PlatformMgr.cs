using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// What the client asks of the device it runs on: its id, network, battery, disk space and user
/// agent. Here the device is this machine.
/// </summary>
public class PlatformMgr : MonoBehaviour
{
    private static string sDeviceId;

    /// <summary>A stable id of this machine (its machine-id, else its name).</summary>
    public static string PluginGetUUID()
    {
        if (sDeviceId == null)
        {
            string machineId = "/etc/machine-id";
            sDeviceId = File.Exists(machineId) ? File.ReadAllText(machineId).Trim() : string.Empty;
            if (sDeviceId.Length == 0)
            {
                sDeviceId = Environment.MachineName;
            }
        }
        return sDeviceId;
    }

    /// <summary>"Wi-Fi", "有线" (wired) or an empty text when no network interface is up.</summary>
    public static string PluginGetNetworkStatus()
    {
        NetworkInterface[] up = NetworkInterface.GetAllNetworkInterfaces()
            .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
            .ToArray();
        if (up.Any(n => n.NetworkInterfaceType == NetworkInterfaceType.Wireless80211))
        {
            return "Wi-Fi";
        }
        return up.Length > 0 ? "有线" : string.Empty;
    }

    /// <summary>The battery's charge in percent, or -1 when the machine has no battery.</summary>
    public static float GetBatteryLevel()
    {
        const string supplies = "/sys/class/power_supply";
        if (Directory.Exists(supplies))
        {
            foreach (string supply in Directory.GetDirectories(supplies))
            {
                string type = Path.Combine(supply, "type");
                string capacity = Path.Combine(supply, "capacity");
                float percent;
                if (File.Exists(type) && File.ReadAllText(type).Trim() == "Battery" && File.Exists(capacity)
                    && float.TryParse(File.ReadAllText(capacity).Trim(), out percent))
                {
                    return percent;
                }
            }
        }
        return -1;
    }

    /// <summary>Bytes free on the disk that holds path.</summary>
    public static long GetFreeSpace(string path)
    {
        DriveInfo drive = DriveOf(path);
        return drive != null ? drive.AvailableFreeSpace : 0;
    }

    /// <summary>The size in bytes of the disk that holds path.</summary>
    public static long GetHardDiskSpace(string path)
    {
        DriveInfo drive = DriveOf(path);
        return drive != null ? drive.TotalSize : 0;
    }

    /// <summary>The system and machine the client runs on, as sent with logins.</summary>
    public static string GetUserAgent()
    {
        return RuntimeInformation.OSDescription + "; " + RuntimeInformation.OSArchitecture + "; " + Environment.MachineName;
    }

    /// <summary>The mounted disk whose root is the longest prefix of path.</summary>
    private static DriveInfo DriveOf(string path)
    {
        string full = Path.GetFullPath(path);
        DriveInfo best = null;
        foreach (DriveInfo drive in DriveInfo.GetDrives())
        {
            string root = drive.RootDirectory.FullName.TrimEnd('/');
            bool holds = full == root || full.StartsWith(root + "/") || root.Length == 0;
            if (holds && drive.IsReady && (best == null || root.Length > best.RootDirectory.FullName.TrimEnd('/').Length))
            {
                best = drive;
            }
        }
        return best;
    }
}
