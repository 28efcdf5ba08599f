// Part of the stand-in for the Unity engine: Application, Debug, Screen, PlayerPrefs, attributes,
// assets (Sprite, TextAsset), Camera and RectTransformUtility.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Engine services for game code: logging to standard error plus a callback, string-valued
    /// PlayerPrefs kept in a JSON file, quitting through Engine.QuitRequested, and small attribute
    /// and asset types; LogType has none of Unity's Warning or Assert members.
    /// </summary>
    public enum LogType
    {
        Error = 0,
        Log = 3,
        Exception = 4
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        // Ends the frame loop: the next Engine.Step sends OnApplicationQuit, and no frames follow.
        public static void Quit()
        {
            Engine.QuitRequested = true;
        }

        /// <summary>
        /// Only prints the address to standard output, where Unity opens it.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("[OpenURL] " + url);
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            if (logMessageReceived != null)
            {
                logMessageReceived(condition, stackTrace, type);
            }
        }

        internal static void ClearHandlers()
        {
            logMessageReceived = null;
        }
    }

    // Written to standard error, and raised as Application.logMessageReceived.
    public static class Debug
    {
        public static void LogError(object message)
        {
            Write(LogType.Error, message + "", Environment.StackTrace);
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace);
        }

        static void Write(LogType type, string text, string stackTrace)
        {
            Console.Error.WriteLine(type + ": " + text + (type == LogType.Exception ? "\n" + stackTrace : ""));
            Application.RaiseLog(text, stackTrace, type);
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        public static int sleepTimeout { get; set; } = -2;
    }

    // Kept in $GAME_DATA_DIR/PlayerPrefs.json (default ./run), written on every change.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        static string FilePath
        {
            get { return Path.Combine(Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? "run", "PlayerPrefs.json"); }
        }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
                }
                return values;
            }
        }

        /// <summary>
        /// Every value is stored as a string, so this parses whatever SetString stored; Unity keeps
        /// types apart and gives the default on a type mismatch.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0)
        {
            string s;
            int value;
            return Values.TryGetValue(key, out s) && int.TryParse(s, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            SetString(key, value.ToString());
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string s;
            return Values.TryGetValue(key, out s) ? s : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }

        internal static void Unload()
        {
            values = null;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// Holds one type only; Unity's attribute also has m_Type1 and m_Type2.
        /// </summary>
        public readonly Type m_Type0;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }

    // A blank placeholder: there is no art, only the name.
    public sealed class Sprite : Object
    {
    }

    public sealed class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public sealed class Camera : Behaviour
    {
    }

    public static class RectTransformUtility
    {
        // Screen-space overlay canvas: screen and world share x and y; the point lands on the
        // rectangle's plane.
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            return true;
        }
    }
}
