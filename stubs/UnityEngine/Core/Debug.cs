// Stand-in for the Unity engine (UnityEngine): Debug, writing to standard error.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }

        public static void Log(object message)
        {
            Console.Error.WriteLine(Text(message));
        }

        public static void LogWarning(object message)
        {
            Console.Error.WriteLine("Warning: " + Text(message));
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + Text(message));
        }

        internal static void LogException(Exception e)
        {
            Console.Error.WriteLine("Exception: " + e);
        }

        /// <summary>
        /// Draws nothing, where Unity shows the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }
    }
}
