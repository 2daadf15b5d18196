/*
 * Episode detail panel showing the title, description and thumbnail, a start button labelled Start
 * or Resume from the save data, and chapter progress. Data must hold both EpisodeMasterData and
 * DramaMasterData, since UpdateUserStatus casts both. OnBtnStartEpisode and StartEpisode ask
 * GameManager to start the episode.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace QuavoTo
{
    public class EpisodeDetailItem : GNUIComponent
    {
        [SerializeField]
        private Text m_Title;
        [SerializeField]
        private Text m_Description;
        [SerializeField]
        private Text m_Progress;
        [SerializeField]
        private RawImageDownloader ThumbnailImage;
        [SerializeField]
        private Button StartButton;
        [SerializeField]
        private Text RubiesCounter;

        public override void Init()
        {
            base.Init();
            m_Title.SetText(string.Empty);
            m_Description.SetText(string.Empty);
            // The rubies counter is hidden by switching off its parent object.
            RubiesCounter.transform.parent.gameObject.SetActive(false);
        }

        public override void ExecuteAfterOneFrame()
        {
            base.ExecuteAfterOneFrame();
            if (Data != null && Data.ContainsKey("EpisodeMasterData")) {
                var emd = (EpisodeMasterData)Data["EpisodeMasterData"];
                SetEpisodeMasterData(emd);
            }
        }

        public void SetEpisodeMasterData(EpisodeMasterData emd)
        {
            m_Title.SetText(emd.title);
            m_Description.SetText(emd.description);
            // Image type 3 is shown directly when it is cached; otherwise type 2 is loaded first,
            // and type 3 is requested from its completion callback to replace it.
            string  url    = emd.GetUrl(3);
            if (DownloadManager.IsCached(url)) {
                ThumbnailImage.LoadImage(url, null);
            }
            else { ThumbnailImage.LoadImage(emd.GetUrl(2), () => {
                    url = emd.GetUrl(3);
                    ThumbnailImage.LoadImage(url, null);
                });
            }
            // Progress and button text are refreshed every time new master data is set.
            UpdateUserStatus();
        }


        // UI作成時に、進行状況をセット
        public void UpdateUserStatus()
        {
            var emd = (EpisodeMasterData)Data["EpisodeMasterData"];
            var dmd  = (DramaMasterData)Data["DramaMasterData"];
            // Progress shows chapter 1 when there is no save data or the save cannot be loaded.
            int chapterId = 1;
            if (GameManager.Instance.ExistsSaveData(dmd.DramaId, emd.EpisodeId)) {
                // When the running game belongs to this episode, the in-game flag is cleared, and
                // StartEpisode is called if the saved chapter differs from the episode's
                // ChapterNum.
                if (GameManager.Instance.IsInGame && GameManager.Instance.LoadedSaveData.EpisodeId == emd.EpisodeId) { // さっき立ち上げたゲームなら終了してあげないと
                    GameManager.Instance.SetOutGameFlg();
                    if (GameManager.Instance.LoadedSaveData.ChapterId != emd.ChapterNum) {
                        StartEpisode();
                    }
                }
                UserSaveData savedata = GameManager.Instance.LoadSaveData(dmd.DramaId, emd.EpisodeId);

                if (savedata != null) {
                    chapterId = savedata.ChapterId;
                }
                // Any existing save makes the button read Resume, even if the save could not be
                // loaded.
                StartButton.GetComponentInChildren<Text>().text = MasterDataManager.Instance.I18N("BUTTON_RESUME");
            }
            else {
                StartButton.GetComponentInChildren<Text>().text = MasterDataManager.Instance.I18N("BUTTON_START");
            }

            // The chapter id is format argument 0 and the episode's chapter count is argument 1; a
            // save at chapter 2 of 5 passes 2 and 5.
            m_Progress.text = System.String.Format(MasterDataManager.Instance.I18N("EPISODE_PROGRESS"), chapterId, emd.ChapterNum);
        }

        public void StartEpisode()
        {
            var emd = (EpisodeMasterData)Data["EpisodeMasterData"];
            // Starts from the episode's own DramaId, not from the drama entry in Data.
            GameManager.Instance.RequestGameStart(emd.DramaId, emd.EpisodeId);
        }

        public void OnBtnStartEpisode()
        {
            StartEpisode();
        }


    }
}
