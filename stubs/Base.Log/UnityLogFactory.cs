// Stand-in for the Unity-side logger factory (Base.Log) that the game hands to CommonLang.Log; see README.
using System;
using CommonLang.Log;

namespace Base.Log
{
    /// <summary>
    /// Makes loggers that print through UnityEngine.Debug.
    /// </summary>
    public class UnityLogFactory : LoggerFactory
    {
        protected override Logger CreateLogger(string name)
        {
            return new UnityLogger(name);
        }

        private class UnityLogger : Logger
        {
            public UnityLogger(string name) : base(name)
            {
            }

            public override void Info(string message)
            {
                UnityEngine.Debug.Log("[" + Name + "] " + message);
            }

            public override void Warn(string message)
            {
                UnityEngine.Debug.LogWarning("[" + Name + "] " + message);
            }

            public override void Error(string message, Exception exception = null)
            {
                UnityEngine.Debug.LogError("[" + Name + "] " + message);
                if (exception != null)
                {
                    UnityEngine.Debug.LogException(exception);
                }
            }
        }
    }
}
