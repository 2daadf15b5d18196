/*
 * Builds a per-drama settings list in m_Content from the DramaMasterData in the modal's Data,
 * acting on the drama's prologue episode. It shows a progress-reset row when a save exists for
 * that episode, a delete row when the asset package is on disk, and a toggle for the
 * download-first flag. Init clears old rows and reads the stored flag; the rows are built one
 * frame later and rebuilt on Resume. Every spawned object is kept in m_SettingObjList for
 * ClearObjects. Reset and delete each wait for confirmation in a message modal, and deletion ends
 * by rebuilding the list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace QuavoTo
{
    public class ModalProductSetting : GNUIModal
    {

        [SerializeField]
        private Transform m_Content;

        List<GameObject> m_SettingObjList = new List<GameObject>();
        /// <summary>
        /// Cached download-first setting for this drama, loaded in Init and updated with each
        /// toggle change.
        /// </summary>
        bool downloadAssetFirstFlg;

        public override void Init()
        {
            base.Init();
            ClearObjects();

            DramaMasterData dmd = (DramaMasterData)Data["DramaMasterData"];
            downloadAssetFirstFlg = UserDataManager.Instance.UserLocal.IsDownloadFirst(dmd.DramaId);
        }

        public override void ExecuteAfterOneFrame()
        {
            base.ExecuteAfterOneFrame();

            LoadItems();
        }

        private void ClearObjects()
        {
            foreach (var obj in m_SettingObjList)
                Destroy(obj);

            m_SettingObjList.Clear();
        }

        public override void Resume()
        {
            ClearObjects();
            LoadItems();
        }

        private void ResetPrologueProgress()
        {
            UIManager.ShowMessageModal(MasterDataManager.Instance.I18N("EPISODE_DATA_RESET"), () =>
            {
                DramaMasterData dmd = (DramaMasterData)Data["DramaMasterData"];

                // Save presence and contents are checked at confirm time, so no request is sent
                // when the prologue save is absent or loads as null.
                if (GameManager.Instance.ExistsSaveData(dmd.DramaId, dmd.PrologueEpisodeId))
                {
                    UserSaveData usd = GameManager.Instance.LoadSaveData(dmd.DramaId, dmd.PrologueEpisodeId);

                    if (usd != null)
                    {
                        GNUIBase loading = GlobalSceneManager.ShowLoading();

                        // Both the success and the failure callback remove the overlay; the rows
                        // are not rebuilt after a reset.
                        ApiManager.Instance.RequestUserStoryReset(usd, () =>
                        {
                            if (loading != null)
                                loading.Hide();
                        }, () =>
                        {
                            if (loading != null)
                                loading.Hide();
                        });
                    }
                }
            }, () =>
            {
            });
        }

        private void DeleteDramaFile()
        {
            UIManager.ShowMessageModal(MasterDataManager.Instance.I18N("DRAMA_DATA_DELETE"), () =>
            {
                StartCoroutine(DeleteAssets());
            }, () =>
            {
            });
        }

        /// <summary>
        /// Shows the overlay, deletes the package, waits a fixed 0.5 seconds and hides the overlay,
        /// then calls Resume so the rebuilt list reflects the deletion.
        /// </summary>
        private IEnumerator DeleteAssets()
        {
            var loading = GlobalSceneManager.ShowLoading();

            DramaMasterData dmd = (DramaMasterData)Data["DramaMasterData"];

            GameManager.DeleteAssets(dmd.PackageName);

            yield return new WaitForSeconds(0.5f);

            if (loading != null)
                loading.Hide();

            Resume();
        }

        private void LoadItems()
        {
            DramaMasterData dmd = (DramaMasterData)Data["DramaMasterData"];

            if (GameManager.Instance.ExistsSaveData(dmd.DramaId, dmd.PrologueEpisodeId))
            {
                // The label depends on the episode count: a drama with 3 episodes gets
                // PROLOGUE_RESET, and one with a single episode gets EPISODE_RESET.
                string title = dmd.EpisodeList.Count > 1 ? MasterDataManager.Instance.I18N("PROLOGUE_RESET") : MasterDataManager.Instance.I18N("EPISODE_RESET");

                AddSettingItem(title, "Items/SettingItems/ResetItem", () =>
                {
                    ResetPrologueProgress();
                });
            }
            // This divider is added whether or not the reset row was, so the list starts with a
            // line when no prologue save exists.
            AddLine();
            if (GameManager.ExistAssets(dmd.PackageName))
            {
                AddSettingItem(MasterDataManager.Instance.I18N("DATA_DELETE"), "Items/SettingItems/DeleteItem", () =>
                {
                    DeleteDramaFile();
                });

                AddLine();
            }

            // The toggle row is always present; each change is stored in the field and written to
            // user local data immediately.
            AddSettingItemToggle(MasterDataManager.Instance.I18N("DOWNLOAD_ALL_FIRST"), "Items/SettingItems/DownloadAllItem", downloadAssetFirstFlg, (flg) =>
            {
                downloadAssetFirstFlg = flg;

                UserDataManager.Instance.UserLocal.SetDownloadFirstFlg(dmd.DramaId, downloadAssetFirstFlg);
                UserDataManager.Instance.SaveUserLocalData();
            });
        }


        private void AddLine()
        {
            var obj = PrefabManager.LoadPrefab($"Items/LineItem", m_Content);
            m_SettingObjList.Add(obj);

        }

        /// <summary>
        /// The title and click callback reach the loaded item through param; the item is recorded
        /// so ClearObjects can destroy it.
        /// </summary>
        private void AddSettingItem(string title, string item = "Items/SettingItem", System.Action cb = null)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            param["title"] = title;

            param["OnClick"] = cb;
            GNUIBase gObj = GNUIManager.LoadUIBase(item, m_Content, param);

            m_SettingObjList.Add(gObj.gameObject);
        }

        private void AddSettingItemToggle(string title, string item, bool toggleVar, System.Action<bool> cb = null)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();

            GNUIBase gObj = GNUIManager.LoadUIBase(item, m_Content, param);

            var tgl = gObj.GetComponentInChildren<Toggle>();
            // Set before the listener is added, so the initial state does not trigger cb or a
            // save.
            tgl.isOn = toggleVar;
            param["title"] = title;

            // A click reports the toggle's current isOn value to cb.
            param["OnClick"] = new System.Action(() =>
            {
                if (cb != null)
                    cb(tgl.isOn);
            });

            tgl.onValueChanged.AddListener((newVal) =>
            {
                if (cb != null)
                    cb(newVal);
            });

            m_SettingObjList.Add(gObj.gameObject);
        }
    }
}
