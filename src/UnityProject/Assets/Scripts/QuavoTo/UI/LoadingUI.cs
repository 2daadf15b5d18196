using UnityEngine;
using UnityEngine.UI;

namespace QuavoTo
{
	/// <summary>
	/// The in-game loading screen shown while the chapter's assets download.
	/// </summary>
	public class LoadingUI : GNUIGameComponent
	{
		[SerializeField]
		private Text m_Progress;

		public override void Init()
		{
			base.Init();
			Progress(0f);
		}

		public void Progress(float progress)
		{
			m_Progress.text = (int)(progress * 100) + "%";
		}
	}
}
