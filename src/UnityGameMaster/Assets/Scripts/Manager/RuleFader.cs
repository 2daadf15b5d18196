using System;
using UnityEngine;

namespace QuavoTo
{
	/// <summary>
	/// Camera transition through a rule (mask) texture: the fade runs from 0 to 1 over the given time, then calls back.
	/// </summary>
	public class RuleFader : MonoBehaviour
	{
		private Texture m_rule;
		private float m_time;
		private float m_progress = 1f;
		private Action m_onComplete;

		public void Fade(Texture rule, float time, Action onComplete)
		{
			m_rule = rule;
			m_time = time;
			m_progress = 0f;
			m_onComplete = onComplete;
		}

		void Update()
		{
			if (m_progress >= 1f)
				return;

			m_progress = m_time > 0f ? Mathf.Min(1f, m_progress + Time.deltaTime / m_time) : 1f;
			if (m_progress >= 1f && m_onComplete != null)
			{
				Action onComplete = m_onComplete;
				m_onComplete = null;
				onComplete();
			}
		}
	}
}
