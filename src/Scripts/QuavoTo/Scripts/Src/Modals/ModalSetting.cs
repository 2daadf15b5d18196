/*
 * Builds the settings list. Init destroys previously created rows, and ExecuteAfterOneFrame adds
 * them again under m_Content. Each row is either a separator line or a setting item prefab given a
 * title and an OnClick action, and every created object is recorded in m_SettingObjList so the
 * next Init can remove it. Rows open other modals, open external pages in the browser or, in debug
 * builds, open the debug modal.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuavoTo {
    public class ModalSetting : GNUIModal {
		[SerializeField] private Transform m_Content = default;

		/// <summary>
		/// Rows and separators created by AddLine and AddSettingItem; ClearObjects destroys all of
		/// them.
		/// </summary>
		List<GameObject> m_SettingObjList = new List<GameObject>();

		public override void Init() {
			base.Init ();
			ClearObjects();
		}

		public override void ExecuteAfterOneFrame() {
			base.ExecuteAfterOneFrame ();
			LoadItems(false);
		}

		void ClearObjects() {
			foreach(var obj in m_SettingObjList) {
				Destroy(obj);
			}
			m_SettingObjList.Clear();
		}

		void LoadItems(bool debugOpts = false) {
			// ユーザー情報
			AddSettingItem(
				title: SingletonMonoBehaviour<MasterDataManager>.Instance.I18N("USER_SETTING_TITLE"),
				item: "Items/SettingItems/UserSettingItem",
				cb: () => {
					UIManager.ShowModal(ModalName.MODAL_USER_SETTING);
				});

			// 言語切り替え
			if(SingletonMonoBehaviour<MasterDataManager>.Instance.LanguageList.Count > 1) {
				AddLine();
				AddSettingItem(
					title: SingletonMonoBehaviour<MasterDataManager>.Instance.I18N("SETTING_LANGUAGE", SingletonMonoBehaviour<UserDataManager>.Instance.UserStatus.LanguageId),
					item: "Items/SettingItems/LanguageItem",
					cb: () => {
						UIManager.ShowModal(ModalName.MODAL_LANGUAGE);
					});
			}

			// Facebook
			AddLine();
			AddSettingItem(
				title: "Facebook",
				item: "Items/SettingItems/FacebookItem",
				cb: () => {
					Application.OpenURL("https://www.facebook.com/examplestudio");
				});

			// Instagram
			AddLine();
			AddSettingItem(
				title: "Instagram",
				item: "Items/SettingItems/InstagramItem",
				cb: () => {
					Application.OpenURL("https://www.instagram.com/examplestudio");
				});

			// 利用規約
			AddLine();
			AddSettingItem(
				title: SingletonMonoBehaviour<MasterDataManager>.Instance.I18N("TERMS_TITLE"),
				item: "Items/SettingItems/TermsItem",
				cb: () => {
					Application.OpenURL("https://www.studio.example/ja/terms");
				});

			// プライバシーポリシー
			AddLine();
			AddSettingItem(
				title: SingletonMonoBehaviour<MasterDataManager>.Instance.I18N("PRIVACY_POLICY_TITLE"),
				item: "Items/SettingItems/PrivacyPolicyItem",
				cb: () => {
					Application.OpenURL("https://www.studio.example/en/privacy-poilicy");
				});

			// お問い合わせ
			AddLine();
			AddSettingItem(
				title: SingletonMonoBehaviour<MasterDataManager>.Instance.I18N("CONTACT_TITLE"),
				item: "items/SettingItems/ContactItem",
				cb: () => {
					// The user's identifier is appended as a query value and read when the row is
					// tapped, not when the list is built.
					string url = "https://support.studio.example/?user_id=" + SingletonMonoBehaviour<UserDataManager>.Instance.UserStatus.identifier;
					Application.OpenURL(url);
				});

			// Separator after the contact row, so the list ends with a line even when the debug
			// row is absent.
			AddLine();

			// デバッグ用オプション
			if(SingletonMonoBehaviour<DebugManager>.Instance.IsDebugBuild) {
				AddSettingItem(
					title: "Debug Options",
					item: "Items/SettingItem",
					cb: () => {
						UIManager.ShowModal(ModalName.MODAL_DEBUG);
					});
				AddLine();
			}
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
		/// <param name="item">Item.</param>
		/// <param name="cb">Cb.</param>
		void AddSettingItem(string title, string item = "Items/SettingItem", Action cb = null) {
			// The title and click action are handed to the loaded item as its data; cb defaults to
			// null for rows with no action.
			var data = new Dictionary<string, object>() {
				{ "title", title },
				{ "OnClick", cb }
			};
			var obj = GNUIManager.LoadUIBase(item, m_Content, data);
			m_SettingObjList.Add(obj.gameObject);
		}

		/// <summary>
		/// 設定項目トグル追加
		/// </summary>
		/// <param name="title">Title.</param>
		/// <param name="toggleVar">Toggle var.</param>
		/// <param name="cb">Cb.</param>
		void AddSettingItemToggle(string title, ref bool toggleVar, Action cb = null) {
			var data = new Dictionary<string, object>() {
				{ "title", title },
				{ "OnClick", cb }
			};
			var obj = GNUIManager.LoadUIBase("Items/SettingItemToggle", m_Content, data);
			m_SettingObjList.Add(obj.gameObject);
		}
	}
}
