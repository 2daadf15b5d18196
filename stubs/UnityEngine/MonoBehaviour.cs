// Stand-in for UnityEngine.MonoBehaviour: the base of scripts, with coroutines (lifecycle messages are sent by Lifecycle).
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Started;

        public Coroutine StartCoroutine(IEnumerator routine) { return Coroutine.Start(this, routine); }

        public void StopCoroutine(Coroutine routine) { if (routine != null && routine.m_Owner == this) routine.Stop(); }

        public void StopCoroutine(IEnumerator routine) { Coroutine.StopWhere(c => c.m_Owner == this && c.m_Root == routine); }

        public void StopAllCoroutines() { Coroutine.StopWhere(c => c.m_Owner == this); }

        public static void print(object message) { Debug.Log(message); }
    }
}
