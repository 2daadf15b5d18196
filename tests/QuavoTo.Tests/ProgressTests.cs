using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace QuavoTo.Tests
{
    public class ProgressTests
    {
        const string Modal = "UIManager/m_ModalObj/";
        const string Text = "GameUIManager/UIWrap/GameTextUI(Clone)/context";

        // taps through the chapter in play to its end (the first choice where one is asked, OK on the script's popups)
        static string FinishChapter(App app)
        {
            for (var i = 0; i < 60; i++)
            {
                var screen = app.Screen();
                if (!screen.Contains(Text) || screen.Contains("ModalRubyPrize") || screen.Contains("ModalReview") || screen.Contains("ModalEpisodeSelect"))
                {
                    return screen;
                }
                app.Do(screen.Contains("QuestionUI(Clone)") ? "tap QuestionUI.OnChoice 1" : screen.Contains("ModalWrap/ModalConfirm") ? "tap ModalConfirm.OnOK" : "tap GameUIManager.Next");
            }
            throw new Exception("the chapter does not end");
        }

        // chapter 1 of episode 1 played, chapter 2 opened with a ticket and played: the read-ahead modal of chapter 3 is up
        static string ToChapter3(App app)
        {
            FinishChapter(app.StartLoveInTheLibrary());
            app.Do("tap ModalChapterStart.OnStartEpisode");
            return FinishChapter(app);
        }

        static JToken Save(App app, int episodeId = 1012)
        {
            return app.User()["Saves"].FirstOrDefault(s => (int)s["EpisodeId"] == episodeId);
        }

        static string Local(App app)
        {
            return File.ReadAllText(Path.Combine(app.Data, "app", "usr", "user_local"));
        }

        // the test's own data: the user's balance set in the server's state
        static void SetBalance(App app, int tickets, int rubies)
        {
            app.ChangeUser(user => { user["Ticket"] = tickets; user["Ruby"] = rubies; });
        }

        // The app measures time away with TimeUtil, the phone's wall clock (the server stand-in keeps the same clock), which no
        // player line moves: an hour in the background is given by setting the app's last login an hour back.
        static void AnHourAway(App app)
        {
            dynamic local = ((dynamic)app.Call("QuavoTo.UserDataManager", "get_Instance")).UserLocal;
            local.LastLoginAt -= 3601;
        }

        [Fact]
        public void NextChapterOpensWithATicket()
        {
            using (var app = new App().NewUser(true).StartLoveInTheLibrary())
            {
                var screen = FinishChapter(app);
                Assert.Contains(Modal + "ModalChapterStart(Clone)/m_start_next_chapter: \"Start Chapter 2\"", screen);
                Assert.Contains("HeaderTicketItem(Clone)/m_TicketNumText: \"3\"", screen);
                app.Do("tap ModalChapterStart.OnStartEpisode");
                Assert.Contains(Text, app.Screen());
                Assert.Equal((2, 2), ((int)app.User()["Ticket"], (int)Save(app)["ChapterId"]));
                Assert.Contains("HeaderTicketItem(Clone)/m_TicketNumText: \"2\"", FinishChapter(app));
            }
        }

        [Fact]
        public void WithoutTicketsTheNextChapterOffersTheShop()
        {
            using (var app = new App().NewUser(true))
            {
                SetBalance(app, 0, 6);
                FinishChapter(app.Boot().StartLoveInTheLibrary());
                app.Do("tap ModalChapterStart.OnStartEpisode");
                Assert.Matches(Modal + "ModalNotEnoughTicket\\(Clone\\)/m_CoolDownObj/m_CoolDownTime: \"0[23]:", app.Screen());
                // The countdown grows in once, and pulses once when the seconds left come to a multiple of five (a pulse moves x and y
                // only, for a second). The seconds left follow the wall clock: the test sleeps to the start of such a second.
                dynamic countdown = ((dynamic)app.Call("QuavoTo.UIManager", "get_Instance")).transform.Find("m_ModalObj/ModalNotEnoughTicket(Clone)/m_CoolDownObj");
                Assert.Equal(1f, (float)countdown.localScale.z);
                long next = ((dynamic)app.Call("QuavoTo.UserDataManager", "get_Instance")).UserStatus.NextTicketTimeStamp;
                var second = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 1;
                second += ((next - second) % 5 + 5) % 5;
                System.Threading.Thread.Sleep(DateTimeOffset.FromUnixTimeSeconds(second) - DateTimeOffset.UtcNow + TimeSpan.FromMilliseconds(20));
                app.Do("wait 1.5");
                for (var i = 0; i < 10; i++)
                {
                    app.Call("UnityEngine.Host", "Frame");
                    Assert.Equal(1f, (float)countdown.localScale.x);
                }
                app.Do("tap ModalNotEnoughTicket.OpenShop");
                Assert.Contains("ModalShop(Clone)/Content/ShopTicketItem(Clone)[2]/m_Title: \"x12\"", app.Screen());
                Assert.Equal(1, (int)Save(app)["ChapterId"]);
            }
        }

        [Fact]
        public void TheServerRefusesATicketTheUserNoLongerHas()
        {
            using (var app = new App().NewUser(true).StartLoveInTheLibrary())
            {
                FinishChapter(app);
                // the app still shows 3 tickets; the restarted server first asks it to sign in again
                SetBalance(app, 0, 6);
                app.Do("tap ModalChapterStart.OnStartEpisode");
                app.Do("tap ModalConfirm.OnOK");
                app.Do("tap ModalChapterStart.OnStartEpisode");
                Assert.Contains(Modal + "ModalConfirm(Clone)/m_Message: \"A network error occurred.\"", app.Screen());
                Assert.Equal((0, 1), ((int)app.User()["Ticket"], (int)Save(app)["ChapterId"]));
            }
        }

        [Fact]
        public void RestartReplaysChapterOneFreeAndALaterChapterForATicket()
        {
            using (var app = new App().NewUser(true).StartLoveInTheLibrary())
            {
                FinishChapter(app);
                app.Do("tap ModalChapterStart.OnRestartEpisode");
                Assert.Contains(Modal + "ModalConfirm(Clone)/m_Message: \"Play this chapter again from the start?\"", app.Screen());
                app.Do("tap ModalConfirm.OnOK");
                Assert.Contains(Text, app.Screen());
                Assert.Equal((3, 1), ((int)app.User()["Ticket"], (int)Save(app)["ChapterId"]));
                FinishChapter(app);
                app.Do("tap ModalChapterStart.OnStartEpisode");
                Assert.Contains("ModalAheadRead(Clone)/m_restart_chapter: \"Replay Chapter 2\"", FinishChapter(app));
                app.Do("tap ModalAheadRead.OnRestartEpisode");
                app.Do("tap ModalConfirm.OnOK");
                Assert.Contains(Text, app.Screen());
                Assert.Equal((1, 2), ((int)app.User()["Ticket"], (int)Save(app)["ChapterId"]));
            }
        }

        [Fact]
        public void ReadAheadChargesTheRubiesAndATicket()
        {
            using (var app = new App().NewUser(true))
            {
                var screen = ToChapter3(app);
                Assert.Contains("ModalAheadRead(Clone)/m_read_ahead_title: \"Read Chapter 3 Early\"", screen);
                Assert.Contains("ModalAheadRead(Clone)/m_ruby: \"5\"", screen);
                app.Do("tap ModalAheadRead.OnStartEpisode");
                Assert.Contains(Text, app.Screen());
                Assert.Equal((1, 1, 3), ((int)app.User()["Ticket"], (int)app.User()["Ruby"], (int)Save(app)["ChapterId"]));
            }
        }

        [Fact]
        public void WithoutAReadAheadPriceTheNextChapterCountsDown()
        {
            using (var app = new App())
            {
                // the test's own server data: chapter 3 of episode 1 without its read-ahead price
                var data = Path.Combine(app.Data, "server-data");
                var from = Path.Combine(AppContext.BaseDirectory, "data");
                foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
                {
                    var to = Path.Combine(data, Path.GetRelativePath(from, file));
                    Directory.CreateDirectory(Path.GetDirectoryName(to));
                    File.Copy(file, to);
                }
                File.WriteAllText(Path.Combine(data, "dramas.json"), File.ReadAllText(Path.Combine(from, "dramas.json")).Replace("\"ruby\": 5, ", ""));
                app.StopServer();
                app.Server = new GameServer.Server(new Uri(app.Url).Port, data, app.State);
                app.Server.Start();
                var screen = ToChapter3(app.NewUser(true));
                Assert.Matches(Modal + "ModalComingSoon\\(Clone\\)/m_CoolDownTime: \"\\d+:\\d\\d:\\d\\d:\\d\\d\"", screen);
                Assert.Contains("ModalComingSoon(Clone)/m_restart_chapter: \"Replay Chapter 2\"", screen);
            }
        }

        [Fact]
        public void WithoutRubiesReadingAheadOffersTheShop()
        {
            using (var app = new App().NewUser(true))
            {
                SetBalance(app, 3, 0);
                ToChapter3(app.Boot());
                app.Do("tap ModalAheadRead.OnStartEpisode");
                Assert.Contains(Modal + "ModalNotEnoughRuby(Clone)/m_Title: \"Not enough rubies to read ahead.\"", app.Screen());
                app.Do("tap ModalNotEnoughRuby.OpenShop");
                Assert.Contains("ModalShop(Clone)/Content/ShopRubyItem(Clone)", app.Screen());
                Assert.Equal(2, (int)Save(app)["ChapterId"]);
            }
        }

        [Fact]
        public void ReadAheadSharesOnFacebook()
        {
            using (var app = new App().NewUser(true))
            {
                ToChapter3(app);
                Assert.Contains("FB.ShareLink http://app.example/land.html", App.Output(() => app.Do("tap ModalAheadRead.OnShareFacebook")));
                Assert.Contains("ModalAheadRead(Clone)", app.Screen());
            }
        }

        [Fact]
        public void LastChapterEndGivesTheBonusAndFiveStarsOfTheReviewOpenTheStore()
        {
            using (var app = new App().NewUser(true))
            {
                ToChapter3(app);
                app.Do("tap ModalAheadRead.OnStartEpisode");
                var screen = FinishChapter(app);
                Assert.Contains("ModalRubyPrize(Clone)/m_Message: \"You got 3 rubies for finishing the chapter!\"", screen);
                Assert.Equal((4, 30), ((int)app.User()["Ruby"], (int)app.User()["Point"]));
                app.Do("tap ModalRubyPrize.OnOK");
                app.Do("tap ModalReview.OnReview 5");
                Assert.Contains("OPEN URL https://play.google.com/store/apps/details?id=com.example.storyapp", App.Output(() => app.Do("tap ModalReview.OnSubmit")));
                Assert.Contains("\"IsReviewed\":true", Local(app));
                Assert.Contains("EpisodeDetailItem(Clone)/m_Progress: \"Chapter 3/3\"", app.Screen());
                app.Do("tap EpisodeDetailItem.OnBtnStartEpisode");
                screen = app.Screen();
                Assert.Contains(Modal + "ModalChapterRestart(Clone)/m_restart_chapter: \"Replay Chapter 3\"", screen);
                Assert.DoesNotContain("m_start_next_chapter", screen);
            }
        }

        [Fact]
        public void PrologueEndResetsItAndOffersTheEpisodes()
        {
            using (var app = new App().NewUser(true).StartLoveInTheLibrary(1))
            {
                FinishChapter(app);
                app.Do("tap ModalChapterStart.OnStartEpisode");
                var screen = FinishChapter(app);
                Assert.Contains("ModalEpisodeSelect(Clone)", screen);
                Assert.Null(Save(app, 1011));
                app.Do("tap EpisodeSelectThumbnail.OnClick");
                Assert.Contains(Text, app.Screen());
                Assert.Equal(1, (int)Save(app)["ChapterId"]);
            }
        }

        [Fact]
        public void InGameMenuRenamesAndItsChapterJumpIsRefused()
        {
            using (var app = new App(debug: true).NewUser(true).StartLoveInTheLibrary())
            {
                app.Do("tap GameUI.OnMenu");
                app.Do("tap GameUIManager/ModalWrap/GameSettingUI(Clone)/m_Content/SettingItem(Clone)[2]");
                Assert.Contains("ModalChapterList(Clone)/m_Content/SettingItem(Clone)[2]/m_Title: \"Chapter 2\"", app.Screen());
                app.Do("tap GameUIManager/ModalWrap/ModalChapterList(Clone)/m_Content/SettingItem(Clone)[2]");
                Assert.Contains("ModalConfirm(Clone)/m_Message: \"A network error occurred.\"", app.Screen());
                Assert.Equal((3, 1), ((int)app.User()["Ticket"], (int)Save(app)["ChapterId"]));
                app.Do("tap ModalConfirm.OnOK");
                app.Do("tap ModalChapterList.Hide");
                app.Do("tap GameUIManager/ModalWrap/GameSettingUI(Clone)/m_Content/RenameItem(Clone)");
                app.Do("type GameUIManager/ModalWrap/ModalInput(Clone)/m_inputField Aoi");
                app.Do("tap GameUIManager/ModalWrap/ModalInput(Clone)/m_okButton");
                Assert.Equal("Aoi", (string)app.User()["Nicknames"]["101"]);
                app.Do("tap GameUI.OnHome");
                Assert.Contains("EpisodeDetailItem(Clone)/StartButton: \"Resume\"", app.Screen());
            }
        }

        [Fact]
        public void AnInterruptedEpisodeResumesAtTheNextStart()
        {
            using (var app = new App().NewUser(true).StartLoveInTheLibrary())
            {
                Assert.Contains("\"InGame\":true", Local(app));
                app.Boot();
                Assert.Contains(Text, app.Screen());
                Assert.DoesNotContain("TopScreen", app.Screen());
            }
        }

        [Fact]
        public void PauseInGameSendsTheProgressAndAnHourAwayLogsInAgain()
        {
            using (var app = new App().NewUser(true).StartLoveInTheLibrary(1))
            {
                app.Do("tap GameUIManager.Next");
                app.Do("tap GameUIManager.Next");
                var login = Local(app);
                Assert.Equal(1, (int)Save(app, 1011)["CommandId"]);
                app.Do("pause");
                Assert.True((int)Save(app, 1011)["CommandId"] > 1);
                app.Do("resume");
                Assert.Equal(login, Local(app));
                AnHourAway(app);
                app.Do("pause");
                app.Do("resume");
                Assert.NotEqual(login, Local(app));
                Assert.Contains(Text, app.Screen());
            }
        }

        [Fact]
        public void ComingBackToTheTopPageAfterAnHourLogsInAgain()
        {
            using (var app = new App().NewUser(true))
            {
                AnHourAway(app);
                var login = Local(app);
                app.Do("pause");
                app.Do("resume");
                Assert.NotEqual(login, Local(app));
                Assert.Contains("/m_Title: \"Popular\"", app.Screen());
            }
        }
    }
}
