/*
 * Lists the commands of the game's active thread as clickable rows. The row matching the thread's
 * current command id is shown in red, and clicking a row resumes the game at that command. Init
 * clears old rows and the list is built one frame later in ExecuteAfterOneFrame, while Resume
 * clears and rebuilds at once. Each row created is kept in m_SettingObjList so ClearObjects can
 * destroy it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using QuavoTo;

namespace QuavoTo {
	public class ModalCommandList : GNUIModal {
		[SerializeField] private Transform m_Content;

		private List<UnityEngine.GameObject> m_SettingObjList = new List<UnityEngine.GameObject>();

		/// <summary>
		/// Falls back to an empty list when there is no active thread or it has no commands, and
		/// LoadItems then adds no rows.
		/// </summary>
		private List<Command> CMDS {
			get {
				if(GameManager.Instance.ActiveThread!=null && GameManager.Instance.ActiveThread.Commands!=null){
					return GameManager.Instance.ActiveThread.Commands;
				}else{
					return new List<Command> ();	// error
				}
			}
		}
		/// <summary>
		/// Returns 1 without an active thread; CMDS is then empty, so no row is highlighted.
		/// </summary>
		private int CCMDID {
			get {
				if(GameManager.Instance.ActiveThread!=null){
					return GameManager.Instance.ActiveThread.CommandId;
				}else{
					return 1; // null
				}
			}
		}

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

		public override void Resume() {
			ClearObjects();
			LoadItems ();
		}

		void LoadItems() {
			foreach (var cmd in CMDS) {
				var str = string.Empty;
				if (CCMDID == cmd.Id) {
					str += "<color=#FF1B00>";
				}

				str += cmd.ToString ();

				if (CCMDID == cmd.Id) {
					str += "</color>";
				}

				// A click resumes the game at that row's command id; the foreach variable is
				// captured per iteration, so each row keeps its own command.
				AddSettingItem (str, (() => {
					GameManager.Instance.ResumeGame (cmd.Id);
				}));
			}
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
		/// The dictionary is handed to LoadUIBase before title and OnClick are written into it.
		/// Clicking the row passes the toggle's present state to cb, and changing the toggle passes
		/// the new value.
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
