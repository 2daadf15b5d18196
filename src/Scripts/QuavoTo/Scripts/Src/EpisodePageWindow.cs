/*
 * Shows the detail of one episode, whose id comes from the window's Data under "episode_id". Init
 * clears earlier items, ExecuteAfterOneFrame loads the detail item, and Resume clears and reloads
 * it, so only the objects in m_loadObjList are destroyed and rebuilt each time. OnSetting opens
 * the episode setting modal and resumes the window when it closes, and a long rightward swipe goes
 * back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace QuavoTo {
    public class EpisodePageWindow : GNUIWindow, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler
    {
        [SerializeField] private Transform m_Content = default;

        /// <summary>
        /// Horizontal drag distance in pixels for the current gesture: reset on drag start, summed
        /// on each drag event, read on drag end.
        /// </summary>
        float swipeDistance = 0.0f;
        /// <summary>
        /// Objects created by LoadObj, kept so ClearObjects can destroy them before a reload.
        /// </summary>
        List<GameObject> m_loadObjList = new List<GameObject>();

        public override void Resume()
        {
            base.Resume();
            ClearObjects();
            LoadObjects();
        }
        public override void Init()
        {
            base.Init();
            ClearObjects();
        }
        public override void ExecuteAfterOneFrame()
        {
            base.ExecuteAfterOneFrame();
            LoadObjects();
        }

        void LoadObjects()
        {
            if (this.Data != null && Data.ContainsKey("episode_id"))
            {
                // Unboxing cast: the stored value must be a boxed int, or the cast throws.
                var episodeId = (int)Data["episode_id"];
                this.RequestEpisodeDetail(episodeId);
            }
        }

        void ClearObjects()
        {
            foreach (var obj in m_loadObjList)
            {
                Destroy(obj);
            }
            m_loadObjList.Clear();
        }

        void RequestEpisodeDetail(int episode_id)
        {
            var episode = SingletonMonoBehaviour<MasterDataManager>.Instance.GetEpisodeMasterData(episode_id); 

            // An unknown id leaves the window by going back instead of building an empty page.
            if (episode != null)
            {
                this.LoadObj(episode.EpisodeId);
            }
            else
            {
                // あってはならないケース
                UIManager.OnBackWindow();
            }
            
        }

        void LoadObj(int episodeId)
        {
            // The episode is looked up again by id and passed with its drama master data to the
            // EpisodeDetailItem prefab placed under m_Content.
            EpisodeMasterData episode = SingletonMonoBehaviour<MasterDataManager>.Instance.GetEpisodeMasterData(episodeId);

            DramaMasterData dramaMaster = SingletonMonoBehaviour<MasterDataManager>.Instance.GetDramaMasterData(episode.DramaId);
            var data = new Dictionary<string, object>(){
                { "EpisodeMasterData", episode },
                { "DramaMasterData", dramaMaster }
            };

            GNUIBase obj = GNUIManager.LoadUIBase("Items/EpisodeDetailItem", m_Content, data);
            m_loadObjList.Add(obj.gameObject);
        }

        public void OnSetting() {

            if (this.Data != null && Data.ContainsKey("episode_id"))
            {
                var episodeId = (int)Data["episode_id"];

                var episode = SingletonMonoBehaviour<MasterDataManager>.Instance.GetEpisodeMasterData(episodeId);

                if (episode != null)
                {
                    DramaMasterData dramaMaster = SingletonMonoBehaviour<MasterDataManager>.Instance.GetDramaMasterData(episode.DramaId);

                    var data = new Dictionary<string, object>(){
                        { "EpisodeMasterData", episode },
                        { "DramaMasterData", dramaMaster }
                    };

                    // ctx menu
                    UIManager.ShowModal(ModalName.MODAL_EPISODE_SETTING, data, (IDictionary<string, object> resultData) => {
                        // Rebuilds the detail item so changes made in the modal are shown.
                        this.Resume();
                    });
                }
            }

        }


        public void OnPointerClick(PointerEventData eventData) {
        }
        public void OnBeginDrag(PointerEventData eventData)
        {
            swipeDistance = 0.0f;
        }

        public void OnDrag(PointerEventData eventData)
        {
            swipeDistance += eventData.delta.x;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // Leftward moves give negative deltas, so only a net rightward drag counts: moves of
            // +120 and +90 total 210 and go back, while +120 and -30 total 90 and do nothing.
            if (swipeDistance > 200.0f)
            {
                // 左から右へスワイプしたら戻る
                UIManager.OnBackWindow();
            }
        }
    }
}
