/*
 * List cell for one episode that shows its title, description and type 2 thumbnail, and opens the
 * episode page when clicked.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuavoTo
{
    public class EpisodeItem : GNUIComponent
    {
        [SerializeField]
        private Text m_Title;
        [SerializeField]
        private Text m_Description;
        [SerializeField]
        private RawImageDownloader ThumbnailImage;

        public void OnClick()
        {
            // The click expects an EpisodeMasterData entry in Data.
            var emd = (EpisodeMasterData)Data["EpisodeMasterData"];
            UIManager.OpenEpisodePage(emd.EpisodeId);
        }

        public override void Init()
        {
            base.Init();
            m_Title.SetText(string.Empty);
            m_Description.SetText(string.Empty);
        }

        public override void ExecuteAfterOneFrame()
        {
            base.ExecuteAfterOneFrame();
            // Filled only when Data holds both drama and episode data, though only the episode
            // data is displayed.
            if (Data != null && Data.ContainsKey("DramaMasterData") && Data.ContainsKey("EpisodeMasterData")) {
                var dmd  = (DramaMasterData)Data["DramaMasterData"];
                var emd = (EpisodeMasterData)Data["EpisodeMasterData"];
                SetEpisodeMasterData(emd);
            }
        }

        public void SetEpisodeMasterData(EpisodeMasterData emd)
        {
            m_Title.SetText(emd.title);
            m_Description.SetText(emd.description);
            ThumbnailImage.LoadImage(emd.GetUrl(2), null);
        }

    }
}
