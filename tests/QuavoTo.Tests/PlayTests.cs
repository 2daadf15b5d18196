using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace QuavoTo.Tests
{
    public class PlayTests
    {
        const string Text = "GameUIManager/UIWrap/GameTextUI(Clone)/";

        // a new user picks English, opens the prologue's page of Love in the Library, starts it and gives a nickname when asked
        static App StartPrologue(App app, string name = "Mia")
        {
            app.Boot().Do("tap LoginScreen/m_WindowWrapObj/LanguagePageWindow(Clone)/m_Content/SettingItem(Clone)");
            app.Do("tap ModalRubyPrize.OnOK");
            app.Do("tap UIManager/m_ScreenObj/TopScreen(Clone)/Content/DramaGroup(Clone)/Content/DramaGroupItem(Clone)");
            app.Do("tap UIManager/m_windowObj/ProductPageWindow(Clone)/m_Content/EpisodeItem(Clone)");
            app.Do("tap EpisodeDetailItem.OnBtnStartEpisode");
            Assert.Contains("ModalInput(Clone)/m_title: \"Change Name\"", app.Screen());
            app.Do("type GameUIManager/ModalWrap/ModalInput(Clone)/m_inputField " + name);
            app.Do("tap GameUIManager/ModalWrap/ModalInput(Clone)/m_okButton");
            return app;
        }

        static JToken Save(App app)
        {
            return JObject.Parse(File.ReadAllText(Path.Combine(app.Data, "server-state.json")))["Users"].First.First["Saves"][0];
        }

        [Fact]
        public void PlaysTheFirstChapterToItsEndThroughTheBranchesPicked()
        {
            using (var app = StartPrologue(new App()))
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
                var save = Save(app);
                Assert.Equal((1, 1, "{\"love\":-1}"), ((int)save["ChapterId"], (int)save["Finished"], (string)save["Data"]));
            }
        }

        // the nickname's OK button is not interactable while the name is empty: a tap on it leaves the modal open
        [Fact]
        public void TheNicknameOkButtonTakesNoTapWhileTheNameIsEmpty()
        {
            using (var app = StartPrologue(new App(), ""))
            {
                var screen = app.Screen();
                Assert.Contains("ModalInput(Clone)/m_okButton: image", screen);
                Assert.DoesNotContain(Text, screen);
                app.Do("type GameUIManager/ModalWrap/ModalInput(Clone)/m_inputField Mia");
                app.Do("tap GameUIManager/ModalWrap/ModalInput(Clone)/m_okButton");
                Assert.Contains(Text + "context: \"Rain taps on the tall windows of the old library.\"", app.Screen());
            }
        }

        // @choice objects: the option is the canvas object under the touch (the test's own script in place of the prologue's first chapter)
        [Fact]
        public void ATouchPicksTheObjectUnderIt()
        {
            using (var app = new App())
            {
                var from = Path.Combine(System.AppContext.BaseDirectory, "data");
                var data = Path.Combine(app.Data, "server-data");
                foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(data, Path.GetRelativePath(from, file))));
                    File.Copy(file, Path.Combine(data, Path.GetRelativePath(from, file)));
                }
                File.WriteAllText(Path.Combine(data, "assets/library_love/prologue/ch1.txt"), "@canvas_add(left, Ren, 180, 640, 0.5)\n@canvas_add(right, Ren, 540, 640, 0.5)\n"
                    + ": Which one is Ren?\n@choice objects\n@option left\n: The one on the left.\n@option right\n: The one on the right.\n@end\n");
                app.StopServer();
                app.Server = new GameServer.Server(new System.Uri(app.Url).Port, data, Path.Combine(app.Data, "server-state.json"));
                app.Server.Start();
                StartPrologue(app).Do("tap GameUIManager.Next");
                app.Do("touch");
                Assert.Contains(Text + "context: \"Which one is Ren?\"", app.Screen());
                app.Do("touch 810 960");
                Assert.Contains(Text + "context: \"The one on the right.\"", app.Screen());
            }
        }

        [Fact]
        public void TheHomeButtonSavesTheLineAndTheEpisodeResumesThere()
        {
            using (var app = StartPrologue(new App()))
            {
                app.Do("tap GameUIManager.Next");
                app.Do("tap GameUIManager.Next");
                app.Do("tap GameUI.OnHome");
                Assert.Contains("ProductDetailItem(Clone)/StartButton: \"Resume\"", app.Screen());
                Assert.Equal(9, (int)Save(app)["CommandId"]);
                app.Boot().Do("tap UIManager/m_ScreenObj/TopScreen(Clone)/Content/DramaGroup(Clone)/Content/DramaGroupItem(Clone)");
                app.Do("tap ProductDetailItem.OnStartPrologue");
                Assert.Contains(Text + "context: \"I was. It's the last copy, isn't it?\"", app.Screen());
            }
        }

        // the served manifest, read as the app reads it, and its assets: the canvas packed by AssetPack, the script plain
        [Fact]
        public async Task ReadsTheManifestAndItsPackedAndPlainAssets()
        {
            using (var app = new App())
            using (var http = new HttpClient())
            {
                var manifest = XmlUtil.DeserializeXml<QuavoToManifest>(await http.GetStringAsync(app.Url + "/manifests/library_love/1"));
                var chapter = manifest.Episodes[0].Chapters[1];
                Assert.Equal(("prologue/ch2.txt", "canvas.xml"), (chapter.Path, chapter.Canvas));
                var dir = Path.Combine(System.AppContext.BaseDirectory, "data/assets/library_love/");

                var pack = new AssetPack();
                Assert.True(pack.Open(await http.GetByteArrayAsync(app.Url + "/assets/library_love/" + manifest.GetHash("canvas.xml"))));
                Assert.Equal("canvas.xml", pack.ReadHeader().name);
                Assert.Equal(File.ReadAllBytes(dir + "canvas.xml"), pack.ReadData());
                var script = await http.GetByteArrayAsync(app.Url + "/assets/library_love/" + chapter.Assets[0].Hash);
                Assert.False(pack.Open(script));
                Assert.Equal(File.ReadAllBytes(dir + "prologue/ch2.txt"), script);
            }
        }
    }
}
