/*
 * Shows a chapter-start modal for one drama episode. From it the player can continue to the next
 * chapter, restart the current one, or go back home. Init takes the drama and episode master data
 * from the modal's Data dictionary and keeps them in fields. It then fills the title, thumbnail
 * and button labels from that data and from the saved progress. OnStartEpisode and
 * OnRestartEpisode use those fields, so they only act after Init has found both entries. Each
 * sends an API request behind a loading overlay and, on success, hides the modal and starts the
 * game from save data loaded again.
 */
using UnityEngine;
using UnityEngine.UI;
using QuavoTo;

namespace QuavoTo {
	public class ModalChapterStart : GNUIModal {
		[SerializeField] private Text m_title;
		[SerializeField] private RawImageDownloader thumbnail;

		/// <summary>
		/// Set only in Init when Data holds both keys; the button handlers check both for null
		/// before using them.
		/// </summary>
		private DramaMasterData dmd;
		private EpisodeMasterData emd;

		[SerializeField] private Text m_start_next_chapter;
		[SerializeField] private Text m_restart_chapter;

		public override void Init() {
			base.Init();
			Open();
			if(this.Data != null &&
				this.Data.ContainsKey("DramaMasterData") &&
				this.Data.ContainsKey("EpisodeMasterData")
			) {
				this.dmd = (DramaMasterData)this.Data["DramaMasterData"];
				this.emd = (EpisodeMasterData)this.Data["EpisodeMasterData"];

				if(this.emd != null) {
					// The chapter defaults to 1 when no save exists; with a save at chapter 3 the
					// labels read next chapter 4 and current chapter 3.
					int currentChapterId = 1;
					UserSaveData userSaveData = GameManager.Instance.LoadSaveData(this.dmd.DramaId, this.emd.EpisodeId, 1);
					if(userSaveData != null) {
						currentChapterId = userSaveData.ChapterId;
					}
					int nextChapterId = currentChapterId + 1;

					if(this.m_start_next_chapter != null) {
						this.m_start_next_chapter.SetText(string.Format(MasterDataManager.Instance.I18N("START_NEXT_CHAPTER"), nextChapterId.ToString()));
					}
					if(this.m_restart_chapter != null) {
						this.m_restart_chapter.SetText(string.Format(MasterDataManager.Instance.I18N("RESTART_CURRENT_CHAPTER"), currentChapterId.ToString()));
					}

					// The prologue episode shows the drama's title and images, other episodes
					// their own. If the GetUrl(3) image is not cached, the GetUrl(2) image loads
					// first and its load callback then swaps in GetUrl(3).
					if(this.dmd.PrologueEpisodeId == this.emd.EpisodeId) {
						this.m_title.SetText(this.dmd.title);
						string url = this.dmd.GetUrl(3);
						if(DownloadManager.IsCached(url)) {
							this.thumbnail.LoadImage(url, null);
						} else {
							url = this.dmd.GetUrl(2);
							this.thumbnail.LoadImage(url, delegate() {
								url = this.dmd.GetUrl(3);
								this.thumbnail.LoadImage(url, null);
							});
						}
					} else {
						this.m_title.SetText(this.emd.title);
						string url = this.emd.GetUrl(3);
						if(DownloadManager.IsCached(url)) {
							this.thumbnail.LoadImage(url, null);
						} else {
							url = this.emd.GetUrl(2);
							this.thumbnail.LoadImage(url, delegate() {
								url = this.emd.GetUrl(3);
								this.thumbnail.LoadImage(url, null);
							});
						}
					}
				}
			}
		}

		public void OnStartEpisode() {
			// The ticket check comes before the data check, so with no tickets the
			// not-enough-ticket modal shows even when Init found no data.
			if(UserDataManager.Instance.UserStatus.TicketNum > 0) {
				if(this.dmd != null && this.emd != null) {
					int chapterId = 1;
					UserSaveData userSaveData = GameManager.Instance.LoadSaveData(this.dmd.DramaId, this.emd.EpisodeId, 1);
					if(userSaveData != null) {
						chapterId = userSaveData.ChapterId;
					}
					// Requests the chapter after the saved one, e.g. saved chapter 2 opens chapter
					// 3.
					chapterId++;

					GNUIBase loading = GlobalSceneManager.ShowLoading();
					ApiManager.Instance.RequestUserStoryOpen(this.emd.DramaId, this.emd.EpisodeId, chapterId, 1, delegate() {
						if(loading != null) loading.Hide();

						this.Hide();

						// Save data is read again after the request so the game starts from the
						// stored state; if none is found the modal stays hidden and no game
						// starts.
						userSaveData = GameManager.Instance.LoadSaveData(this.emd.DramaId, this.emd.EpisodeId, 1);
						if(userSaveData != null) {
							GameManager.Instance.StartGame(this.dmd, userSaveData, null, null);
						}
					}, delegate() {
						if(loading != null) loading.Hide();
					});
				}
			} else {
				UIManager.ShowModal(ModalName.MODAL_NOT_ENOUGH_TICKET, null, null);
			}
		}

		public void OnRestartEpisode() {
			if(this.dmd != null && this.emd != null) {
				int chapterId = 1;
				UserSaveData userSaveData = GameManager.Instance.LoadSaveData(this.dmd.DramaId, this.emd.EpisodeId, 1);
				if(userSaveData != null) {
					chapterId = userSaveData.ChapterId;
				}
				// A restart needs a ticket unless the saved chapter is 1, and the request is sent
				// only after the player confirms.
				if(UserDataManager.Instance.UserStatus.TicketNum > 0 || chapterId == 1) {
					GlobalSceneManager.ShowConfirmModal(MasterDataManager.Instance.I18N("RESTART_CONFIRM_MESSAGE"), delegate() {
						GNUIBase loading = GlobalSceneManager.ShowLoading();
						ApiManager.Instance.RequestUserStoryRestart(this.dmd.DramaId, this.emd.EpisodeId, chapterId, 1, delegate() {
							if(loading != null) loading.Hide();

							this.Hide();

							userSaveData = GameManager.Instance.LoadSaveData(this.emd.DramaId, this.emd.EpisodeId, 1);
							if(userSaveData != null) {
								GameManager.Instance.StartGame(this.dmd, userSaveData, null, null);
							}
						}, delegate() {
							if(loading != null) loading.Hide();
						});
					});
					return;
				}
			}
			// Reached when the data is missing or the ticket rule fails, since the confirm path
			// returns above.
			UIManager.ShowModal(ModalName.MODAL_NOT_ENOUGH_TICKET,null,null);
		}

		public void OnBackToHome() {
			GameManager.Instance.EndGame();
		}
	}
}
