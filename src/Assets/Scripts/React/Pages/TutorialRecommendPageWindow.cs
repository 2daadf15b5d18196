/*
 * Shows the recommended dramas as thumbnails during the tutorial, and acts as the modal host that
 * GlobalSceneManager uses through IModalInterface, placing confirm and loading modals under
 * m_modalObj. Start runs Init, registers this window with GlobalSceneManager and starts the base
 * coroutine. Init loads the thumbnails without clearing, and Resume destroys the existing
 * thumbnails before loading again.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using QuavoTo;

namespace QuavoTo {
public class TutorialRecommendPageWindow : GNUIWindow, GlobalSceneManager.IModalInterface {

	[SerializeField]
	private Transform m_ThumbnailContent;
	[SerializeField]
	private Transform m_modalObj;
	private GNUIBase m_modal;

	/// <summary>
	/// 開始
	/// </summary>
	public void Start()
	{
		// Init is called from Start, so the thumbnails are built as soon as the object starts.
		Init();
		
		GlobalSceneManager.RegisterModalInterface(this);
		
		GNUIManager.InitBaseCoroutine (this);
	}

	/// <summary>
	/// 再開
	/// </summary>
	public override void Resume()
	{
		base.Resume();
		m_ThumbnailContent.DestroyChildren();
		LoadItems();
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public override void Init()
	{
		base.Init();
		LoadItems();
	}

	private void LoadItems()
	{
		// Position is 1-based: the first thumbnail's click record gets order 1, the second gets 2,
		// and so on.
		int order = 1;
		foreach(RecommendDramaData data in SingletonMonoBehaviour<MasterDataManager>.Instance.RecommendDramaList) {
			Dictionary<string, object> dic = new Dictionary<string, object> {
				{ "DramaMasterData", SingletonMonoBehaviour<MasterDataManager>.Instance.GetDramaMasterData(data.DramaId) },
				{ "title", data.Title },
				{ "UserClickBehavior", new UserClickBehavior() {
					did = data.DramaId,
					eid = 0,	// ウソだけど、チュートリアルおすすめはドラマIDだけ必要なので eid は 0 で送る
					thtype = DramaMasterData.ImageType.DramaBanner,
					group = "TUTORIAL_RECOMMEND",
					order = order
					} }
			};
			
			GNUIManager.LoadUIBase("Items/TutorialThumbnail", m_ThumbnailContent, dic);
			
			order++;
		}
	}

	public void ShowConfirmModal(string message, Action cbOk)
	{
		IDictionary<string, object> ArgDic = new Dictionary<string, object> () {
			{ "cbOk", cbOk },
			{ "message", message }
		};

		// The confirm modal is created once and reused, and each call only reinitialises it with
		// the new message and callback.
		if (m_modal == null) {
			m_modal = GNUIManager.LoadUIBase (ModalName.MODAL_CONFIRM, m_modalObj, null, false);
		}

		GNUIManager.InitialiseUI (m_modal, ArgDic);
	}
	
	public void ShowShop(IDictionary<string, object> param)
	{
	}
	
	// ロード中(ロックのみ)
	public GNUIBase ShowLoading(){
		IDictionary<string, object> ArgDic = new Dictionary<string, object> () {
		};
		// A new loading modal is created on every call, so the caller must keep the returned
		// object in order to hide it.
		GNUIBase loadingModal = GNUIManager.LoadUIBase (ModalName.MODAL_LOADING, m_modalObj, null, false);
		GNUIManager.InitialiseUI (loadingModal, ArgDic);

		return loadingModal;
	}
}

}
