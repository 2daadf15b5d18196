using UnityEngine;
using UnityEngine.UI;

namespace QuavoTo
{
	/// <summary>
	/// Debug overlay of the game scene: shows the running command; visible when the debug info is on.
	/// </summary>
	public class InGameDebugUI : GNUIGameComponent
	{
		[SerializeField]
		private Text m_Info;

		public override void Init()
		{
			base.Init();
			gameObject.SetActive(SingletonMonoBehaviour<DebugManager>.Instance.ShowDebugInfo);
		}

		void Update()
		{
			CommandThread thread = SingletonMonoBehaviour<GameManager>.Instance.ActiveThread;
			if (thread != null && thread.Commands != null)
				m_Info.text = "COMMAND " + thread.CommandId + " / " + thread.Commands.Count;
		}
	}
}
