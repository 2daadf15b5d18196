/*
 * Settings modal that builds a list of rows under m_Content. A rename row is always added; auto
 * play, chapter list, command jump and a debug-info toggle are added only in debug builds, and
 * each row is followed by a separator line. Every created object is kept in m_SettingObjList so
 * the list can be destroyed and rebuilt. Init clears the list and stops auto play, the rows are
 * built one frame later, and Resume rebuilds them when the modal comes back to the top of the
 * stack.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace QuavoTo
{
	public class GameSettingUI : GNUIModal
	{
		[SerializeField]
		private Transform m_Content;
		/// <summary>
		/// Holds every row and separator this modal created; ClearObjects destroys exactly these
		/// and nothing else under m_Content.
		/// </summary>
		private List<GameObject> m_SettingObjList = new List<GameObject>();

		#region Overrides
		public override void Init()
		{
			base.Init();

            ClearObjects();

            SingletonMonoBehaviour<GameManager>.Instance.AutoStop();
		}

		public override void ExecuteAfterOneFrame()
		{
			base.ExecuteAfterOneFrame();
			LoadItems();
		}
        #endregion

        #region Public methods
        void ClearObjects()
        {
            foreach (GameObject gameObject in m_SettingObjList)
            {
                Destroy(gameObject);
            }
            m_SettingObjList.Clear();
        }

		/// <summary>
		/// Clearing before loading keeps rows from being added twice each time the modal is
		/// resumed.
		/// </summary>
		public override void Resume()
		{
            ClearObjects();
            LoadItems();
 		}

        public void OpenNameSetting()
        {
            // The coroutine runs on this component, so it stops if this object is deactivated or
            // destroyed before the prompt closes.
            StartCoroutine(GameUIManager.OpenInputNickName(true));
        }
        #endregion

        #region Private methods
        private void LoadItems()
		{
            AddSettingItem(SingletonMonoBehaviour<MasterDataManager>.Instance.I18N("SETTING_NAME"), "Items/SettingItems/RenameItem", () =>
            {
                OpenNameSetting();
            });

            AddLine();
            
            if (SingletonMonoBehaviour<DebugManager>.Instance.IsDebugBuild)
            {
                // Starts auto play and closes the settings modal.
                AddSettingItem("AUTO", cb: () =>
                {
                    SingletonMonoBehaviour<GameManager>.Instance.Auto();
                    Hide();
                });

                AddLine();

                AddSettingItem("CHAPTER CHANGE", cb: () =>
                {
                    GameUIManager.ShowModal(ModalName.MODAL_CHAPTER_LIST);
                });

                AddLine();

                AddSettingItem("JUMP TO", cb: () =>
                {
                    StartCoroutine(GameUIManager.OpenInputJumpCommand());
                });

                AddLine();

                // The toggle starts at the current ShowDebugInfo value; changing it stores the new
                // value and shows or hides the in-game debug panel to match.
                AddSettingItemToggle("SHOW DEBUG INFO", SingletonMonoBehaviour<DebugManager>.Instance.ShowDebugInfo, cb: (newVal) =>
                {
                    SingletonMonoBehaviour<DebugManager>.Instance.ShowDebugInfo = newVal;
                    SingletonMonoBehaviour<GameUIManager>.Instance.InGameDebugUI.gameObject.SetActive(newVal);
                });

                AddLine();
            }
		}

        private void AddLine()
        {
            GameObject line = PrefabManager.LoadPrefab("Items/LineItem", m_Content);
            m_SettingObjList.Add(line);
        }

        private void AddSettingItem(string title, string item = "Items/SettingItem", System.Action cb = null)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            param["title"] = title;
            param["OnClick"] = cb;

            var itemUI = GNUIManager.LoadUIBase(item, m_Content, param);
            var itemObject = itemUI.gameObject;
            m_SettingObjList.Add(itemObject);
        }

        /// <summary>
        /// isOn is set before the listener is added, so the initial value does not reach cb. The
        /// OnClick action passes the toggle's current state to cb, and the value-changed listener
        /// passes the new one. Title and OnClick are written into the parameter dictionary only
        /// after the item is loaded.
        /// </summary>
        private void AddSettingItemToggle(string title, bool toggleVar, string item = "Items/SettingItemToggle", System.Action<bool> cb = null)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            var itemUI = GNUIManager.LoadUIBase(item, m_Content, param);
            var itemObject = itemUI.gameObject;
            Toggle tgl = itemObject.GetComponentInChildren<Toggle>();
            tgl.isOn = toggleVar;
            param["title"] = title;
            param["OnClick"] = new System.Action(() =>
            {
                if (cb != null)
                {
                    cb(tgl.isOn);
                }
            });
            tgl.onValueChanged.AddListener((newVal) =>
            {
                if (cb != null)
                {
                    cb(newVal);
                }
            });

            m_SettingObjList.Add(itemObject);
        }
        #endregion
    }
}
