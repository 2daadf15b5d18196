/*
 * Builds a debug menu of toggles and buttons. They switch in-game debug mode and the dev server,
 * delete cached files, and open the news modal. Others send debug API requests that reset flags or
 * assets, or grant amounts the player enters. As in the command list, rows are cleared in Init,
 * built in ExecuteAfterOneFrame, and tracked in m_SettingObjList for ClearObjects. Each network
 * action shows a loading overlay and hides it in both the success and the failure callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;
using System;
using System.Collections;
using System.Collections.Generic;
using QuavoTo;

namespace QuavoTo {
	public class ModalDebug : GNUIModal {
		[SerializeField] private Transform m_Content;

		private Texture2D texture;
		private List<UnityEngine.GameObject> m_SettingObjList = new List<UnityEngine.GameObject>();

		public override void Init() {
			base.Init();

			ClearObjects();
		}

		public override void ExecuteAfterOneFrame() {
			base.ExecuteAfterOneFrame();
			LoadItems();
		}

		void ClearObjects(){
			foreach(var obj in m_SettingObjList) {
				Destroy(obj);
			}
			m_SettingObjList.Clear();
		}

		/// <summary>
		/// Deletes the temporary cache folder, then keeps the loading overlay up for half a second
		/// before hiding it; it must run through StartCoroutine for the wait to happen.
		/// </summary>
		private IEnumerator DeleteCache() {
			GNUIBase loading = GlobalSceneManager.ShowLoading();
			FileUtil.Delete(FileIOManager.TemporaryCachePath);
			yield return new WaitForSeconds(0.5f);
			if(loading != null) loading.Hide();
		}

		void LoadItems() {
			AddSettingItemToggle("In game debug mode: ", DebugManager.Instance.InGameDebugMode, (bool newVal) => {
				DebugManager.Instance.InGameDebugMode = newVal;
			});
			AddLine();

			// The new setting is saved first, then the local and status data are loaded again, and
			// only then does the login scene reload.
			AddSettingItemToggle("use Dev Server: ", UserDataManager.Instance.UseDev, (bool newVal) => {
				UserDataManager.Instance.UseDev = newVal;
				UserDataManager.Instance.SaveUserLocalData();
				UserDataManager.Instance.LoadUserLocalData();
				UserDataManager.Instance.LoadUserStatusData();

				//ログイン画面にもどる
				GlobalSceneManager.ReloadLoginScene();
			});
			AddLine();

			AddSettingItem("Delete Cache Files", (() => {
				StartCoroutine(DeleteCache());
			}));
			AddLine();

			AddSettingItem("Open Web View", (()=>{
				UIManager.ShowModal(ModalName.MODAL_NEWS, null, null);
			}));

			AddLine();

			// On success the login scene is reloaded; on failure only the overlay is hidden.
			AddSettingItem("Init Flag", (()=>{
				GNUIBase loading = GlobalSceneManager.ShowLoading();
				ApiManager.Instance.RequestDebugInit(delegate() {
					if(loading != null) loading.Hide();

					//ログイン画面にもどる
					GlobalSceneManager.ReloadLoginScene();
				}, delegate() {
					if(loading != null) loading.Hide();
				});
			}));

			AddLine();
			AddSettingItem("Init Assets", (()=>{
				GNUIBase loading = GlobalSceneManager.ShowLoading();
				ApiManager.Instance.RequestDebugAssetInit(delegate() {
					if(loading != null) loading.Hide();
				}, delegate() {
					if(loading != null) loading.Hide();
				});
			}));

			// Accepts only text that parses as an integer greater than 0: "5" passes, while "0"
			// and "abc" fail. Both input modals below use it as their validator.
			Func<string, bool> validate = (string value) => {
				int val;
				if(int.TryParse(value, out val)) {
					if(val > 0) {
						return true;
					}
				}
				return false;
			};

			AddLine();
			// Parses the entered text again and sends a grant request with first argument 4; the
			// ticket handler below is the same with 7.
			Action<string> cbRubyOK = delegate(string value) {
				int val;
				if(int.TryParse(value, out val)) {
					GNUIBase loading = GlobalSceneManager.ShowLoading();
					ApiManager.Instance.RequestDebugAssetGrant(4, val, delegate() {
						if(loading != null) loading.Hide();
					}, delegate() {
						if(loading != null) loading.Hide();
					});
				}
			};
			AddSettingItem("Ruby付与", (()=>{
				UIManager.ShowInputModal("付与するRuby数", cbRubyOK, validate);
			}));

			AddLine();
			Action<string> cbTicketOK = delegate(string value) {
				int val;
				if(int.TryParse(value, out val)) {
					GNUIBase loading = GlobalSceneManager.ShowLoading();
					ApiManager.Instance.RequestDebugAssetGrant(7, val, delegate() {
						if(loading != null) loading.Hide();
					}, delegate() {
						if(loading != null) loading.Hide();
					});
				}
			};
			AddSettingItem("Ticket付与", (()=>{
				UIManager.ShowInputModal("付与するTicket数", cbTicketOK, validate);
			}));
		}

		void AddLine() {
			GameObject obj = PrefabManager.LoadPrefab("Items/LineItem", m_Content);
			m_SettingObjList.Add(obj);
		}

		void AddSettingItem(string title, Action cb = null) {
			Dictionary<string, object> item1_data = new Dictionary<string, object>();
			item1_data["title"] = title;
			item1_data["OnClick"] = cb;
			var item1 = GNUIManager.LoadUIBase("Items/SettingItem", m_Content, item1_data);
			m_SettingObjList.Add(item1.gameObject);
		}

		/// <summary>
		/// The toggle starts at the current setting value. Changing it calls cb with the new value,
		/// and clicking the row calls cb with the toggle's present state.
		/// </summary>
		void AddSettingItemToggle(string title, bool toggleVar, Action<bool> cb = null) {
			Dictionary<string, object> item1_data = new Dictionary<string, object>();
			var item1 = GNUIManager.LoadUIBase("Items/SettingItemToggle", m_Content, item1_data);
			var tgl = item1.GetComponentInChildren<Toggle>();
			tgl.isOn = toggleVar;

			item1_data["title"] = title;
			item1_data["OnClick"] = new Action(() => {
				if (cb != null) {
					cb(tgl.isOn);
				}
			});

			tgl.onValueChanged.AddListener((newVal) => {
				if (cb != null) {
					cb(newVal);
				}
			});

			m_SettingObjList.Add(item1.gameObject);
		}
	}
}
