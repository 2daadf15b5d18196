/*
 * Shows the user settings list: one row with the user's identifier, followed by a separator. Init
 * clears earlier rows, ExecuteAfterOneFrame builds them, and Resume clears and rebuilds them.
 * Every row is tracked in m_SettingObjList so ClearObjects can destroy it.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

namespace QuavoTo {
	public class ModalUserSetting : GNUIModal {
		[SerializeField] private Transform m_Content = default;

		List<GameObject> m_SettingObjList = new List<GameObject>();

		public override void Init() {
			base.Init ();
			ClearObjects();
		}

		public override void ExecuteAfterOneFrame() {
			base.ExecuteAfterOneFrame ();
			LoadItems();
		}

		void ClearObjects() {
			foreach(var obj in m_SettingObjList) {
				Destroy(obj);
			}
			m_SettingObjList.Clear();
		}

		public override void Resume() {
			this.ClearObjects ();
			this.LoadItems ();
		}

		void LoadItems() {
			// ユーザーID
			string title = "ID : " + SingletonMonoBehaviour<UserDataManager>.Instance.UserStatus.identifier;
			AddSettingItem(
				title: title,
				cb: () => {
					// A TextEditor holding the identifier is used to select it and copy it to the
					// system clipboard, then a confirm modal reports the copy.
					TextEditor te = new TextEditor();
					te.text = SingletonMonoBehaviour<UserDataManager>.Instance.UserStatus.identifier;
					te.SelectAll();
					te.Copy();
					GlobalSceneManager.ShowConfirmModal(SingletonMonoBehaviour<MasterDataManager>.Instance.I18N("USER_ID_COPY_COMPLETE"), () => {
						//nothing
					});
				});

			AddLine();
		}

		/// <summary>
		/// ライン画像追加
		/// </summary>
		void AddLine() {
			var obj = PrefabManager.LoadPrefab("Items/LineItem", m_Content);
			m_SettingObjList.Add(obj);
		}

		/// <summary>
		/// 共通設定追加
		/// </summary>
		/// <param name="title">Title.</param>
		/// <param name="cb">Cb.</param>
		void AddSettingItem(string title, Action cb = null) {
			var data = new Dictionary<string, object>() {
				{ "title", title },
				{ "OnClick", cb }
			};
			var obj = GNUIManager.LoadUIBase("Items/SettingItem", m_Content, data);
			m_SettingObjList.Add(obj.gameObject);
		}

		/// <summary>
		/// 設定項目トグル追加
		/// </summary>
		/// <param name="title">Title.</param>
		/// <param name="toggleVar">Toggle var.</param>
		/// <param name="cb">Cb.</param>
		void AddSettingItemToggle(string title, bool toggleVar, Action<bool> cb = null) {
			var data = new Dictionary<string, object>() {
			};
			var obj = GNUIManager.LoadUIBase("Items/SettingItemToggle", m_Content, data);

			// The toggle starts at toggleVar. Both a change of the toggle and the item's OnClick
			// call cb with the toggle state, and cb may be null.
			var tgl = obj.GetComponentInChildren<Toggle>();
			tgl.isOn = toggleVar;

			data["title"] = title;
			data["OnClick"] = new Action(() => {
				if(cb != null) {
					cb(tgl.isOn);
				}
			});
			// The listener receives the new value, whereas the OnClick action reads tgl.isOn at
			// the moment of the click.
			tgl.onValueChanged.AddListener((bool newVal) => {
				if(cb != null) {
					cb(newVal);
				}
			});

			m_SettingObjList.Add(obj.gameObject);
		}
	}
}
