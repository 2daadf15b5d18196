/*
 * Builds one titled row of drama banners. ExecuteAfterOneFrame reads a DramaGroupData from Data,
 * shows its translated name and loads one item per banner into Content. Each item receives episode
 * or drama master data, the thumbnail type and a UserClickBehavior, which DramaGroupItem sends to
 * analytics when tapped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

namespace QuavoTo
{
    public class DramaGroup : GNUIComponent
    {
        [SerializeField]
        private Text m_Title;
        [SerializeField]
        private Transform  Content;

        public override void Init()
        {
            base.Init();
            // The title starts empty until the data arrives a frame later.
            SetTitle(string.Empty);
        }


        public override void ExecuteAfterOneFrame()
        {
            base.ExecuteAfterOneFrame();
            // Without a DramaGroupData entry, the group stays empty with a blank title.
            if (Data != null && Data.ContainsKey("DramaGroupData")) {
                var dramaGroupData = (DramaGroupData)Data["DramaGroupData"];
                var title = MasterDataManager.Instance.I18N(dramaGroupData.Name);
                SetTitle(title);

                // 1-based position of each banner, stored in UserClickBehavior; three banners get
                // orders 1, 2 and 3.
                int order = 1;
                foreach (var banner in dramaGroupData.BannerList) {
                    int episodeId  = banner["episode_id"];
                    int dramaId    = banner["drama_id"];
                    int thumbnailType  = banner["thumbnail_type_id"];

                    IDictionary<string, object> itemData = new Dictionary<string, object>();
                    // A positive episode_id links the item to that episode; zero or less falls
                    // back to the drama given by drama_id.
                    if (episodeId > 0) {
                        var emd = MasterDataManager.Instance.GetEpisodeMasterData(episodeId);
                        itemData["EpisodeMasterData"] = emd;
                    }
                    else {
                        var dmd = MasterDataManager.Instance.GetDramaMasterData(dramaId);
                        itemData["DramaMasterData"] = dmd;
                    }
                    // The group is recorded under the translated title, not the raw name key.
                    itemData["UserClickBehavior"] = new UserClickBehavior(){ did = dramaId, eid = episodeId, thtype = thumbnailType, group = title, order = order};
                    itemData["thumbnail_type_id"]  = thumbnailType;
                    string iname = "Items/DramaGroupItem";
                    // DramaBanner thumbnails use the plain group item; every other type uses the
                    // horizontal item.
                    if (thumbnailType != DramaMasterData.ImageType.DramaBanner) {
                        iname = "Items/DramaHorizontalGroupItem";
                    }
                    // An ItemName entry in Data overrides the chosen prefab for every banner.
                    if (Data.ContainsKey("ItemName")) {
                        iname = (string)Data["ItemName"];
                    }
                    GNUIManager.LoadUIBase(iname, Content, itemData);
                    order++;
                }
            }
        }

        public void SetTitle(string title)
        {
            m_Title.text = title;
        }
    }
}
