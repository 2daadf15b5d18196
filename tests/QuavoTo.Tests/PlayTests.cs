using System.Globalization;
using System.IO;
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

        // the nickname's OK button is not interactable while the name is empty: a tap on it leaves the modal open
        [Fact]
        public void TheNicknameOkButtonTakesNoTapWhileTheNameIsEmpty()
        {
            using (var app = new App().NewUser(true).StartLoveInTheLibrary(1, ""))
            {
                var screen = app.Screen();
                Assert.Contains("ModalInput(Clone)/m_okButton: image", screen);
                Assert.DoesNotContain(Text, screen);
                app.Do("type GameUIManager/ModalWrap/ModalInput(Clone)/m_inputField Mia");
                app.Do("tap GameUIManager/ModalWrap/ModalInput(Clone)/m_okButton");
                Assert.Contains(Text + "context: \"Rain taps on the tall windows of the old library.\"", app.Screen());
            }
        }

        // a debug build's jump, asked from the menu while the story waits for the nickname, restarts the story there once the name is given
        [Fact]
        public void AJumpAskedWhileTheNameIsAskedTakesEffectOnceItIsGiven()
        {
            using (var app = new App(debug: true).NewUser(true))
            {
                app.Do("tap UIManager/m_ScreenObj/TopScreen(Clone)/Content/DramaGroup(Clone)/Content/DramaGroupItem(Clone)");
                app.Do("tap UIManager/m_windowObj/ProductPageWindow(Clone)/m_Content/EpisodeItem(Clone)");
                app.Do("tap EpisodeDetailItem.OnBtnStartEpisode");
                app.Do("tap GameUI.OnMenu");
                app.Do("tap GameUIManager/ModalWrap/GameSettingUI(Clone)/m_Content/SettingItem(Clone)[3]");
                app.Do("type GameUIManager/ModalWrap/ModalInput(Clone)[2]/m_inputField 9");
                app.Do("tap GameUIManager/ModalWrap/ModalInput(Clone)[2]/m_okButton");
                app.Do("type GameUIManager/ModalWrap/ModalInput(Clone)/m_inputField Mia");
                app.Do("tap GameUIManager/ModalWrap/ModalInput(Clone)/m_okButton");
                Assert.Contains(Text + "context: \"I was. It's the last copy, isn't it?\"", app.Screen());
            }
        }

        // The app against a server whose prologue's first chapter is the test's own script.
        static App Chapter(string script)
        {
            var app = new App();
            var from = Path.Combine(System.AppContext.BaseDirectory, "data");
            var data = Path.Combine(app.Data, "server-data");
            foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(data, Path.GetRelativePath(from, file))));
                File.Copy(file, Path.Combine(data, Path.GetRelativePath(from, file)));
            }
            File.WriteAllText(Path.Combine(data, "assets/library_love/prologue/ch1.txt"), script);
            app.StopServer();
            app.Server = new GameServer.Server(new System.Uri(app.Url).Port, data, Path.Combine(app.Data, "server-state.json"));
            app.Server.Start();
            return app.NewUser(true).StartLoveInTheLibrary(1);
        }

        const string Objects = "@canvas_add(left, Ren, 180, 640, 0.5)\n@canvas_add(right, Ren, 540, 640, 0.5)\n"
            + ": Which one is Ren?\n@choice objects\n@option left\n: The one on the left.\n@option right\n: The one on the right.\n@end\n";

        // @choice objects: the option is the canvas object under the touch
        [Fact]
        public void ATouchPicksTheObjectUnderIt()
        {
            using (var app = Chapter(Objects))
            {
                app.Do("tap GameUIManager.Next");
                app.Do("touch");
                Assert.Contains(Text + "context: \"Which one is Ren?\"", app.Screen());
                app.Do("touch 810 960");
                Assert.Contains(Text + "context: \"The one on the right.\"", app.Screen());
            }
        }

        // on a phone whose language writes decimals with a comma, the script's dotted scales still place the objects
        [Fact]
        public void TheScriptsDecimalsReadTheSameUnderACommaLocale()
        {
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                using (var app = Chapter(Objects))
                {
                    app.Do("tap GameUIManager.Next");
                    app.Do("touch 270 960");
                    Assert.Contains(Text + "context: \"The one on the left.\"", app.Screen());
                }
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        // a line with one rich-text tag inside another keeps both, each closed in its place
        [Fact]
        public void ALineShowsNestedRichTextAsWritten()
        {
            using (var app = Chapter(": <b>Rain <i>taps</i> on</b> the windows.\n"))
            {
                Assert.Contains(Text + "context: \"<b>Rain <i>taps</i> on</b> the windows.\"", app.Screen());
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
