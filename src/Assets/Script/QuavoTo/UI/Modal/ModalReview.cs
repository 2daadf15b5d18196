/*
 * Star-rating review prompt. Opening it stamps the current time as the last popup time. The static
 * IsOpenPopup uses that stamp to decide when to show the prompt again, and clears the reviewed
 * flag after nine weeks. Submitting logs the star count. Five stars mark the user as reviewed and
 * open the store page; fewer stars show a thank-you confirmation and close the prompt afterwards.
 */
using UnityEngine;
using UnityEngine.UI;


namespace QuavoTo
{
	public class ModalReview : GNUIModal
	{
		[SerializeField]
		private Button[] stars;
		
		[SerializeField]
		private Sprite defaultSprite;

		[SerializeField]
		private Sprite pressedSprite;

		private int starNum;
        
		private const double interval = 604800; //7day
		private const double resetInterval = 60*60*24*63; // 9week
        
		void Awake()
		{
			UserDataManager.Instance.UserLocal.LastPopupReviewAt = TimeUtil.SecondsSinceEpoch;
			UserDataManager.Instance.SaveUserLocalData();
		}

		/// <summary>
		/// For example, 8 days since the last popup is 691200 seconds, above the 604800 threshold,
		/// so this returns true unless the user has already reviewed. Past 5443200 seconds the
		/// reviewed flag is cleared first, so it returns true again.
		/// </summary>
		public static bool IsOpenPopup()
		{
			double sec = TimeUtil.SecondsSinceEpoch - UserDataManager.Instance.UserLocal.LastPopupReviewAt;

			if (sec > resetInterval)
			{
				UserDataManager.Instance.UserLocal.IsReviewed = false;
				UserDataManager.Instance.SaveUserLocalData();
			}

			return !UserDataManager.Instance.UserLocal.IsReviewed && sec > interval;
		}

		public override void Init()
		{
			base.Init();
			starNum = 0;
		}

		/// <summary>
		/// Fills the stars below the given count: with star 3, the first three buttons get the
		/// pressed sprite and the rest get the default one.
		/// </summary>
		public void OnReview(int star)
		{
			starNum = star;
			for (int i=0;i<stars.Length;i++)
			{
				if (i < star)
				{
					stars[i].image.sprite = pressedSprite;
				}
				else
				{
					stars[i].image.sprite = defaultSprite;
				}
			}
		}

		public void OnSubmit()
		{
			///記録
			ReviewAnalyticsData analyticsData = new ReviewAnalyticsData(){ star = starNum };

			AnalyticsHelper.PushData(analyticsData);

			if (starNum == 5)
			{
				UserDataManager.Instance.UserLocal.IsReviewed = true;
				UserDataManager.Instance.SaveUserLocalData();

				Hide();

				Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.storyapp");
			}
			else
			{
				///thank you message
				GlobalSceneManager.ShowConfirmModal(MasterDataManager.Instance.I18N("REVIEW_THANK_YOU_MESSAGE"), () =>
				{
					Hide();	
				});
			}
		}

		public void OnCancel()
		{
			Hide();
		}
	}
}
