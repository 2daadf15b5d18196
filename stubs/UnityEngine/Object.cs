// Stand-in for UnityEngine.Object: names, Unity-null semantics, Instantiate, Destroy, FindObjectOfType; plus the serialization attributes.
using System;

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

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static T Instantiate<T>(T original) where T : Object { return (T)Lifecycle.Instantiate(original, null, false); }

        /// <summary>Destroys at the end of the frame (or after t seconds), as Unity does.</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsNull(obj)) return;
            Lifecycle.ScheduleDestroy(obj, t);
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in Lifecycle.LiveComponents(type, false)) return o;
            return null;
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
