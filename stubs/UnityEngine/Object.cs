// Stand-in for UnityEngine.Object: names, Unity-null semantics, Instantiate, Destroy, FindObjectOfType; plus the serialization attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_Destroyed;
        internal string m_Name = "";

        public string name
        {
            get { return this is Component c ? (c.m_GameObject == null ? "" : c.m_GameObject.m_Name) : m_Name; }
            set
            {
                if (this is Component c) { if (c.m_GameObject != null) c.m_GameObject.m_Name = value; }
                else m_Name = value;
            }
        }

        private static bool IsNull(Object o) { return (object)o == null || o.m_Destroyed; }

        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public override bool Equals(object other)
        {
            if (other == null) return m_Destroyed;
            Object o = other as Object;
            return o != null && this == o;
        }

        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        public int GetInstanceID() { return GetHashCode(); }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static Object Instantiate(Object original) { return Lifecycle.Instantiate(original, null, false); }
        public static Object Instantiate(Object original, Transform parent) { return Lifecycle.Instantiate(original, parent, false); }
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Lifecycle.Instantiate(original, parent, instantiateInWorldSpace); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Lifecycle.Instantiate(original, null, false); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Lifecycle.Instantiate(original, parent, false); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Lifecycle.Instantiate(original, parent, worldPositionStays); }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object o = Lifecycle.Instantiate(original, null, false);
            Transform t = o is GameObject g ? g.transform : (o as Component)?.transform;
            if (t != null) { t.position = position; t.rotation = rotation; }
            return o;
        }

        /// <summary>Destroys at the end of the frame (or after t seconds), as Unity does.</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsNull(obj)) return;
            Lifecycle.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
        {
            if (IsNull(obj)) return;
            Lifecycle.DestroyNow(obj);
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in Lifecycle.LiveComponents(type, false)) return o;
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static Object[] FindObjectsOfType(Type type)
        {
            var list = new List<Object>(Lifecycle.LiveComponents(type, false));
            return list.ToArray();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (Object o in Lifecycle.LiveComponents(typeof(T), false)) list.Add((T)o);
            return list.ToArray();
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}
