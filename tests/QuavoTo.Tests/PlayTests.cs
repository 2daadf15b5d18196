using System;
using System.Collections.Generic;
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

        // The app against a server whose prologue's first chapter is the test's own script, and whose canvas also holds the test's own nodes.
        static App Chapter(string script, string nodes = "")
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
            var canvas = Path.Combine(data, "assets/library_love/canvas.xml");
            File.WriteAllText(canvas, File.ReadAllText(canvas).Replace("</canvas>", nodes + "</canvas>"));
            app.StopServer();
            app.Server = new GameServer.Server(new System.Uri(app.Url).Port, data, Path.Combine(app.Data, "server-state.json"));
            app.Server.Start();
            return app.NewUser(true).StartLoveInTheLibrary(1);
        }

        const string Objects = "@canvas_add(left, Ren, 180, 640, 0.5)\n@canvas_add(right, Ren, 540, 640, 0.5)\n"
            + ": Which one is Ren?\n@choice objects\n@option left\n: The one on the left.\n@option right\n: The one on the right.\n@end\n";

        // The names of the canvas objects shown (nodes by kind, images by name), read from the running scene.
        static List<string> Shown(App app)
        {
            var shown = new List<string>();
            Action<dynamic> walk = null;
            walk = t => { foreach (dynamic c in t) if (c.gameObject.activeInHierarchy) { shown.Add(c.name); walk(c); } };
            walk(((dynamic)app.Call("QuavoTo.CanvasManager", "get_Instance")).transform);
            return shown;
        }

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

        // an object added again with fewer variables shows the dropped ones' defaults
        [Fact]
        public void AnObjectAddedAgainShowsTheDefaultOfAVariableNoLongerGiven()
        {
            using (var app = Chapter("@canvas_add(a, Ren, 360, 640, 1, expression:sad)\n: One.\n@canvas_add(a, Ren, 360, 640, 1)\n: Two.\n"))
            {
                Assert.Contains("sad", Shown(app));
                app.Do("tap GameUIManager.Next");
                var shown = Shown(app);
                Assert.Contains("smile", shown);
                Assert.DoesNotContain("sad", shown);
            }
        }

        // a part inside a scaled object takes the object's scale too, here as the camera's target
        [Fact]
        public void TheCameraOnAPartOfAScaledObjectTakesTheObjectsScale()
        {
            using (var app = Chapter("@canvas_add(a, Ren, 360, 640, 0.5)\n@camera_move(posID:a.Ren)\n: Look.\n"))
            {
                Assert.Equal(0.375, (float)app.Call("QuavoTo.CanvasManager", "get_CameraScale"), 3);     // (0.5 - 1) / the layer's influence 0.8 + 1
            }
        }

        // a sequence shows each frame for its own time: with 0.99 s and 1 s frames, samples half a second apart see both
        [Fact]
        public void ASequenceShowsEachFrameForItsOwnTime()
        {
            using (var app = Chapter("@canvas_add(s, blink)\n: Look.\n", "<sequence name=\"blink\" times=\"0.99;1\" loop=\"true\" layer=\"front\">"
                + "<image name=\"on\" path=\"bg/lamp.png\" w=\"64\" h=\"128\"/><image name=\"off\" path=\"bg/room.png\" w=\"64\" h=\"128\"/></sequence>"))
            {
                var seen = new List<string>();
                for (int i = 0; i < 4; i++)
                {
                    app.Do("wait 0.5");
                    seen.AddRange(Shown(app));
                }
                Assert.Contains("on", seen);
                Assert.Contains("off", seen);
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
