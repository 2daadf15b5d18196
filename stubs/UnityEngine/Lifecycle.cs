// Stand-in for the Unity player's object lifecycle: Awake/OnEnable/Start/Update/OnDisable/OnDestroy messages sent by reflection, Instantiate's clone, deferred Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        internal static bool s_BuildingTemplate;
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static readonly List<KeyValuePair<Object, double>> s_PendingDestroy = new List<KeyValuePair<Object, double>>();
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        private const BindingFlags Fields = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static void Reset()
        {
            foreach (SceneData s in SceneManager.s_Loaded) foreach (GameObject go in s.m_Roots) MarkDestroyed(go);
            foreach (MonoBehaviour b in s_Behaviours) b.m_Destroyed = true;
            s_Behaviours.Clear();
            s_PendingDestroy.Clear();
            Coroutine.s_All.Clear();
            s_BuildingTemplate = false;
        }

        internal static void MarkDestroyed(GameObject go)
        {
            go.m_Destroyed = true;
            foreach (Component c in go.m_Components) c.m_Destroyed = true;
            foreach (Transform t in go.m_Transform.m_Children) MarkDestroyed(t.m_GameObject);
        }

        internal static bool IsLiveActive(GameObject go)
        {
            return (object)go != null && !go.m_Destroyed && go.m_Scene != null && go.m_Scene.m_Loaded && go.activeInHierarchy;
        }

        // ---- messages ----

        private static MethodInfo FindMethod(Type type, string name)
        {
            Dictionary<string, MethodInfo> map;
            if (!s_Methods.TryGetValue(type, out map)) s_Methods[type] = map = new Dictionary<string, MethodInfo>();
            MethodInfo m;
            if (map.TryGetValue(name, out m)) return m;
            Type[] args = name == "OnApplicationPause" || name == "OnApplicationFocus" ? new[] { typeof(bool) } : Type.EmptyTypes;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                m = t.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);
            }
            map[name] = m;
            return m;
        }

        /// <summary>Sends a Unity message to a script; an exception is logged and does not stop the caller, as in Unity.</summary>
        internal static object Send(Component c, string name, object arg = null)
        {
            if (!(c is MonoBehaviour)) return null;
            MethodInfo m = FindMethod(c.GetType(), name);
            if (m == null) return null;
            try
            {
                return m.Invoke(c, arg == null ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return null;
        }

        internal static void Activate(GameObject go)
        {
            if (!IsLiveActive(go)) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c.m_Destroyed) continue;
                AwakeAndEnable(c);
                if (!IsLiveActive(go)) return;
            }
            foreach (Transform t in go.m_Transform.m_Children.ToArray())
            {
                if (t.m_GameObject.m_ActiveSelf && t.m_Parent == go.m_Transform) Activate(t.m_GameObject);
            }
        }

        internal static void AwakeAndEnable(Component c)
        {
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                if (c is MonoBehaviour mb) s_Behaviours.Add(mb);
                Send(c, "Awake");
            }
            if (c is Behaviour b && b.m_Enabled && !b.m_EnabledState && !b.m_Destroyed && IsLiveActive(b.m_GameObject)) Enable(b);
        }

        internal static void Enable(Behaviour b)
        {
            b.m_EnabledState = true;
            Send(b, "OnEnable");
        }

        internal static void Disable(Behaviour b)
        {
            b.m_EnabledState = false;
            Send(b, "OnDisable");
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is Behaviour b && b.m_EnabledState) Disable(b);
            }
            Coroutine.StopWhere(co => co.m_Owner.m_GameObject == go);
            foreach (Transform t in go.m_Transform.m_Children.ToArray()) Deactivate(t.m_GameObject);
        }

        internal static void RunStarts()
        {
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
            {
                if (b.m_Started || !b.m_EnabledState || b.m_Destroyed) continue;
                b.m_Started = true;
                if (Send(b, "Start") is IEnumerator routine) b.StartCoroutine(routine);
            }
        }

        internal static void RunUpdates(string message)
        {
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
            {
                if (b.m_Started && b.m_EnabledState && !b.m_Destroyed) Send(b, message);
            }
        }

        internal static void SendToAll(string message, object arg)
        {
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
            {
                if (!b.m_Destroyed && IsLiveActive(b.m_GameObject)) Send(b, message, arg);
            }
        }

        // ---- live objects, in hierarchy order ----

        internal static IEnumerable<GameObject> LiveObjects(bool includeInactive)
        {
            foreach (SceneData s in SceneManager.s_Loaded.ToArray())
            {
                foreach (GameObject root in s.m_Roots.ToArray())
                {
                    foreach (GameObject go in Walk(root, includeInactive)) yield return go;
                }
            }
        }

        private static IEnumerable<GameObject> Walk(GameObject go, bool includeInactive)
        {
            if (go.m_Destroyed || (!includeInactive && !go.m_ActiveSelf)) yield break;
            yield return go;
            foreach (Transform t in go.m_Transform.m_Children.ToArray())
            {
                foreach (GameObject c in Walk(t.m_GameObject, includeInactive)) yield return c;
            }
        }

        internal static IEnumerable<Component> LiveComponents(Type type, bool includeInactive)
        {
            foreach (GameObject go in LiveObjects(includeInactive))
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
                }
            }
        }

        // ---- destroy ----

        internal static void ScheduleDestroy(Object obj, float t)
        {
            s_PendingDestroy.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + t));
        }

        internal static void ProcessDestroys()
        {
            var due = s_PendingDestroy.FindAll(p => p.Value <= Time.s_Time + 1e-6);
            s_PendingDestroy.RemoveAll(p => p.Value <= Time.s_Time + 1e-6);
            foreach (var p in due) DestroyNow(p.Key);
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                if (IsLiveActive(go)) Deactivate(go);
                SendDestroy(go);
                Transform t = go.m_Transform;
                // by reference: a destroyed object no longer equals itself
                if (t.m_Parent != null) t.m_Parent.m_Children.RemoveAll(c => ReferenceEquals(c, t));
                else if (go.m_Scene != null) go.m_Scene.m_Roots.RemoveAll(r => ReferenceEquals(r, go));
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else if (obj is Component c)
            {
                if (c is Behaviour b && b.m_EnabledState) Disable(b);
                Coroutine.StopWhere(co => co.m_Owner == c);
                if (c.m_Awoken) Send(c, "OnDestroy");
                c.m_Destroyed = true;
                c.m_GameObject.m_Components.Remove(c);
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        private static void SendDestroy(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c.m_Awoken && !c.m_Destroyed) Send(c, "OnDestroy");
                c.m_Destroyed = true;
            }
            go.m_Destroyed = true;
            foreach (Transform t in go.m_Transform.m_Children.ToArray()) SendDestroy(t.m_GameObject);
        }

        // ---- Instantiate ----

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.m_GameObject;
            if (src == null)
            {
                var copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            bool prev = s_BuildingTemplate;
            s_BuildingTemplate = true;
            GameObject root;
            try
            {
                root = CloneTree(src, map);
                foreach (var pair in map)
                {
                    if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
                }
            }
            finally
            {
                s_BuildingTemplate = prev;
            }
            root.m_Name = src.m_Name + "(Clone)";
            if (parent != null)
            {
                root.m_Transform.SetParent(parent, worldPositionStays);
            }
            else if (!prev && SceneManager.s_Active != null)
            {
                root.m_Transform.SetScene(SceneManager.s_Active);
                SceneManager.s_Active.m_Roots.Add(root);
                Activate(root);
            }
            return map[original];
        }

        private static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var dst = new GameObject(src.m_Name);
            dst.m_ActiveSelf = src.m_ActiveSelf;
            dst.layer = src.layer;
            dst.tag = src.tag;
            RectTransform st = src.m_Transform, dt = dst.m_Transform;
            dt.m_LocalPosition = st.m_LocalPosition;
            dt.m_LocalRotation = st.m_LocalRotation;
            dt.m_LocalScale = st.m_LocalScale;
            dt.m_AnchorMin = st.m_AnchorMin;
            dt.m_AnchorMax = st.m_AnchorMax;
            dt.m_AnchoredPosition = st.m_AnchoredPosition;
            dt.m_SizeDelta = st.m_SizeDelta;
            dt.m_Pivot = st.m_Pivot;
            map[src] = dst;
            map[st] = dt;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.m_GameObject = dst;
                if (c is Behaviour b) ((Behaviour)n).m_Enabled = b.m_Enabled;
                dst.m_Components.Add(n);
                map[c] = n;
            }
            foreach (Transform child in src.m_Transform.m_Children)
            {
                if (child.m_Destroyed) continue;
                GameObject cc = CloneTree(child.m_GameObject, map);
                cc.m_Transform.m_Parent = dt;
                dt.m_Children.Add(cc.m_Transform);
            }
            return dst;
        }

        /// <summary>Unity serializes public or [SerializeField] instance fields of serializable types; only these are copied by Instantiate.</summary>
        internal static bool IsSerialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized
                && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializableType(f.FieldType, true);
        }

        private static bool IsSerializableType(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t)) return true;
            if (t.IsArray) return allowCollection && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), false);
            if (IsList(t)) return allowCollection && IsSerializableType(t.GetGenericArguments()[0], false);
            if (t.IsValueType && t.Assembly == typeof(Object).Assembly) return true;
            return IsSerializableClass(t);
        }

        internal static bool IsSerializableClass(Type t)
        {
            return !t.IsGenericType && !t.IsAbstract && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t)
                && t.IsDefined(typeof(SerializableAttribute), false) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }

        internal static bool IsList(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        private static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
        {
            for (Type t = src.GetType(); t != null; t = t.BaseType)
            {
                bool engineState = t.Assembly == typeof(Object).Assembly && !EngineBases.Contains(t);
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (IsSerialized(f) || (engineState && !f.IsStatic && !f.IsInitOnly)) f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
                }
            }
        }

        private static readonly HashSet<Type> EngineBases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform) };

        private static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (v is Object o)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            if (v is UnityEventBase)
            {
                object n = Activator.CreateInstance(v.GetType());
                if (v is UnityEvent e) foreach (var p in e.m_PersistentCalls) ((UnityEvent)n).m_PersistentCalls.Add(new KeyValuePair<Object, string>((Object)CopyValue(p.Key, map, depth), p.Value));
                return n;
            }
            if (v is Array a)
            {
                Array n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                return n;
            }
            if (IsList(v.GetType()))
            {
                var n = (IList)Activator.CreateInstance(v.GetType());
                foreach (object e in (IList)v) n.Add(CopyValue(e, map, depth));
                return n;
            }
            if (depth < 8 && IsSerializableClass(v.GetType()))
            {
                object n = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
                CopyFields(v, n, map, depth + 1);
                return n;
            }
            return v;
        }
    }
}
