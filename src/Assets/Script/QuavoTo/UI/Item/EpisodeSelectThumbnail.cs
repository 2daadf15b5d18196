/*
 * Episode thumbnail that loads image type 6. On click, it asks the server to start the episode at
 * the saved chapter, then starts the game locally with a freshly loaded save.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuavoTo
{
    public class EpisodeSelectThumbnail : GNUIComponent
    {
        [SerializeField]
        private MaskImageDownloader MaskImage;

        public override void Init()
        {
            base.Init();
        }

        public override void ExecuteAfterOneFrame()
        {
            base.ExecuteAfterOneFrame();
            int thumbnailTypeId = 6;
            if (Data != null && Data.ContainsKey("EpisodeMasterData")) {
                var emd = (EpisodeMasterData)Data["EpisodeMasterData"];
                MaskImage.LoadImage(emd.GetUrl(thumbnailTypeId), null);
            }
        }

        public void OnClick()
        {
            var emd = (EpisodeMasterData)Data["EpisodeMasterData"];
            DramaMasterData dmd  = MasterDataManager.Instance.GetDramaMasterData(emd.DramaId);

            // Chapter 1 is used when the episode has no save data yet.
            int chapterId = 1;
            UserSaveData saveData = GameManager.Instance.LoadSaveData(emd.DramaId, emd.EpisodeId);
            if (saveData != null) {
                chapterId = saveData.ChapterId;
            }
            // The loading overlay is hidden on both success and failure; failure does nothing
            // else.
            GNUIBase loading = GlobalSceneManager.ShowLoading();
            ApiManager.Instance.RequestEpisodeStart(emd.DramaId, emd.EpisodeId, chapterId, 1, () => {
                if (loading != null) {
                    loading.Hide();
                }
                // ipad起動防止のため再取得
                saveData = GameManager.Instance.LoadSaveData(emd.DramaId, emd.EpisodeId);
                // The drama data was looked up before the request, from the episode's DramaId.
                GameManager.Instance.StartGame(dmd, saveData);
            }, () => {
                if (loading != null) {
                    loading.Hide();
                }
            });
        }
    }
}
