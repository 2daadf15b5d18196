using Xunit;

namespace QuavoTo.Tests
{
    public class PlayTests
    {
        const string Text = "GameUIManager/UIWrap/GameTextUI(Clone)/";

        [Fact]
        public void PlaysTheFirstChapterToItsEndThroughTheBranchesPicked()
        {
            using (var app = new App().NewUser(true).StartLoveInTheLibrary(1, "Mia"))
            {
                Assert.Contains(Text + "context: \"Rain taps on the tall windows of the old library.\"", app.Screen());
                app.Do("tap GameUIManager.Next");
                Assert.Contains(Text + "speakerBox/speakerName: \"Ren       \"", app.Screen());
                app.Do("tap GameUIManager.Next");
                Assert.Contains(Text + "speakerBox/speakerName: \"Mia       \"", app.Screen());
                app.Do("tap GameUIManager.Next");
                Assert.Contains("QuestionUI(Clone)/m_Content/SettingItem(Clone)[2]/m_Title: \"Keep the book.\"", app.Screen());
                app.Do("tap QuestionUI.OnChoice 1");
                Assert.Contains("\"Fair enough. You were here first.\"", app.Screen());
                app.Do("tap GameUIManager.Next");
                var screen = app.Screen();
                Assert.Contains(Text + "context: \"He shrugs and turns back to the shelves.\"", screen);
                Assert.DoesNotContain("speakerName", screen);
                app.Do("tap GameUIManager.Next");
                app.Do("tap GameUIManager.Next");
                Assert.Contains("ModalChapterStart(Clone)/m_start_next_chapter: \"Start Chapter 2\"", app.Screen());
                var save = app.User()["Saves"][0];
                Assert.Equal((1, 1, "{\"love\":-1}"), ((int)save["ChapterId"], (int)save["Finished"], (string)save["Data"]));
            }
        }

        [Fact]
        public void TheHomeButtonSavesTheLineAndTheEpisodeResumesThere()
        {
            using (var app = new App().NewUser(true).StartLoveInTheLibrary(1, "Mia"))
            {
                app.Do("tap GameUIManager.Next");
                app.Do("tap GameUIManager.Next");
                app.Do("tap GameUI.OnHome");
                Assert.Contains("ProductDetailItem(Clone)/StartButton: \"Resume\"", app.Screen());
                Assert.Equal(9, (int)app.User()["Saves"][0]["CommandId"]);
                app.Boot().Do("tap UIManager/m_ScreenObj/TopScreen(Clone)/Content/DramaGroup(Clone)/Content/DramaGroupItem(Clone)");
                app.Do("tap ProductDetailItem.OnStartPrologue");
                Assert.Contains(Text + "context: \"I was. It's the last copy, isn't it?\"", app.Screen());
            }
        }
    }
}
