// Stand-in for Unity 4's UnityEngine (not the real engine): Debug, printing the game's log to the console.
using System;

namespace UnityEngine
{
    public sealed class Debug
    {
        // When set, receives (kind, message) instead of the console; kind is "LOG", "WARN" or "ERROR".
        public static Action<string, string> LogHandler;

        private static readonly object _lock = new object();

        public static void Log(object message)
        {
            Write("LOG", message);
        }

        public static void LogError(object message)
        {
            Write("ERROR", message);
        }

        // Exceptions thrown by scripts are caught by the engine and reported here, as in Unity.
        public static void LogException(Exception exception)
        {
            Write("ERROR", exception == null ? "null exception" : exception.ToString());
        }

        private static void Write(string kind, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Action<string, string> handler = LogHandler;
            if (handler != null)
            {
                handler(kind, text);
                return;
            }
            lock (_lock)
            {
                Console.Out.WriteLine(kind + ": " + text);
                Console.Out.Flush();
            }
        }
    }
}
