// Stand-in for the maker's base library CommonLang (CommonLang.Log, CommonLang.Debuger); see README.

namespace CommonLang.Log
{
    /// <summary>
    /// The factory the library's loggers come from; the game sets its own at start. No part here
    /// asks it for a logger, so it only keeps the one set.
    /// </summary>
    public class LoggerFactory
    {
        private static LoggerFactory sFactory = new LoggerFactory();

        public static void SetFactory(LoggerFactory factory)
        {
            sFactory = factory ?? new LoggerFactory();
        }
    }
}

namespace CommonLang.Debuger
{
    public static class Debugger
    {
        public static void Log(string message)
        {
            UnityEngine.Debug.Log(message);
        }
    }
}
