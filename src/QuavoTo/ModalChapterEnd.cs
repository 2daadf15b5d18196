/*
 * End-of-chapter modal that reads the drama, episode, chapter and slot from GameManager's loaded
 * save to offer a chapter restart or moving on. Init enables restart only when backup data exists
 * for that save, and shows the ticket-cost marker only past chapter 1. RestartChaptr confirms,
 * calls the restart API and restarts the game from the save loaded again.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace QuavoTo {
public class ModalChapterEnd : GNUIModal{
    [SerializeField]
    private Button RestartButton;

    [SerializeField]
    private GameObject TicketConsumptionObj;

    public override void Init() {
       base.Init();

        var dramaId = GameManager.Instance.LoadedSaveData.DramaId;
        var episodeId = GameManager.Instance.LoadedSaveData.EpisodeId;
        var chapterId = GameManager.Instance.LoadedSaveData.ChapterId;
        // The slot comes from the loaded save, unlike ModalAheadRead, which always uses slot 1.
        var slotNo = GameManager.Instance.LoadedSaveData.SaveSlot;;

        // check backupdata
        if(GameManager.Instance.ExistsBackupData(dramaId, episodeId, chapterId, slotNo)){
            RestartButton.interactable = true;
        }else{
            RestartButton.interactable = false;
        }

        // The ticket marker is hidden at chapter 1 because restarting there is free, matching the
        // check in RestartChaptr.
        TicketConsumptionObj.SetActive((chapterId > 1));
    }
    
    //本編最初からやり直し
    public void RestartChaptr() {
        var dramaId = GameManager.Instance.LoadedSaveData.DramaId;
        var episodeId = GameManager.Instance.LoadedSaveData.EpisodeId;
        var slotNo = GameManager.Instance.LoadedSaveData.SaveSlot;
        var chapterId = GameManager.Instance.LoadedSaveData.ChapterId;
       

        // Tickets are needed only after chapter 1, e.g. chapter 1 with 0 tickets still reaches the
        // confirm popup.
        if(UserDataManager.Instance.UserStatus.TicketNum > 0 || chapterId == 1){

            GameUIManager.Instance.OpenPopupMessage(MasterDataManager.Instance.I18N("RESTART_CONFIRM_MESSAGE"),
                () => {
                    GNUIBase loading = GlobalSceneManager.ShowLoading();
                    // The ids were read before the popup, so the request uses the save as it was
                    // when the button was pressed.
                    ApiManager.Instance.RequestUserStoryRestart(dramaId, episodeId, chapterId, slotNo, () => {
                        if (loading != null) { loading.Hide(); }
                        
                        Hide();
                        UserSaveData userSaveData = GameManager.Instance.LoadSaveData(dramaId, episodeId, slotNo);
                        if (userSaveData != null) {
                            GameManager.Instance.StartGame(GameManager.Instance.LoadedDramaData, userSaveData);
                        }
                    }, () => {
                        if (loading != null) { loading.Hide(); }
                    });
                },
                () => {
                }
            );
        }else{
            GameUIManager.ShowModal(ModalName.MODAL_NOT_ENOUGH_TICKET, null, null);
        }
    }

    // 次エピソード先読みを始める
    public void OnContinue() {
        // Opens the chapter-start modal with no data.
        GameUIManager.ShowModal(ModalName.MODAL_CHAPTER_START, null, null);
    }

}

}
