// Stand-in for the Unity player on a phone: boots the world from the tables and runs frames on a virtual clock (used by the player and the tests).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>The virtual time one frame takes.</summary>
        public const float FrameTime = 1f / 30f;
        private const double IdleSeconds = 3.0;
        private const int RequestWaitMs = 30000;

        internal static readonly List<WWW> s_InFlight = new List<WWW>();
        internal static readonly Queue<Action> s_MainThread = new Queue<Action>();
        internal static string s_Server;
        private static double s_LastActivity;

        /// <summary>What Debug.isDebugBuild answers: QUAVOTO_DEBUG=1 at Boot.</summary>
        public static bool DebugBuild { get; set; }

        /// <summary>Resets the whole world, reads the settings and the tables, loads scene 0 and runs its Awake/OnEnable.</summary>
        public static void Boot(string resourcesDir = null)
        {
            Lifecycle.Reset();
            SceneManager.Reset();
            lock (s_InFlight) { foreach (WWW w in s_InFlight.ToArray()) w.Dispose(); s_InFlight.Clear(); }
            s_MainThread.Clear();
            Time.Reset();
            Screen.Reset();
            Input.Reset();
            s_Server = Environment.GetEnvironmentVariable("QUAVOTO_SERVER");
            s_Server = string.IsNullOrEmpty(s_Server) ? null : s_Server.TrimEnd('/');
            string data = Environment.GetEnvironmentVariable("QUAVOTO_DATA");
            if (string.IsNullOrEmpty(data)) data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".quavoto");
            Application.s_PersistentDataPath = Path.GetFullPath(data);
            Directory.CreateDirectory(Application.temporaryCachePath);
            DebugBuild = Environment.GetEnvironmentVariable("QUAVOTO_DEBUG") == "1";
            PlayerPrefs.Reload();
            GUIUtility.systemCopyBuffer = "";
            Purchasing.Store.Reset();
            Tables.Load(resourcesDir ?? Path.Combine(AppContext.BaseDirectory, "Resources"));
            s_LastActivity = Time.s_Realtime;
            if (Tables.s_Scenes.Count > 0) SceneManager.Load(0, LoadSceneMode.Single);
            Lifecycle.ProcessDestroys();
        }

        /// <summary>One frame: queued loads, Start for new scripts, Update, coroutines, LateUpdate, destroys;
        /// then it waits for web requests in flight (so they end on the frame boundary) and advances the clock.</summary>
        public static void Frame()
        {
            Time.s_FrameCount++;
            Input.BeginFrame();
            for (int n = s_MainThread.Count; n > 0; n--) Run(s_MainThread.Dequeue());
            SceneManager.ProcessPending();
            Lifecycle.RunStarts();
            Lifecycle.RunUpdates("Update");
            Coroutine.RunPhase();
            Lifecycle.RunUpdates("LateUpdate");
            Lifecycle.ProcessDestroys();
            FinishRequests();
            Time.Advance(FrameTime);
        }

        internal static void Run(Action a)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }

        private static void FinishRequests()
        {
            WWW[] pending;
            lock (s_InFlight) pending = s_InFlight.ToArray();
            if (pending.Length == 0) return;
            DateTime deadline = DateTime.UtcNow.AddMilliseconds(RequestWaitMs);
            foreach (WWW w in pending)
            {
                int left = (int)Math.Max(0, (deadline - DateTime.UtcNow).TotalMilliseconds);
                if (w.Wait(left)) w.Publish();
            }
        }

        internal static void Track(WWW w) { lock (s_InFlight) s_InFlight.Add(w); }

        internal static void Untrack(WWW w)
        {
            lock (s_InFlight) { if (s_InFlight.Remove(w)) NoteActivity(); }
        }

        /// <summary>A web request ended, a scene was loaded or unloaded, or the phone had input: the app is busy for the next 3 virtual seconds.</summary>
        public static void NoteActivity() { s_LastActivity = Time.s_Realtime; }

        /// <summary>No web request in flight and no scene load pending, and 3 virtual seconds passed since the last request ended
        /// (or, since Boot, the last scene load or unload).</summary>
        public static bool IsIdle
        {
            get
            {
                lock (s_InFlight) if (s_InFlight.Count > 0) return false;
                return Time.s_Realtime - s_LastActivity >= IdleSeconds - 1e-6 && !SceneManager.HasPending;
            }
        }

        /// <summary>Runs frames (at least one) until the app is idle or the virtual time is spent; returns whether it is idle.</summary>
        public static bool RunUntilIdle(float maxVirtualSeconds = 120f)
        {
            double end = Time.s_Realtime + maxVirtualSeconds;
            do Frame(); while (!IsIdle && Time.s_Realtime < end - 1e-6);
            return IsIdle;
        }

        /// <summary>Runs frames for that much virtual time.</summary>
        public static void Wait(float seconds)
        {
            double end = Time.s_Realtime + seconds;
            while (Time.s_Realtime < end - 1e-6) Frame();
        }

        /// <summary>One touch at that screen point (pixels, as Input.mousePosition gives them): Input.GetMouseButtonDown(0) and GetMouseButton(0) are true during the next frame.</summary>
        public static void Touch(float x, float y)
        {
            Input.s_Position = new Vector3(x, y, 0f);
            Input.s_TouchPending = true;
        }

        /// <summary>The app goes to the background (true) or comes back (false).</summary>
        public static void Pause(bool paused)
        {
            if (paused) Lifecycle.SendToAll("OnApplicationFocus", false);
            Lifecycle.SendToAll("OnApplicationPause", paused);
            if (!paused) Lifecycle.SendToAll("OnApplicationFocus", true);
        }

        /// <summary>The app quits: OnApplicationQuit, then every scene is unloaded (OnDisable/OnDestroy).</summary>
        public static void Quit()
        {
            Lifecycle.SendToAll("OnApplicationQuit", null);
            foreach (SceneData s in SceneManager.s_Loaded.ToArray()) SceneManager.UnloadNow(s);
        }
    }
}
