// Stand-in for UnityEngine's Time, Application, Debug, PlayerPrefs, SendMessageOptions and inspector attributes: not the engine; only what this game calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        internal static double t, ut, ft;
        public static float timeScale = 1;
        public static float time => (float)t;
        public static float unscaledTime => (float)ut;
        public static float fixedTime => (float)ft;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>
        /// This value is fixed at 0.02 and cannot be set here, whereas Unity lets scripts set it.
        /// </summary>
        public static float fixedDeltaTime => 0.02f;
    }

    public static class Application
    {
        public static int targetFrameRate = -1;

        /// <summary>
        /// Only prints the address; nothing is opened.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("open url: " + url);
    }

    public class Logger
    {
        public bool logEnabled = true;
    }

    public static class Debug
    {
        public static readonly Logger unityLogger = new Logger();

        public static void Log(object message) => Print("", message);
        public static void LogWarning(object message) => Print("warning: ", message);
        public static void LogError(object message) => Print("error: ", message);

        static void Print(string prefix, object message)
        {
            if (unityLogger.logEnabled) Console.WriteLine(prefix + message);
        }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in memory and are cleared by Engine.Reset, unlike Unity, which keeps
        /// them between runs.
        /// </summary>
        internal static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue) => prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => prefs[key] = value;
        public static float GetFloat(string key, float defaultValue) => prefs.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static void SetFloat(string key, float value) => prefs[key] = value;
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class HideInInspector : Attribute { }

    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height) { }
    }

    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    public class RequireComponent : Attribute
    {
        internal readonly Type type;

        public RequireComponent(Type requiredComponent) => type = requiredComponent;
    }
}
