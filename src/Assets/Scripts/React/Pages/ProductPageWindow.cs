/*
 * Shows the page for one drama whose id comes from Data["drama_id"]: a detail item, followed by
 * episode items with line items between them. If the master data lacks the drama, it is fetched
 * through the product page API first, and a failed request goes back a window. Init clears,
 * ExecuteAfterOneFrame builds, and Resume clears and rebuilds; closing the settings modal also
 * calls Resume so that changes show. A horizontal drag that adds up to more than 200 to the right
 * also goes back.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using QuavoTo;
using UnityEngine.EventSystems;

namespace QuavoTo {
	public class ProductPageWindow : GNUIWindow, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler {
		
		[SerializeField]
		private Transform m_Content;
		
		/// <summary>
		/// ロードオブジェクトのリスト
		/// </summary>
		List<GameObject> m_ObjList = new List<GameObject>();
		
		/// <summary>
		/// 再開
		/// </summary>
		public override void Resume()
		{
			base.Resume();
			ClearObjects();
			LoadObjects();
		}
		
		/// <summary>
		/// 初期化
		/// </summary>
		public override void Init()
		{
			base.Init();
			ClearObjects();
		}
		
		/// <summary>
		/// 1フレーム後に実行
		/// </summary>
		public override void ExecuteAfterOneFrame()
		{
			base.ExecuteAfterOneFrame();
			LoadObjects();
		}

		private void LoadObjects()
		{
			if(Data != null && Data.ContainsKey("drama_id")) {
				// The cast unboxes the stored value and throws if it is not a boxed int.
				int drama_id = (int)Data["drama_id"];
				RequestProductDetail(drama_id);
			}
		}

		private void RequestProductDetail(int drama_id)
		{
			DramaMasterData dmd = SingletonMonoBehaviour<MasterDataManager>.Instance.GetDramaMasterData(drama_id);
			if(dmd == null) {		// プロダクトページ API で追加で取得
				// The success callback looks the drama up again, on the basis that the request has
				// filled the master data; LoadObj then reads dmd without a null check.
				SingletonMonoBehaviour<ApiManager>.Instance.RequestProductPage(
					drama_id,
					delegate() {
						// リクエスト後ドラママスター情報を再取得
						dmd = SingletonMonoBehaviour<MasterDataManager>.Instance.GetDramaMasterData(drama_id);
						// オブジェクトを作成
						LoadObj(dmd);
					},
					delegate() {
						// 前の画面に戻る
						UIManager.OnBackWindow();
					}
				);
			}
			else {
				// オブジェクトを作成
				LoadObj(dmd);
			}
		}
		
		/// <summary>
		/// ロードオブジェクトを破棄
		/// </summary>
		public void ClearObjects()
		{
			foreach(var obj in m_ObjList) {
				Destroy(obj);
			}
			m_ObjList.Clear();
		}

		/// <summary>
		/// エピソードページを開く
		/// </summary>
		public void OnEpisode()
		{
			UIManager.ChangeWindow(WindowName.EPISODE_PAGE, null, null);
		}

		/// <summary>
		/// 設定モーダルを開く
		/// </summary>
		public void OnSetting()
		{
			if(Data != null && Data.ContainsKey("drama_id")) {
				int drama_id = (int)Data["drama_id"];
				DramaMasterData dmd = SingletonMonoBehaviour<MasterDataManager>.Instance.GetDramaMasterData(drama_id);
				if(dmd != null) {
					IDictionary<string, object> ArgDic = new Dictionary<string, object> {
						{ "DramaMasterData", dmd },
					};
					// The modal's close callback calls Resume, which clears and rebuilds the list
					// with the updated master data.
					UIManager.ShowModal(ModalName.MODAL_PRODUCT_SETTING, ArgDic, delegate(IDictionary<string, object> data) {
						Resume();
					});
				}
			}
		}

		private void LoadObj(DramaMasterData dmd)
		{
			GNUIBase ui;
			IDictionary<string, object> argDic;
			
			// 作品詳細
			argDic = new Dictionary<string, object> {
				{ "DramaMasterData", dmd },
			};
			
			ui = GNUIManager.LoadUIBase("Items/ProductDetailItem", m_Content, argDic);
			m_ObjList.Add(ui.gameObject);
			
			// With exactly one episode only the detail item is shown.
			if(1 == dmd.EpisodeList.Count) {
				// エピソードがひとつの場合、作品詳細だけなので、以下の処理は行わない
				return;
			}
			
			// j counts only the episodes actually shown, so CHARGE episodes get neither an item
			// nor a separator; for types normal, CHARGE, normal the page shows episode, line,
			// episode.
			int j = 0;
			for(int i = 0; i < dmd.EpisodeList.Count; i++) {
				EpisodeMasterData emd = dmd.EpisodeList[i];
				if(emd.EpisodeTypeId == (int)EpisodeMasterData.EPISODE_TYPE.CHARGE) {
					continue;
				}
				
				if(0 < j) {		// 2つ目いこう、区切り線
					GameObject line = PrefabManager.LoadPrefab("Items/LineItem", m_Content);
					m_ObjList.Add(line);
				}
				
				// エピソード
				argDic = new Dictionary<string, object> {
					{ "DramaMasterData", dmd },
					{ "EpisodeMasterData", emd },
				};
				
				ui = GNUIManager.LoadUIBase("Items/EpisodeItem", m_Content, argDic);
				m_ObjList.Add(ui.gameObject);
				
				j++;
			}
		}

		/// <summary>
		/// Running sum of the horizontal pointer movement since the current drag began.
		/// </summary>
		float swipeDistance = 0;

		public void OnPointerClick(PointerEventData eventData)
		{
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
			// Reset here so that each drag is measured on its own.
			swipeDistance = 0;
		}

		public void OnDrag(PointerEventData eventData)
		{
			// Rightward movement adds and leftward movement subtracts, so a drag that goes back
			// and forth can cancel out.
			swipeDistance += eventData.delta.x;
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			// For example, deltas of 80, 90 and 50 add up to 220 and trigger a back; 80, 90 and
			// -50 add up to 120 and do nothing.
			if( swipeDistance > 200f ) {
				UIManager.OnBackWindow();
			}
		}
	}
}
