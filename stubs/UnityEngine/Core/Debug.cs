// Stand-in for the Unity engine: Debug logging to standard output, raising Application.logMessageReceived(Threaded).
using System;
using System.Threading;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public static class Debug
    {
        [ThreadStatic]
        static bool _inHandler;

        public static void Log(object message)
        {
            Write(LogType.Log, Text(message), "");
        }

        /// <summary>
        /// The context argument is dropped here, as in the other context overloads; in the Unity
        /// Editor it selects that object when the console entry is clicked.
        /// </summary>
        public static void Log(object message, Object context)
        {
            Log(message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Log(string.Format(format, args));
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, Text(message), "");
        }

        public static void LogWarning(object message, Object context)
        {
            LogWarning(message);
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            LogWarning(string.Format(format, args));
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, Text(message), Environment.StackTrace);
        }

        public static void LogError(object message, Object context)
        {
            LogError(message);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            LogError(string.Format(format, args));
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
        }

        public static void LogException(Exception exception, Object context)
        {
            LogException(exception);
        }

        /// <summary>
        /// These overloads draw nothing in this stub, whereas Unity draws the line in the Scene
        /// view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
        {
        }

        static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }

        static void Write(LogType type, string condition, string stackTrace)
        {
            if (!EngineHost.Quiet || type != LogType.Log)
            {
                string line = type == LogType.Log ? condition : "[" + type + "] " + condition;
                if (type == LogType.Exception)
                {
                    line += Environment.NewLine + stackTrace;
                }
                Console.Out.WriteLine(line);
            }
            if (_inHandler)
            {
                return;
            }
            _inHandler = true;
            try
            {
                Application.RaiseLog(condition, stackTrace, type, Thread.CurrentThread == EngineHost.MainThread);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Exception in a log handler: " + e);
            }
            finally
            {
                _inHandler = false;
            }
        }
    }
}
