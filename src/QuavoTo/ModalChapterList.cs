/*
 * Lists the chapters of the manifest episode whose EpisodeId equals the loaded save's StoryId,
 * each as a clickable row followed by a divider line. Every created object goes into
 * m_SettingObjList so ClearObjects can destroy it. Init clears the list, items are built one frame
 * later, and Resume rebuilds it. Clicking a row calls the dummy open API for that chapter in slot
 * 1 and starts the game from the save loaded again.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace QuavoTo {

public class ModalChapterList : GNUIModal {
    [SerializeField]
    private Transform m_Content;

    /// <summary>
    /// Holds every row and line the helpers instantiated; children added to m_Content by other
    /// means aren't removed by ClearObjects.
    /// </summary>
    private List<GameObject> m_SettingObjList = new List<GameObject>();

    public override void Init() {
        base.Init();
        this.ClearObjects();
    }

    public override void ExecuteAfterOneFrame() {
        base.ExecuteAfterOneFrame();
        // Items are built here, so the list fills one frame after Init cleared it.
        this.LoadItems();
    }

    void ClearObjects() {
        foreach (var obj in m_SettingObjList) {
            Destroy(obj);
        }
        // Emptied after destroying, so the next clear doesn't touch objects already destroyed.
        m_SettingObjList.Clear();
    }

    public override void Resume() {
        ClearObjects();
        LoadItems();
    }

    void LoadItems() {
        var saveData = GameManager.Instance.LoadedSaveData;
        // With no loaded save the list stays empty.
        if (saveData == null) {
            return;
        }
        var dramaId = saveData.DramaId;
        var episodeId = saveData.EpisodeId;
        var storyId = saveData.StoryId;

        foreach(var episode in GameManager.Instance.Engine.Manifest.Episodes){
            // Manifest episodes are matched on StoryId; episodeId is only sent to the API.
            if(episode.EpisodeId == storyId){
                foreach(var chap in episode.Chapters){
                    AddSettingItem(chap.Name, () => {
                       var baseui = GlobalSceneManager.ShowLoading();
                       // chap is a fresh variable for each foreach pass, so each row's callback
                       // opens its own chapter.
                       ApiManager.Instance.RequestDummyUserStoryOpen(dramaId, episodeId, chap.ChapterId, 1, () => {
                            if (baseui != null) { baseui.Hide(); }

                            // The save is loaded again after the request, so StartGame receives
                            // the state after the open call.
                            saveData = GameManager.Instance.LoadSaveData(dramaId, episodeId, 1);
                            GameManager.Instance.StartGame(GameManager.Instance.LoadedDramaData, saveData);
                        }, () => {
                            if (baseui != null) { baseui.Hide(); }
                        });

                    });

                    AddLine();
                }
            }
        }
    }


    void AddLine() {
        var obj = PrefabManager.LoadPrefab("Items/LineItem", m_Content);
        m_SettingObjList.Add(obj);
    }

    void AddSettingItem(string title, System.Action cb = null) {
        IDictionary<string, object> data = new Dictionary<string, object>();
        data["title"] = title;
        data["OnClick"] = cb;

        var obj = GNUIManager.LoadUIBase("Items/SettingItem", m_Content, data);

        m_SettingObjList.Add(obj.gameObject);
    }


    /// <summary>
    /// isOn is set before the listener is attached, so the starting value doesn't call cb. Later,
    /// cb gets the current state from the click action or the new value from the change event.
    /// </summary>
    void AddSettingItemToggle(string title, bool toggleVar, System.Action<bool> cb = null) {
        IDictionary<string, object> data = new Dictionary<string, object>();
        var obj = GNUIManager.LoadUIBase("Items/SettingItemToggle", m_Content, data);
        var tgl = obj.GetComponentInChildren<Toggle>();
        tgl.isOn = toggleVar;

        data["title"] = title;
        data["OnClick"] = (System.Action)(() => {
            if (cb != null) {
                cb(tgl.isOn);
            }
        });

        tgl.onValueChanged.AddListener((bool newVal) => {
            if (cb != null) {
                cb(newVal);
            }
        });

        m_SettingObjList.Add(obj.gameObject);
    }
}

}
