/*
 * Lists each language from the master data as a tappable row, with a divider between neighbouring
 * rows, and sends a language-select request when a row is tapped. Init only clears old rows; the
 * rows are built one frame later and rebuilt on Resume. All spawned objects are kept in
 * m_loadObjList so ClearObjects can destroy them. A successful request reloads the login scene,
 * while a failed one only removes the loading overlay.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QuavoTo
{
    public class ModalLanguage : GNUIModal
    {
        List<GameObject> m_loadObjList = new List<GameObject>();

        [SerializeField]
        private Transform m_Content;

        public override void Resume()
        {
            base.Resume();
            ClearObjects();
            LoadItems();
        }

        public override void Init()
        {
            base.Init();
            ClearObjects();
        }

        public override void ExecuteAfterOneFrame()
        {
            base.ExecuteAfterOneFrame();

            LoadItems();
        }

        private void ClearObjects()
        {
            foreach (var obj in m_loadObjList)
            {
                Destroy(obj);
            }

            m_loadObjList.Clear();
        }

        private void LoadItems()
        {
            var list = MasterDataManager.Instance.LanguageList;

            for (int i = 0; i < list.Count; i++)
            {
                // Dividers go before every row except the first, so three languages give row,
                // line, row, line, row.
                if (i > 0)
                {
                    AddLine();
                }

                // Declared inside the loop so each row's callback captures its own entry.
                var lmd = list[i];

                AddSettingItem(lmd.Title, () =>
                {
                    RequestLanguageSelect(lmd.LanguageId);
                });
            }
        }
        /// <summary>
        /// The overlay is hidden on success and on failure alike; on success this happens before
        /// the login scene reload.
        /// </summary>
        private void RequestLanguageSelect(int languageId)
        {
            GNUIBase loading = GlobalSceneManager.ShowLoading();

            ApiManager.Instance.RequestLanguageSelect(languageId, () =>
            {
                if (loading != null)
                    loading.Hide();

                GlobalSceneManager.ReloadLoginScene();

            }, () =>
            {
                if (loading != null)
                    loading.Hide();
            });
        }
        private void AddLine()
        {
            var obj = PrefabManager.LoadPrefab($"Items/LineItem", m_Content);
            m_loadObjList.Add(obj);
        }

        private void AddSettingItem(string title, System.Action cb = null)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            param["title"] = title;
            param["OnClick"] = cb;


            GNUIBase gObj = GNUIManager.LoadUIBase($"Items/SettingItem", m_Content, param);
            m_loadObjList.Add(gObj.gameObject);
        }
    }
}
