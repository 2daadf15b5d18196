// Stand-in for UnityEngine.SceneManagement: scenes built from the scene table (Scenes.txt), loaded and unloaded additively or singly over frames.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    internal sealed class SceneData
    {
        internal string m_Name;
        internal bool m_Loaded;
        internal readonly List<GameObject> m_Roots = new List<GameObject>();
    }

    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal SceneData m_Data;
        internal Scene(SceneData data) { m_Data = data; }
        public bool isLoaded { get { return m_Data != null && m_Data.m_Loaded; } }
        public bool IsValid() { return m_Data != null; }
        public GameObject[] GetRootGameObjects() { return m_Data == null ? new GameObject[0] : m_Data.m_Roots.FindAll(g => !g.m_Destroyed).ToArray(); }
        public override bool Equals(object o) { return o is Scene s && s.m_Data == m_Data; }
        public override int GetHashCode() { return m_Data == null ? 0 : m_Data.GetHashCode(); }
    }

    public static class SceneUtility
    {
        /// <summary>The scene's asset path as the build settings hold it, e.g. "Assets/Scenes/MainScene.unity".</summary>
        public static string GetScenePathByBuildIndex(int buildIndex)
        {
            List<TableEntry> scenes = Tables.s_Scenes;
            return buildIndex >= 0 && buildIndex < scenes.Count ? "Assets/Scenes/" + scenes[buildIndex].Name + ".unity" : "";
        }
    }

    public static class SceneManager
    {
        internal static readonly List<SceneData> s_Loaded = new List<SceneData>();
        internal static SceneData s_Active;
        private static readonly List<KeyValuePair<AsyncOperation, Action>> s_Pending = new List<KeyValuePair<AsyncOperation, Action>>();

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        internal static void Reset()
        {
            s_Loaded.Clear();
            s_Active = null;
            s_Pending.Clear();
            sceneLoaded = null;
            sceneUnloaded = null;
        }

        internal static bool HasPending { get { return s_Pending.Count > 0; } }

        public static int sceneCount { get { return s_Loaded.Count; } }
        public static int sceneCountInBuildSettings { get { return Tables.s_Scenes.Count; } }
        public static Scene GetSceneAt(int index) { return new Scene(s_Loaded[index]); }

        public static bool SetActiveScene(Scene scene)
        {
            if (scene.m_Data == null || !scene.m_Data.m_Loaded) return false;
            s_Active = scene.m_Data;
            return true;
        }

        public static Scene GetSceneByName(string name)
        {
            return new Scene(s_Loaded.Find(s => s.m_Name == name));
        }

        private static int BuildIndex(string name)
        {
            int i = Tables.s_Scenes.FindIndex(e => e.Name == name);
            if (i < 0) Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
            return i;
        }

        /// <summary>Queues the load; it happens at the start of the next frame (Awake/OnEnable then), and the operation is done from then on.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            int index = BuildIndex(sceneName);
            if (index < 0) return null;
            var op = new AsyncOperation();
            s_Pending.Add(new KeyValuePair<AsyncOperation, Action>(op, () => Load(index, mode)));
            return op;
        }

        [Obsolete("Use SceneManager.UnloadSceneAsync.")]
        public static bool UnloadScene(string sceneName)
        {
            SceneData s = s_Loaded.Find(d => d.m_Name == sceneName);
            if (s == null) return false;
            UnloadNow(s);
            return true;
        }

        internal static void ProcessPending()
        {
            var due = s_Pending.ToArray();
            s_Pending.Clear();
            foreach (var p in due)
            {
                p.Value();
                p.Key.m_Done = true;
            }
        }

        /// <summary>Builds the scene's root objects from the table, then runs their Awake/OnEnable.</summary>
        internal static void Load(int index, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single) foreach (SceneData old in s_Loaded.ToArray()) UnloadNow(old);
            TableEntry entry = Tables.s_Scenes[index];
            var data = new SceneData { m_Name = entry.Name };
            List<GameObject> roots = Tables.BuildScene(entry);
            foreach (GameObject root in roots)
            {
                root.m_Transform.SetScene(data);
                data.m_Roots.Add(root);
            }
            data.m_Loaded = true;
            s_Loaded.Add(data);
            if (s_Active == null || mode == LoadSceneMode.Single) s_Active = data;
            foreach (GameObject root in roots) Lifecycle.Activate(root);
            Host.NoteActivity();
            if (sceneLoaded != null) Host.Run(() => sceneLoaded(new Scene(data), mode));
        }

        internal static void UnloadNow(SceneData s)
        {
            if (!s.m_Loaded) return;
            foreach (GameObject root in s.m_Roots.ToArray()) Lifecycle.DestroyNow(root);
            s.m_Loaded = false;
            s_Loaded.Remove(s);
            if (s_Active == s) s_Active = s_Loaded.Count > 0 ? s_Loaded[0] : null;
            Host.NoteActivity();
            if (sceneUnloaded != null) Host.Run(() => sceneUnloaded(new Scene(s)));
        }
    }
}
