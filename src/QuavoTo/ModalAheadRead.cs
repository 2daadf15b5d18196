/*
 * Drives a modal that offers to restart the current chapter, to read the next chapter ahead, or to
 * share to Facebook. Init reads DramaMasterData and EpisodeMasterData from the modal's Data
 * dictionary and takes the current chapter from the save in slot 1, defaulting to 1. It then fills
 * the labels and the thumbnail from those values. OnRestartEpisode and OnStartEpisode read the
 * same Data entries and save again, and call the API behind a loading overlay. On success they
 * hide the modal, load the slot 1 save again and start the game. Update calls Refresh every frame
 * to redraw the countdown to UserStoryStatus.nextTimestamp.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;

namespace QuavoTo {

public class ModalAheadRead : GNUIModal{
    /// <summary>
    /// Refresh writes this every frame, as HH:MM:SS or, when a day or more remains, as DD:HH:MM:SS.
    /// </summary>
    [SerializeField]
    private Text m_CoolDownTime;
    [SerializeField]
    private Text m_title;
    [SerializeField]
    private Text m_schedule;
    [SerializeField]
    private Text m_read_ahead_title;
    [SerializeField]
    private Text m_read_ahead_description;
    /// <summary>
    /// Shows UserStoryStatus.ruby, the same amount OnStartEpisode compares against the user's Ruby
    /// balance.
    /// </summary>
    [SerializeField]
    private Text m_ruby;
    /// <summary>
    /// Given the image for GetUrl(3) directly when it is cached, otherwise the GetUrl(2) image
    /// first.
    /// </summary>
    [SerializeField]
    private RawImageDownloader thumbnail;
    [SerializeField]
    private Text m_restart_chapter;

    public override void Init() {
        base.Init();
        // The modal opens even when Data lacks the expected entries; the labels then keep their
        // prefab text.
        this.Open();
        
        if (Data != null && base.Data.ContainsKey("DramaMasterData") && base.Data.ContainsKey("EpisodeMasterData")) {
            var dmd = (DramaMasterData)Data["DramaMasterData"];
            var emd = (EpisodeMasterData)Data["EpisodeMasterData"];
            if (emd != null) {

                // Slot 1 is used here, as in the two button handlers. With no save the chapter is
                // taken as 1, so a fresh episode shows chapter 1 for restart and 2 for read ahead.
                int chapterId = 1;
                UserSaveData saveData = GameManager.Instance.LoadSaveData(dmd.DramaId, emd.EpisodeId, 1);
                if (saveData != null) {
                    chapterId = saveData.ChapterId;
                }

                m_restart_chapter.SetText(string.Format(MasterDataManager.Instance.I18N("RESTART_CURRENT_CHAPTER"), chapterId.ToString()));

                if(emd.EpisodeTypeId == (int)EpisodeTypeEnum.DAILY_DRAMA){
                    this.m_schedule.SetText(MasterDataManager.Instance.I18N("DAILY_TEXT"));
                }else if(emd.EpisodeTypeId == (int)EpisodeTypeEnum.WEEKLY_DRAMA){
                    this.m_schedule.SetText(MasterDataManager.Instance.I18N("WEEKLY_TEXT"));
                }else{
                    this.m_schedule.SetText(string.Empty);
                }

                // For example, a save at chapter 3 formats both read-ahead strings with 4, the
                // chapter OnStartEpisode would request.
                int nextChapterId = chapterId + 1;
                this.m_ruby.SetText(UserDataManager.Instance.UserStoryStatus.ruby.ToString());
                this.m_read_ahead_title.SetText(string.Format(MasterDataManager.Instance.I18N("READ_AHEAD_TITLE"), nextChapterId));
                this.m_read_ahead_description.SetText(string.Format(MasterDataManager.Instance.I18N("READ_AHEAD_DESCRIPTION"), nextChapterId));

                // For the prologue episode, the drama's title and images are shown instead of the
                // episode's.
                if(dmd.PrologueEpisodeId == emd.EpisodeId) {
                    m_title.SetText(dmd.title);

                    // A cached type 3 image is loaded straight away; otherwise the type 2 image is
                    // requested with a callback that then loads type 3.
                    var url = dmd.GetUrl(3);
                    if(DownloadManager.IsCached(url)){
                        thumbnail.LoadImage(url);
                    }else{
                        url = dmd.GetUrl(2);
                        thumbnail.LoadImage(url,() => {
                            url = dmd.GetUrl(3);
                            thumbnail.LoadImage(url);
                        });
                    }
                }else{
                    m_title.SetText(emd.title);

                    // Same cached-or-fallback order as the prologue branch, using the episode's
                    // own URLs.
                    var url = emd.GetUrl(3);
                    if(DownloadManager.IsCached(url)){
                        thumbnail.LoadImage(url);
                    }else{
                        url = emd.GetUrl(2);
                        thumbnail.LoadImage(url,() => {
                            url = emd.GetUrl(3);
                            thumbnail.LoadImage(url);
                        });
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shares a fixed landing link through the Facebook SDK with an empty title and description;
    /// the outcome only reaches the log through ShareCallback.
    /// </summary>
    public void OnShareFacebook(){
            var link = new Uri("http://app.example/land.html");

            FB.ShareLink(link, "", "", null, ShareCallback);
    }
    /// <summary>
    /// Cancellation and errors are logged alike. A success with a PostId logs the id and the raw
    /// result; one without logs a generic message.
    /// </summary>
    private void ShareCallback(IShareResult result) {
        if (result.Cancelled || !String.IsNullOrEmpty(result.Error)) {
            Debug.Log("ShareLink Error: " + result.Error);
        } else if (!String.IsNullOrEmpty(result.PostId)) {
            Debug.Log(result.PostId);
            Debug.Log(result.RawResult);
        } else {
            Debug.Log("ShareLink success!");
            Debug.Log(result.RawResult);
        }
    }

    /// <summary>
    /// Ticket rule: a restart is free at chapter 1 and needs at least one ticket otherwise, the
    /// same check ModalChapterEnd.RestartChaptr makes.
    /// </summary>
    public void OnRestartEpisode() {
        if (Data != null && Data.ContainsKey("DramaMasterData") && Data.ContainsKey("EpisodeMasterData")) {
            var dmd = (DramaMasterData)Data["DramaMasterData"];
            var emd = (EpisodeMasterData)Data["EpisodeMasterData"];
            if (dmd != null && emd != null) {
                int chapterId = 1;
                UserSaveData saveData = GameManager.Instance.LoadSaveData(dmd.DramaId, emd.EpisodeId, 1);
                if (saveData != null) {
                    chapterId = saveData.ChapterId;
                }

                // For example, chapter 1 with 0 tickets still shows the confirm, while chapter 2
                // with 0 tickets opens the not-enough-ticket modal instead.
                if(UserDataManager.Instance.UserStatus.TicketNum > 0 || chapterId == 1){
                    GlobalSceneManager.ShowConfirmModal(MasterDataManager.Instance.I18N("RESTART_CONFIRM_MESSAGE"), 
                        () => {
                            GNUIBase loading = GlobalSceneManager.ShowLoading();
                            // The save is loaded again after the request, so StartGame receives
                            // the state as it stands after the call. If no save exists, the game
                            // isn't started even though the modal is already hidden.
                            ApiManager.Instance.RequestUserStoryRestart(dmd.DramaId, emd.EpisodeId, chapterId, 1, () => {
                                if (loading != null) { loading.Hide(); }
                                
                                Hide();
                                saveData = GameManager.Instance.LoadSaveData(emd.DramaId, emd.EpisodeId, 1);
                                if (saveData != null) {
                                    GameManager.Instance.StartGame(dmd, saveData);
                                }
                            }, () => {
                                // On failure only the overlay closes, leaving this modal open so
                                // the player can try again.
                                if (loading != null) { loading.Hide(); }
                            });
                        }
                    );
                }else{
                    UIManager.ShowModal(ModalName.MODAL_NOT_ENOUGH_TICKET,null,null);
                }
            }
        }
    }

    void Update() {
        Refresh();
    }

    public void Refresh() {

        double timestamp = TimeUtil.SecondsSinceEpoch;
        
        // Whole seconds left until nextTimestamp, with the fractional part of the current time
        // dropped; a past timestamp gives a negative value, clamped to 0 next.
        var count_down = (int)(UserDataManager.Instance.UserStoryStatus.nextTimestamp - (long)timestamp);

        count_down = count_down > 0 ? count_down : 0 ;

        if(count_down > 0){
          System.TimeSpan ts = System.TimeSpan.FromSeconds(count_down);
          // Days show only when a full day remains: 90061 seconds gives 01:01:01:01, while 3661
          // gives 01:01:01.
          if(ts.Days > 0){
            this.m_CoolDownTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}:{3:D2}", ts.Days, ts.Hours, ts.Minutes, ts.Seconds);
          }else{
            this.m_CoolDownTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds);
          }    
        }else{
          this.m_CoolDownTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}", 0, 0, 0);
        }  
    }

    public void OnStartEpisode() {
            // Read ahead needs a Ruby balance of at least UserStoryStatus.ruby and at least one
            // ticket. Having tickets but too few rubies opens the not-enough-ruby modal; having no
            // tickets opens the not-enough-ticket modal.
            if (Data != null && base.Data.ContainsKey("DramaMasterData") && base.Data.ContainsKey("EpisodeMasterData")) {

                var dmd = (DramaMasterData)Data["DramaMasterData"];
                var emd = (EpisodeMasterData)Data["EpisodeMasterData"];
                
                // このエピソードを先読みする場合
                if(UserDataManager.Instance.UserStatus.Ruby >= UserDataManager.Instance.UserStoryStatus.ruby && UserDataManager.Instance.UserStatus.TicketNum > 0){
                    if (dmd != null && emd != null) {
                        int chapterId = 1;
                        UserSaveData saveData = GameManager.Instance.LoadSaveData(dmd.DramaId, emd.EpisodeId, 1);
                        if (saveData != null) {
                            chapterId = saveData.ChapterId;
                        }
                        chapterId += 1; // アンロック前提なので１プラスする
                        GNUIBase loading = GlobalSceneManager.ShowLoading();
                        // Requests the next chapter, e.g. a save at chapter 2 requests 3. The
                        // success path mirrors OnRestartEpisode: hide the modal, reload slot 1 and
                        // start the game.
                        ApiManager.Instance.RequestUserStoryOpen(emd.DramaId, emd.EpisodeId, chapterId, 1, () => {
                            if (loading != null) { loading.Hide(); }
                            
                            Hide();
                            saveData = GameManager.Instance.LoadSaveData(emd.DramaId, emd.EpisodeId, 1);
                            if (saveData != null) {
                                GameManager.Instance.StartGame(dmd, saveData);
                            }
                        }, () => {
                            if (loading != null) { loading.Hide(); }
                        });
                    }
                }else if(UserDataManager.Instance.UserStatus.TicketNum > 0){
                    // The title entry passes the ruby shortage message to the shared
                    // not-enough-ruby modal.
                    IDictionary<string, object> data = new Dictionary<string, object>();
                    data.Add("title", MasterDataManager.Instance.I18N("NOT_ENOUGH_RUBY_EPISODE_START"));
                    UIManager.ShowModal(ModalName.MODAL_NOT_ENOUGH_RUBY, data, null);
                }else{
                    UIManager.ShowModal(ModalName.MODAL_NOT_ENOUGH_TICKET, null, null);
                }          
            }
    }
}

}
