// Stand-in for Unity's Debug static class (prints to standard output).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        // Set to true to keep logs quiet (tests).
        public static bool silent;

        private static void Write(string kind, object message)
        {
            if (silent) return;
            Console.WriteLine("[" + kind + "] " + (message?.ToString() ?? "Null"));
        }

        public static void Log(object message) => Write("Log", message);
        public static void LogWarning(object message) => Write("Warning", message);
        public static void LogError(object message) => Write("Error", message);
        public static void LogException(Exception exception) => Write("Exception", exception);
    }
}
