/*
 * Builds a list of the languages in the master data, with one tappable setting item per language
 * and a line item between items, and asks the server to switch language when an item is tapped.
 * Init only clears, the items are built one frame later, and Resume clears and rebuilds them.
 * Every spawned object goes into m_loadObjList so that ClearObjects can destroy the whole list
 * before a rebuild. A successful switch reloads the login scene, while a failed one only hides the
 * loading indicator.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using QuavoTo;

namespace QuavoTo {
	public class LanguagePageWindow : GNUIWindow {
		
		[SerializeField]
		private Transform m_Content;
		
		/// <summary>
		/// ロードオブジェクトのリスト
		/// </summary>
		List<GameObject> m_loadObjList = new List<GameObject>();
		
		/// <summary>
		/// 再開
		/// </summary>
		public override void Resume()
		{
			base.Resume();
			ClearObjects();
			LoadItems();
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
			LoadItems();
		}
		
		/// <summary>
		/// ロードオブジェクトを破棄
		/// </summary>
		private void ClearObjects()
		{
			foreach(var obj in m_loadObjList) {
				Destroy(obj);
			}
			m_loadObjList.Clear();
		}
		
		private void LoadItems()
		{
			List<LanguageMasterData> list = SingletonMonoBehaviour<MasterDataManager>.Instance.LanguageList;
			for(int i = 0; i < list.Count; i++) {
				// A separator goes before every item except the first, so three languages give
				// item, line, item, line, item.
				if(0 < i) {
					AddLine();
				}
				LanguageMasterData lmd = list[i];
				// lmd is declared inside the loop, so each callback captures its own entry and
				// sends that entry's LanguageId.
				AddSettingItem(lmd.Title, delegate() {
					RequestLanguageSelect(lmd.LanguageId);
				});
			}
		}
		
		private void RequestLanguageSelect(int languageId)
		{
			var loading = GlobalSceneManager.ShowLoading();
			
			SingletonMonoBehaviour<ApiManager>.Instance.RequestLanguageSelect(
				languageId,
				delegate() {
					// The loading indicator may be null, so it is checked before it is hidden in
					// both callbacks.
					if(loading != null)
						loading.Hide();
					GlobalSceneManager.ReloadLoginScene();
				},
				delegate() {
					if(loading != null)
						loading.Hide();
				}
			);
		}
		
		private void AddLine()
		{
			GameObject obj = PrefabManager.LoadPrefab("Items/LineItem", m_Content);
			m_loadObjList.Add(obj);
		}
		
		private void AddSettingItem(string title, System.Action cb = null)
		{
			Dictionary<string, object> data = new Dictionary<string, object>();
			data["title"] = title;
			data["OnClick"] = cb;
			// The setting item reads its label from "title" and its tap callback from "OnClick".
			GNUIBase ui = GNUIManager.LoadUIBase("Items/SettingItem", m_Content, data);
			m_loadObjList.Add(ui.gameObject);
		}
	}
	
}
