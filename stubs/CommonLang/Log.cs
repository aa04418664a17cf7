// Stand-in for the maker's base library CommonLang (CommonLang.Log, CommonLang.Debuger); see README.
using System;

namespace CommonLang.Log
{
    /// <summary>
    /// A named logger; this base one writes to the console.
    /// </summary>
    public class Logger
    {
        public string Name { get; private set; }

        public Logger(string name)
        {
            Name = name;
        }

        public virtual void Info(string message)
        {
            Console.WriteLine("[" + Name + "] " + message);
        }

        public virtual void Warn(string message)
        {
            Console.WriteLine("[" + Name + "] WARN " + message);
        }

        public virtual void Error(string message, Exception exception = null)
        {
            Console.Error.WriteLine("[" + Name + "] ERROR " + message + (exception != null ? "\n" + exception : ""));
        }
    }

    /// <summary>
    /// Makes the loggers; SetFactory replaces the one in use (console loggers until then).
    /// </summary>
    public class LoggerFactory
    {
        private static LoggerFactory sFactory = new LoggerFactory();

        public static void SetFactory(LoggerFactory factory)
        {
            sFactory = factory ?? new LoggerFactory();
        }

        public static Logger GetLogger(string name)
        {
            return sFactory.CreateLogger(name);
        }

        protected virtual Logger CreateLogger(string name)
        {
            return new Logger(name);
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
