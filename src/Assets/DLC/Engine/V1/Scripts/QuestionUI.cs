using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuavoTo
{
	/// <summary>
	/// The choice screen: one item a choice of the ChoiceStartCommand; the picked choice's branch runs next.
	/// </summary>
	public class QuestionUI : GNUIModal
	{
		[SerializeField]
		private Transform m_Content;
		private V1.ChoiceStartCommand m_choiceStart;

		public override void ExecuteAfterOneFrame()
		{
			base.ExecuteAfterOneFrame();
			if (Data == null || !Data.ContainsKey("ChoiceStartCommand"))
				return;

			m_choiceStart = (V1.ChoiceStartCommand)Data["ChoiceStartCommand"];
			for (int i = 0; i < m_choiceStart.choices.Count; i++)
			{
				int index = i;
				Dictionary<string, object> param = new Dictionary<string, object>();
				param["title"] = GameManager.ReplacePlayerName(m_choiceStart.choices[i].Text);
				param["OnClick"] = new Action(() => OnChoice(index));
				GNUIManager.LoadUIBase("Items/SettingItem", m_Content, param);
			}
		}

		/// <summary>
		/// Picks the choice at index (0 = first): the thread goes on after that choice.
		/// </summary>
		public void OnChoice(int index)
		{
			SingletonMonoBehaviour<GameManager>.Instance.JumpCommand(m_choiceStart.choices[index].Id + 1);
			Hide();
		}
	}
}
