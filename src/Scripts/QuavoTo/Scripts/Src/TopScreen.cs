/*
 * Builds the top screen from MasterDataManager's TopDramaList. Slider-type groups go to the
 * ScrollSlider, and each recently-updated, popular or new-drama group gets a DramaGroup item under
 * Content in list order; other display types are skipped. Init builds the screen and then
 * announces any login bonus, while Resume only rebuilds.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

namespace QuavoTo {
	public class TopScreen : GNUIWindow {
		[SerializeField] private Transform Content = null;
		[SerializeField] private ScrollSlider slider = null;

		const int DRAMA_GROUP_DISPLAY_TYPE_SLIDER = 1;
		const int DRAMA_GROUP_DISPLAY_TYPE_RECENTLY_UPDATED = 2;
		const int DRAMA_GROUP_DISPLAY_TYPE_POPULARITIES = 3;
		const int DRAMA_GROUP_DISPLAY_TYPE_NEW_DRAMA = 4;

		/// <summary>
		/// Holds only DramaGroup items; the slider's banners are not in it, so ClearObjects does
		/// not destroy them.
		/// </summary>
		List<GameObject> m_DramaGroupList = new List<GameObject>();

        public override void Init()
        {
            base.Init();
			ClearObjects();
			LoadAllObject ();

			// ログインボーナスがあれば先に表示する
			if (SingletonMonoBehaviour<UserDataManager>.Instance.HasLoginBonus())
			{
				SingletonMonoBehaviour<UserDataManager>.Instance.AnnounceLoginBonus(null);
			}
        }

		void ClearObjects() {
			foreach(var obj in m_DramaGroupList) {
				Destroy (obj);
			}
			m_DramaGroupList.Clear ();
		}

		void LoadAllObject() {
			foreach(var dramaGroup in SingletonMonoBehaviour<MasterDataManager>.Instance.TopDramaList) {
				if(dramaGroup.DisplayType == DRAMA_GROUP_DISPLAY_TYPE_SLIDER) {
					slider.LoadBanners(dramaGroup);
				} else if (dramaGroup.DisplayType == DRAMA_GROUP_DISPLAY_TYPE_NEW_DRAMA) {
					LoadDramaGroup(dramaGroup);
				} else if(dramaGroup.DisplayType == DRAMA_GROUP_DISPLAY_TYPE_RECENTLY_UPDATED) {
					LoadDramaGroup(dramaGroup);
				} else if(dramaGroup.DisplayType == DRAMA_GROUP_DISPLAY_TYPE_POPULARITIES) {
					LoadDramaGroup(dramaGroup);
				}
			}
		}

		public override void Resume() {
			base.Resume();
			// Clearing before reloading keeps groups from being added twice.
			ClearObjects();
			LoadAllObject();
		}

		void LoadDramaGroup(DramaGroupData dramaGroup) {
			var data = new Dictionary<string, object>(){
				{ "DramaGroupData", dramaGroup }
			};

			GNUIBase obj = GNUIManager.LoadUIBase("Items/DramaGroup", Content, data);
			m_DramaGroupList.Add(obj.gameObject);
		}
	}
}
