/*
 * Banner cell that shows a masked thumbnail of a drama or episode. When tapped, it logs the click
 * and opens the matching pages, using the entries DramaGroup put in Data.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

namespace QuavoTo
{
    public class DramaGroupItem : GNUIComponent
    {
        [SerializeField]
        private MaskImageDownloader MaskImage;

        public void onClick()
        {
            if (Data != null && Data.ContainsKey("UserClickBehavior")) {
                UserClickBehavior ucb = (UserClickBehavior)Data["UserClickBehavior"];
                // Analytics is pushed before any navigation.
                AnalyticsHelper.PushData(ucb);
            }
            if (Data != null && Data.ContainsKey("DramaMasterData")) {
                var dmd = (DramaMasterData)Data["DramaMasterData"];
                UIManager.OpenDramaPage(dmd.DramaId);
            }
            // Episode items open the drama page first and then the episode page.
            if (Data != null && Data.ContainsKey("EpisodeMasterData")) {
                var emd = (EpisodeMasterData)Data["EpisodeMasterData"];
                UIManager.OpenDramaPage(emd.DramaId);
                UIManager.OpenEpisodePage(emd.EpisodeId);
            }
        }

        public override void Init()
        {
            base.Init();
        }

        public override void ExecuteAfterOneFrame()
        {
            base.ExecuteAfterOneFrame();
            // The stored thumbnail type picks which image URL is loaded for either kind of item.
            int thumb = (int)Data["thumbnail_type_id"];
            if (Data != null && Data.ContainsKey("DramaMasterData")) {
                var dmd = (DramaMasterData)Data["DramaMasterData"];
                MaskImage.LoadImage(dmd.GetUrl(thumb), null);
            }
            if (Data != null && Data.ContainsKey("EpisodeMasterData")) {
		        var emd = (EpisodeMasterData)Data["EpisodeMasterData"];
                MaskImage.LoadImage(emd.GetUrl(thumb), null);
            }
        }
    }
}
