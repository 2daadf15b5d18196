/*
 * Plays the tap and next animations of the in-game controls through animator triggers, each
 * resetting the other so only one is pending. The menu button opens the settings modal and the
 * home button ends the game.
 */
using UnityEngine;

namespace QuavoTo
{
	public class GameUI : GNUIGameComponent
	{
		Animator animator;

        private Animator Animator
        {
		    get
            {
		        return gameObject.GetComponentCache(ref animator);
		    }
        }

		public override void Init()
		{
			base.Init();
		}

		public void Tap()
		{
			Animator.SetTrigger("tap");
			Animator.ResetTrigger("next");
		}

		public void Next()
		{
			Animator.ResetTrigger("tap");
			Animator.SetTrigger("next");
		}

		public void OnMenu()
		{
            GameUIManager.ShowModal(ENGINE_V1_COMPONENT.GAME_SETTING_UI);
			Tap();
		}

		public void OnHome()
		{
			SingletonMonoBehaviour<GameManager>.Instance.EndGame();
		}
	}
}
