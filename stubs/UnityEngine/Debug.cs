// Stands in for Unity's UnityEngine logging, Application, Time, Caching, WWW and PlayerPrefs here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception,
    }

    public sealed class Logger
    {
        public bool logEnabled { get; set; } = true;
    }

    /// <summary>
    /// Each log goes to the console and to Application.logMessageReceived, unless logging is off.
    /// </summary>
    public static class Debug
    {
        public static Logger logger { get; } = new Logger();

        public static void Log(object message)
        {
            Write(message, LogType.Log, new System.Diagnostics.StackTrace(1, true).ToString());
        }

        public static void LogError(object message)
        {
            Write(message, LogType.Error, new System.Diagnostics.StackTrace(1, true).ToString());
        }

        public static void LogException(Exception exception)
        {
            Write(exception.GetType().Name + ": " + exception.Message, LogType.Exception, exception.StackTrace);
        }

        private static void Write(object message, LogType type, string stackTrace)
        {
            if (!logger.logEnabled)
            {
                return;
            }
            string condition = message == null ? "Null" : message.ToString();
            Console.WriteLine(type == LogType.Log ? condition : type + ": " + condition);
            Application.Raise(condition, stackTrace, type);
        }
    }

    public enum RuntimePlatform
    {
        LinuxPlayer = 13,
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.LinuxPlayer; }
        }

        /// <summary>
        /// There is no device here to open the URL: it is printed and kept in Host.LastOpenedURL.
        /// </summary>
        public static void OpenURL(string url)
        {
            Host.LastOpenedURL = url;
            Console.WriteLine("[Application] OpenURL " + url);
        }

        internal static void Raise(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }

        internal static void Reset()
        {
            logMessageReceived = null;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }

        public static int frameCount { get; internal set; }
    }

    public static class Caching
    {
        public static long maximumAvailableDiskSpace { get; set; }
    }

    public sealed class WWW
    {
        /// <summary>
        /// URL escaping with spaces as '+'.
        /// </summary>
        public static string EscapeURL(string s)
        {
            return System.Net.WebUtility.UrlEncode(s);
        }
    }

    /// <summary>
    /// Values live in memory and Save writes them to Host.PlayerPrefsPath, read back on first use.
    /// </summary>
    public static class PlayerPrefs
    {
        internal static Dictionary<string, string> s_values;

        private static Dictionary<string, string> Values
        {
            get
            {
                if (s_values == null)
                {
                    s_values = File.Exists(Host.PlayerPrefsPath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(Host.PlayerPrefsPath))
                        : new Dictionary<string, string>();
                }
                return s_values;
            }
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
        }

        public static string GetString(string key)
        {
            return Values.TryGetValue(key, out string value) ? value : string.Empty;
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void Save()
        {
            File.WriteAllText(Host.PlayerPrefsPath, JsonSerializer.Serialize(Values));
        }
    }
}
