/*
 * Tutorial thumbnail card that shows a drama banner and title from its Data and starts that
 * drama's prologue when tapped. OnClick pushes an optional click analytics record and logs the
 * drama to Firebase. It then sends an episode start request for the prologue in slot 1 and, on
 * success, starts the game from the save loaded again.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace QuavoTo {
public class TutorialThumbnailItem : GNUIComponent{
    [SerializeField]
    private MaskImageDownloader MaskImage;

    [SerializeField]
    private Text m_Title;

    public override void Init() {
        base.Init();
    }
    
    public override void ExecuteAfterOneFrame() {
        base.ExecuteAfterOneFrame();
        // Each Data key is optional and handled on its own; a missing key leaves that image or
        // title as the prefab set it.
        if (Data != null && base.Data.ContainsKey("DramaMasterData")) {
            var dramaMasterData = (DramaMasterData)base.Data["DramaMasterData"];
            var url = dramaMasterData.GetUrl(DramaMasterData.ImageType.DramaBanner);
            MaskImage.LoadImage(url);
        }
        if (Data != null && base.Data.ContainsKey("title")) {
            m_Title.SetText((string)base.Data["title"]);
        }
    }

    public void OnClick() {

        // analytics
        if(Data != null && base.Data.ContainsKey("UserClickBehavior")){
            var behavior = (UserClickBehavior)base.Data["UserClickBehavior"];
            AnalyticsHelper.PushData(behavior);
        }

        if (Data != null && base.Data.ContainsKey("DramaMasterData")) {
            var dmd = (DramaMasterData)base.Data["DramaMasterData"];

            UserSaveData saveData = GameManager.Instance.LoadSaveData(dmd.DramaId, dmd.PrologueEpisodeId, 1);
            // Logged on each click, before the request and whether or not it succeeds.
            FirebaseManager.LogFirstDrama(dmd.DramaId);

            // With no prologue save in slot 1, the chapter defaults to 1, so a first play starts
            // at chapter 1.
            int chapterId = 1;
            if (saveData != null) {
                chapterId = saveData.ChapterId;
            }

            GNUIBase baseui = GlobalSceneManager.ShowLoading();
            ApiManager.Instance.RequestEpisodeStart(dmd.DramaId, dmd.PrologueEpisodeId, chapterId, 1, () => {
                if (baseui != null) { baseui.Hide(); }

                saveData = GameManager.Instance.LoadSaveData(dmd.DramaId, dmd.PrologueEpisodeId, 1);
                
                GameManager.Instance.StartGame(dmd, saveData);
            
            }, () => {
                // On failure only the overlay closes and the game isn't started.
                if (baseui != null) { baseui.Hide(); }
            });

        }
    }
}

}
