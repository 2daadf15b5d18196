// Stand-in for UnityEngine.Component and UnityEngine.Behaviour: the owner GameObject, component lookup, enabled state.

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject == null ? null : m_GameObject.m_Transform; } }
        public bool CompareTag(string tag) { return m_GameObject.CompareTag(tag); }

        /// <summary>Called when the component is made from a prefab or scene table, to give it what its serialized form would hold.</summary>
        internal virtual void OnCreatedFromTable() { }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        internal bool m_EnabledState;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (!m_Awoken || m_Destroyed || !Lifecycle.IsLiveActive(m_GameObject)) return;
                if (value) Lifecycle.Enable(this);
                else Lifecycle.Disable(this);
            }
        }
    }
}
