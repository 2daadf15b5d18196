/*
 * Lists drama search results from MasterDataManager. Init clears, ExecuteAfterOneFrame loads, and
 * ClearAndLoadResult does both for a new search. All created objects go into m_loadObjList for
 * clearing.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

namespace QuavoTo {
	public class SearchScreen : GNUIWindow {
		[SerializeField] private Transform m_Content = default;

		List<GameObject> m_loadObjList = new List<GameObject>();

		public override void Init() {
			base.Init ();
			ClearObjects();
		}

		public override void ExecuteAfterOneFrame() {
			base.ExecuteAfterOneFrame ();
			LoadResult();
		}

		void ClearObjects() {
			foreach(var obj in m_loadObjList) {
				Destroy(obj);
			}
			m_loadObjList.Clear();
		}

		public void ClearAndLoadResult() {
			ClearObjects();
			LoadResult();
		}

		public void LoadResult() {
			// No response and an empty result list both show the single empty-result item.
			if(SingletonMonoBehaviour<MasterDataManager>.Instance.DramaSearchResponseData == null) {
				var obj  = PrefabManager.LoadPrefab("Items/SearchEmptyResultItem", m_Content);
				m_loadObjList.Add(obj);

			} else if(SingletonMonoBehaviour<MasterDataManager>.Instance.DramaSearchResponseData.DramaList.Count > 0) {
				for(var i = 0; i < SingletonMonoBehaviour<MasterDataManager>.Instance.DramaSearchResponseData.DramaList.Count; i++) {
					SimpleDramaMasterData data = SingletonMonoBehaviour<MasterDataManager>.Instance.DramaSearchResponseData.DramaList[i];
					GNUIBase obj;
					// Separators go only between results: three dramas give item, line, item,
					// line, item, which is five objects.
					if (i > 0) {
						var lineObj = PrefabManager.LoadPrefab("Items/LineItem", m_Content);
						m_loadObjList.Add(lineObj);
					}

					var param = new Dictionary<string, object>(){
						{ "SimpleDramaMasterData", data }
					};

					// Each result prefab gets its drama data under the key SimpleDramaMasterData.
					obj = GNUIManager.LoadUIBase("Items/SearchProductItem", m_Content, param);
					m_loadObjList.Add(obj.gameObject);
				}
			} else {
				var obj  = PrefabManager.LoadPrefab("Items/SearchEmptyResultItem", m_Content);
				m_loadObjList.Add(obj);
			}
		}
	}
}
