/*
 * Drama detail panel showing the title, description and thumbnail; the start button and progress
 * text come from the save data of the drama's prologue episode. Data must hold DramaMasterData,
 * and the episode is looked up through PrologueEpisodeId. OnStartPrologue asks GameManager to
 * start that prologue.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace QuavoTo
{
    public class ProductDetailItem : GNUIComponent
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

        public override void Init()
        {
            base.Init();
            SetTitle(string.Empty);
            SetDescription(string.Empty);
        }

        public override void ExecuteAfterOneFrame()
        {
            base.ExecuteAfterOneFrame();
            if (Data != null && Data.ContainsKey("DramaMasterData")) {
                var dmd = (DramaMasterData)Data["DramaMasterData"];
                SetDramaMasterData(dmd);
            }
        }

        public void SetTitle(string title)
        {
            m_Title.text = title;
        }

        public void SetDescription(string desc)
        {
            m_Description.text = desc;
        }

        public void SetDramaMasterData(DramaMasterData dmd)
        {
            SetTitle(dmd.title);
            SetDescription(dmd.description);
            // Shows image type 3 at once when it is cached; otherwise loads type 2 and swaps to
            // type 3 when that load completes.
            string  url    = dmd.GetUrl(3);
            if (DownloadManager.IsCached(url)) {
                ThumbnailImage.LoadImage(url, null);
            }
            else { ThumbnailImage.LoadImage(dmd.GetUrl(2), () => {
                    url = dmd.GetUrl(3);
                    ThumbnailImage.LoadImage(url, null);
                });
            }
            UpdateUserStatus();
        }

        public void UpdateUserStatus()
        {
            var dmd  = (DramaMasterData)Data["DramaMasterData"];
            // Progress and save checks use the prologue episode only.
            int episodeId = dmd.PrologueEpisodeId;
            var emd = MasterDataManager.Instance.GetEpisodeMasterData(episodeId);

            int chapterId = 1;
            if (GameManager.Instance.ExistsSaveData(dmd.DramaId, emd.EpisodeId)) {
                // If the running game is this prologue, the in-game flag is cleared; when its
                // saved chapter differs from the episode's ChapterNum, the prologue is requested
                // again.
                if (GameManager.Instance.IsInGame && GameManager.Instance.LoadedSaveData.EpisodeId == episodeId) { // さっき立ち上げたゲームなら終了してあげないと
                    GameManager.Instance.SetOutGameFlg();
                    if (GameManager.Instance.LoadedSaveData.ChapterId != emd.ChapterNum) {
                        OnStartPrologue();
                    }
                }
                UserSaveData savedata = GameManager.Instance.LoadSaveData(dmd.DramaId, emd.EpisodeId);
                if (savedata != null) {
                    chapterId = savedata.ChapterId;
                }
                // A save for the prologue gives Resume; the chapter stays 1 if the save cannot be
                // loaded.
                StartButton.GetComponentInChildren<Text>().text = MasterDataManager.Instance.I18N("BUTTON_RESUME");
            }
            else {
                // Without a save, a drama with more than one episode labels the button Prologue,
                // and a one-episode drama gets Start.
                if (dmd.EpisodeList.Count > 1) {
                    StartButton.GetComponentInChildren<Text>().text = MasterDataManager.Instance.I18N("BUTTON_PROLOGUE");
                }
                else {
                    StartButton.GetComponentInChildren<Text>().text = MasterDataManager.Instance.I18N("BUTTON_START");
                }
            }

            // Argument 0 is the current chapter and argument 1 is the prologue's chapter count;
            // with no save, these are 1 and ChapterNum.
            m_Progress.text = System.String.Format(MasterDataManager.Instance.I18N("EPISODE_PROGRESS"), chapterId, emd.ChapterNum);
        }

        public void OnStartPrologue()
        {
            DramaMasterData dmd   = (DramaMasterData)Data["DramaMasterData"];
            GameManager.Instance.RequestGameStart(dmd.DramaId, dmd.PrologueEpisodeId);
        }
    }
}
