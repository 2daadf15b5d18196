/*
 * Shows a thumbnail for each matching episode of the drama found by
 * GameManager.Instance.CurrentDramaId, built as soon as the modal is initialized.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using QuavoTo;

namespace QuavoTo {
	public class ModalEpisodeSelect : GNUIModal {
		[SerializeField] private Transform m_ThumbnailContent;

		public override void Init() {
			base.Init();

			LoadItems();
		}

		void LoadItems() {
			int dramaId = GameManager.Instance.CurrentDramaId;
			var drama = MasterDataManager.Instance.GetDramaMasterData(dramaId);
			foreach(var emd in drama.EpisodeList) {
				// Only episodes with EpisodeTypeId 1 get a thumbnail, and each receives its
				// EpisodeMasterData through the item's data dictionary.
				if(emd.EpisodeTypeId == 1) {
					Dictionary<string, object> item1_data = new Dictionary<string, object>();
					item1_data["EpisodeMasterData"] = emd;
					GNUIManager.LoadUIBase("Items/EpisodeSelectThumbnail", m_ThumbnailContent, item1_data);
				}
			}
		}
	}
}
