using System.Collections.Generic;
using UnityEngine;
using System;
using CommonNetwork.Http;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using Object = System.Object;


/// <summary>
/// Moves callbacks from network threads to whichever thread calls UpdateTask. Upload results and
/// downloaded bytes go into two lock-guarded lists, and UpdateTask drains them and runs each item
/// in the order it was added.
/// </summary>
public class VoiceDataManger
{
    public static Object QueueLocker = new Object();
    public static Object QueueLockerDown = new Object();
    public static List<QueueTask> QueueList = new List<QueueTask>();
    public static List<QueueDownTask> QueueDownList = new List<QueueDownTask>();
    public struct QueueTask
    {
        public Action<Object> action;
        public Object data;
    }

    public static void AddTask(QueueTask t)
    {
        lock (QueueLocker)
        {
            QueueList.Add(t);
        }
    }

    public static void UpdateTask()
    {
        lock (QueueLocker)
        {
            // The list is copied and cleared before any action runs, and the lock stays held while
            // each action runs. C# locks are reentrant, so an action that adds a task on the same
            // thread does not deadlock, and that new task runs on the next UpdateTask.
            var items = QueueList.ToArray();
            QueueList.Clear();
            foreach (var item in items)
            {
                item.action(item.data);

            }
        }
        lock (QueueLockerDown)
        {
            var items = QueueDownList.ToArray();
            QueueDownList.Clear();
            foreach (var item in items)
            {
                item.action(item.data);

            }
        }
    }

    public static void AddDownTask(QueueDownTask t)
    {
        lock (QueueLockerDown)
        {
            QueueDownList.Add(t);
        }
    }
    public struct QueueDownTask
    {
        public Action<byte[]> action;
        public byte[] data;
    }
}
