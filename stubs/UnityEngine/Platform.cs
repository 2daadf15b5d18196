// Stand-in for the phone the player runs on: Time (virtual clock), Application, SystemInfo, Screen (portrait 1080x1920), Input (the host's touches), clipboard, Android Java bridge.
using System;
using System.Reflection;
using System.Runtime.Loader;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time, s_Realtime;
        internal static int s_FrameCount;
        private static float s_TimeScale = 1f;

        internal static void Reset()
        {
            s_Time = s_Realtime = 0.0;
            s_FrameCount = 0;
            s_TimeScale = 1f;
        }

        internal static void Advance(float dt)
        {
            s_Time += dt * s_TimeScale;
            s_Realtime += dt;
        }

        public static float deltaTime { get { return Host.FrameTime * s_TimeScale; } }
        public static float realtimeSinceStartup { get { return (float)s_Realtime; } }
        public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = value; } }
    }

    public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, Android = 11 }

    public static class Application
    {
        internal static string s_PersistentDataPath = "";

        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        public static string persistentDataPath { get { return s_PersistentDataPath; } }
        public static string temporaryCachePath { get { return System.IO.Path.Combine(s_PersistentDataPath, "cache"); } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static string identifier { get { return "com.example.storyapp"; } }
        public static string version { get { return "1.0.0"; } }

        /// <summary>The phone opens the browser: here the URL is printed on standard output.</summary>
        public static void OpenURL(string url) { Console.Out.WriteLine("OPEN URL " + url); }

        /// <summary>Answers on the next frame with the device's advertising id: a UUID derived from this data folder, stable across runs.</summary>
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod)
        {
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes("adid:" + s_PersistentDataPath));
            string id = new Guid(hash).ToString();
            Host.s_MainThread.Enqueue(() => delegateMethod(id, true, ""));
            return true;
        }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "Google Pixel 7"; } }
    }

    public enum ScreenOrientation { Portrait = 1, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

    public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

    public static class Screen
    {
        private static ScreenOrientation s_Orientation;

        internal static void Reset()
        {
            s_Orientation = ScreenOrientation.Portrait;
            autorotateToPortrait = autorotateToPortraitUpsideDown = true;
            autorotateToLandscapeLeft = autorotateToLandscapeRight = false;
        }

        internal static bool Landscape { get { return s_Orientation == ScreenOrientation.LandscapeLeft || s_Orientation == ScreenOrientation.LandscapeRight; } }

        /// <summary>A portrait phone of 1080x1920; turned to landscape the sides swap.</summary>
        public static int width { get { return Landscape ? 1920 : 1080; } }
        public static int height { get { return Landscape ? 1080 : 1920; } }
        public static Rect safeArea { get { return new Rect(0f, 0f, width, height); } }
        public static ScreenOrientation orientation { get { return s_Orientation; } set { if (value != ScreenOrientation.AutoRotation) s_Orientation = value; } }
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
    }

    public enum KeyCode { RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306 }

    public static class Input
    {
        internal static bool s_TouchPending;
        internal static Vector3 s_Position;
        private static bool s_Down, s_Up;

        internal static void Reset()
        {
            s_TouchPending = s_Down = s_Up = false;
            s_Position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
        }

        internal static void BeginFrame()
        {
            s_Up = s_Down;
            s_Down = s_TouchPending;
            s_TouchPending = false;
        }

        public static bool GetMouseButtonDown(int button) { return button == 0 && s_Down; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && s_Up; }
        public static bool GetKey(KeyCode key) { return false; }

        /// <summary>Where the last touch landed, in screen pixels from the bottom left (the middle of the screen before any).</summary>
        public static Vector3 mousePosition { get { return s_Position; } }

        public static DeviceOrientation deviceOrientation
        {
            get { return Screen.orientation == ScreenOrientation.LandscapeLeft ? DeviceOrientation.LandscapeLeft : Screen.orientation == ScreenOrientation.LandscapeRight ? DeviceOrientation.LandscapeRight : DeviceOrientation.Portrait; }
        }
    }

    public enum CursorLockMode { None }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
    }

    public static class GUIUtility
    {
        /// <summary>The phone's clipboard.</summary>
        public static string systemCopyBuffer { get; set; } = "";
    }

    public class TextEditor
    {
        private int m_Start, m_End;
        public string text = "";
        public void SelectAll() { m_Start = 0; m_End = text.Length; }
        public void Copy() { if (m_End > m_Start) GUIUtility.systemCopyBuffer = text.Substring(m_Start, m_End - m_Start); }
    }

    public sealed class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }

    /// <summary>A Java class on the phone: a loaded .NET class whose full name is the Java class name (the plugin's stand-in);
    /// CallStatic calls its static method of that name.</summary>
    public class AndroidJavaClass : IDisposable
    {
        private readonly Type m_Type;

        public AndroidJavaClass(string className)
        {
            foreach (Assembly asm in AssemblyLoadContext.GetLoadContext(typeof(Object).Assembly).Assemblies)
            {
                m_Type = asm.GetType(className);
                if (m_Type != null) return;
            }
            throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
        }

        public void CallStatic(string methodName, params object[] args) { Invoke(methodName, args); }

        private object Invoke(string methodName, object[] args)
        {
            foreach (MethodInfo m in m_Type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
            {
                if (m.Name == methodName && m.GetParameters().Length == args.Length)
                {
                    try { return m.Invoke(null, args); }
                    catch (TargetInvocationException e) { throw new AndroidJavaException(e.InnerException.ToString()); }
                }
            }
            throw new AndroidJavaException("java.lang.NoSuchMethodError: " + methodName);
        }

        public void Dispose() { }
    }
}
