// Stand-in for UnityEngine.Debug: log lines go to standard output (and to Application.logMessageReceived).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// Every method here ignores context; Unity uses it to highlight that object in the editor.
        /// </summary>
        public static void Log(object message, Object context = null)
        {
            Write(LogType.Log, "", message, null);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Write(LogType.Log, "", string.Format(format, args), null);
        }

        public static void LogWarning(object message, Object context = null)
        {
            Write(LogType.Warning, "Warning: ", message, null);
        }

        public static void LogError(object message, Object context = null)
        {
            Write(LogType.Error, "Error: ", message, null);
        }

        public static void LogException(Exception exception, Object context = null)
        {
            Write(LogType.Exception, "Exception: ", exception, exception?.StackTrace);
        }

        static void Write(LogType type, string prefix, object message, string stackTrace)
        {
            var text = message == null ? "Null" : message.ToString();
            Console.Out.WriteLine(prefix + text);
            Application.RaiseLog(text, stackTrace ?? "", type);
        }
    }
}
