// Stand-in for Unity's UnityEngine.Debug (engine, not rebuilt): the game's log lines go to standard error, never to the player's screen.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        private static readonly object gate = new object();

        private static void Write(string level, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            lock (gate)
            {
                Console.Error.WriteLine(level == null ? text : level + ": " + text);
            }
        }

        public static void Log(object message) { Write(null, message); }
        public static void LogWarning(object message) { Write("Warning", message); }
        public static void LogError(object message) { Write("Error", message); }
        public static void LogException(Exception exception) { Write("Exception", exception); }
    }
}
