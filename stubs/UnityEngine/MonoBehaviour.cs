// Stand-in for UnityEngine.MonoBehaviour: the base of scripts, with coroutines (lifecycle messages are sent by Lifecycle).
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Started;

        public Coroutine StartCoroutine(IEnumerator routine) { return Coroutine.Start(this, routine); }

        public void StopAllCoroutines() { Coroutine.StopWhere(c => c.m_Owner == this); }
    }
}
