/*
 * Shows a coming-soon modal for an episode, with its title, thumbnail, schedule label and a
 * countdown, and lets the player restart the current chapter. Init reads the drama and episode
 * master data from Data without storing them, and OnRestartEpisode reads them from Data again.
 * Update calls Refresh every frame, and Refresh rewrites the countdown from
 * UserStoryStatus.nextTimestamp and the current time.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using QuavoTo;

namespace QuavoTo {
	public class ModalComingSoon : GNUIModal {
		[SerializeField] private Text m_CoolDownTime;
		[SerializeField] private Text m_title;
		[SerializeField] private Text m_schedule;
		[SerializeField] private RawImageDownloader thumbnail;

		[SerializeField] private Text m_restart_chapter;

		public override void Init() {
			base.Init();
			Open();
			if(this.Data != null &&
				this.Data.ContainsKey("DramaMasterData") &&
				this.Data.ContainsKey("EpisodeMasterData")
			) {
				DramaMasterData dmd = (DramaMasterData)this.Data["DramaMasterData"];
				EpisodeMasterData emd = (EpisodeMasterData)this.Data["EpisodeMasterData"];

				if(emd != null) {
					// Defaults to chapter 1 when no save exists; this number feeds the restart
					// label here and the restart request in OnRestartEpisode.
					int chapterId = 1;
					UserSaveData userSaveData = GameManager.Instance.LoadSaveData(dmd.DramaId, emd.EpisodeId, 1);
					if(userSaveData != null) {
						chapterId = userSaveData.ChapterId;
					}

					this.m_restart_chapter.SetText(string.Format(MasterDataManager.Instance.I18N("RESTART_CURRENT_CHAPTER"), chapterId.ToString()));
					// Daily and weekly episode types get their localized schedule text; any other
					// type clears the label.
					if(emd.EpisodeTypeId == (int)EpisodeTypeEnum.DAILY_DRAMA) {
						this.m_schedule.SetText(MasterDataManager.Instance.I18N("DAILY_TEXT"));
					} else if(emd.EpisodeTypeId == (int)EpisodeTypeEnum.WEEKLY_DRAMA) {
						this.m_schedule.SetText(MasterDataManager.Instance.I18N("WEEKLY_TEXT"));
					} else {
						this.m_schedule.SetText(string.Empty);
					}

					// The prologue episode shows the drama's title and images, other episodes
					// their own. An uncached GetUrl(3) image is preceded by the GetUrl(2) one,
					// which its load callback then replaces.
					if(dmd.PrologueEpisodeId == emd.EpisodeId) {
						this.m_title.SetText(dmd.title);
						string url = dmd.GetUrl(3);
						if(DownloadManager.IsCached(url)) {
							this.thumbnail.LoadImage(url, null);
						} else {
							url = dmd.GetUrl(2);
							this.thumbnail.LoadImage(url, delegate() {
								url = dmd.GetUrl(3);
								this.thumbnail.LoadImage(url, null);
							});
						}
					} else {
						this.m_title.SetText(emd.title);
						string url = emd.GetUrl(3);
						if(DownloadManager.IsCached(url)) {
							this.thumbnail.LoadImage(url, null);
						} else {
							url = emd.GetUrl(2);
							this.thumbnail.LoadImage(url, delegate() {
								url = emd.GetUrl(3);
								this.thumbnail.LoadImage(url, null);
							});
						}
					}
				}
			}
		}

		public void OnRestartEpisode() {
			if(this.Data != null &&
				this.Data.ContainsKey("DramaMasterData") &&
				this.Data.ContainsKey("EpisodeMasterData")
			) {
				DramaMasterData dmd = (DramaMasterData)this.Data["DramaMasterData"];
				EpisodeMasterData emd = (EpisodeMasterData)this.Data["EpisodeMasterData"];

				if(dmd != null && emd != null) {
					int chapterId = 1;
					UserSaveData userSaveData = GameManager.Instance.LoadSaveData(dmd.DramaId, emd.EpisodeId, 1);
					if(userSaveData != null) {
						chapterId = userSaveData.ChapterId;
					}

					// A ticket is needed unless the saved chapter is 1; otherwise the
					// not-enough-ticket modal shows. When the data is missing nothing happens.
					if(UserDataManager.Instance.UserStatus.TicketNum > 0 || chapterId == 1) {
						GlobalSceneManager.ShowConfirmModal(MasterDataManager.Instance.I18N("RESTART_CONFIRM_MESSAGE"), delegate() {
							GNUIBase loading = GlobalSceneManager.ShowLoading();
							ApiManager.Instance.RequestUserStoryRestart(dmd.DramaId, emd.EpisodeId, chapterId, 1, delegate() {
								if(loading != null) loading.Hide();

								this.Hide();

								// After a successful restart the save is reloaded and the game
								// starts from it; the modal is hidden either way.
								userSaveData = GameManager.Instance.LoadSaveData(emd.DramaId, emd.EpisodeId, 1);
								if(userSaveData != null) {
									GameManager.Instance.StartGame(dmd, userSaveData, null, null);
								}
							}, delegate() {
								if(loading != null) loading.Hide();
							});
						});
					} else {
						UIManager.ShowModal(ModalName.MODAL_NOT_ENOUGH_TICKET,null,null);
					}
				}
			}
		}

		private void Update() {
			Refresh();
		}

		public void Refresh() {
			double now = TimeUtil.SecondsSinceEpoch;
			// Seconds left until nextTimestamp, with the current time truncated to whole seconds;
			// a negative result is clamped to 0.
			int next_remaining = (int)(UserDataManager.Instance.UserStoryStatus.nextTimestamp - (long)now);
			next_remaining = next_remaining > 0 ? next_remaining : 0;
			if(next_remaining>0) {
				TimeSpan t = TimeSpan.FromSeconds (next_remaining);
				// Days appear only when at least one full day remains: 90061 seconds shows
				// 01:01:01:01, 3725 shows 01:02:05, and 0 shows 00:00:00.
				if(t.Days > 0) {
					string result = string.Format("{0:D2}:{1:D2}:{2:D2}:{3:D2}", t.Days, t.Hours, t.Minutes, t.Seconds);
					m_CoolDownTime.text = result;
				} else {
					string result = string.Format("{0:D2}:{1:D2}:{2:D2}", t.Hours, t.Minutes, t.Seconds);
					m_CoolDownTime.text = result;
				}
			} else {
				string result = string.Format("{0:D2}:{1:D2}:{2:D2}", 0, 0, 0);
				m_CoolDownTime.text = result;
			}
		}
	}
}
