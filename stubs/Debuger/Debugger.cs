// Stand-in for the maker's Debuger library (Debugger in the global namespace and in Debuger); see README.
using System;

/// <summary>
/// The game's log calls; they print through UnityEngine.Debug.
/// </summary>
public static class Debugger
{
    public static void Log(string message)
    {
        UnityEngine.Debug.Log(message);
    }

    public static void LogWarning(string message)
    {
        UnityEngine.Debug.LogWarning(message);
    }

    public static void LogError(string message)
    {
        UnityEngine.Debug.LogError(message);
    }

    public static void LogException(Exception exception)
    {
        UnityEngine.Debug.LogException(exception);
    }
}

namespace Debuger
{
    public static class Debugger
    {
        public static void Log(string message)
        {
            UnityEngine.Debug.Log(message);
        }

        public static void LogError(string message)
        {
            UnityEngine.Debug.LogError(message);
        }
    }
}
