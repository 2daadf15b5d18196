using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace QuavoTo.Tests
{
    public class BrowseTests
    {
        const string Detail = "ProductPageWindow(Clone)/m_Content/ProductDetailItem(Clone)/";
        const string Episode = "EpisodePageWindow(Clone)/m_Content/EpisodeDetailItem(Clone)/";
        const string Search = "UIManager/m_HeaderObj/SearchPageHeader(Clone)/InputText";
        const string Groups = "UIManager/m_ScreenObj/TopScreen(Clone)/Content/";
        const string Episodes = "UIManager/m_windowObj/ProductPageWindow(Clone)/m_Content/EpisodeItem(Clone)";

        static int Count(string screen, string text)
        {
            return Regex.Matches(screen, Regex.Escape(text)).Count;
        }

        [Fact]
        public void TopPageListsTheGroupsAndTheSliderAndAnnouncesTheLoginBonus()
        {
            using (var app = new App().Boot())
            {
                // every thumbnail reached its image
                Assert.DoesNotContain("Exception", App.Output(() => app.Do("tap SettingItem.onClick")));
                var screen = app.Screen();
                Assert.Contains("TopScreen(Clone)/slider/DramaGroup(Clone)/m_Title: \"特集\"", screen);
                Assert.Contains(Groups + "DramaGroup(Clone)[3]/m_Title: \"人気\"", screen);
                Assert.Equal(3, Count(screen, "/DramaGroupItem(Clone)"));
                Assert.Contains("ModalRubyPrize(Clone)/m_Message: \"ログインボーナスでルビーを1個獲得しました！\"", screen);
                app.Do("tap ModalRubyPrize.OnOK");
                Assert.DoesNotContain("ModalRubyPrize", app.Screen());
            }
        }

        [Fact]
        public void DramaOpensItsPageWithItsEpisodes()
        {
            using (var app = new App().NewUser())
            {
                app.Do("tap " + Groups + "DramaGroup(Clone)/Content/DramaGroupItem(Clone)");
                var screen = app.Screen();
                Assert.Contains(Detail + "m_Title: \"Love in the Library\"", screen);
                Assert.Contains(Detail + "StartButton: \"プロローグ\", button", screen);
                Assert.Contains(Episodes + "[2]/m_Title: \"Episode 1: The Last Page\"", screen);
                Assert.DoesNotContain("TopScreen", screen);
            }
        }

        [Fact]
        public void EpisodeOpensItsPage()
        {
            using (var app = new App().NewUser())
            {
                app.Do("tap " + Groups + "DramaGroup(Clone)/Content/DramaGroupItem(Clone)");
                app.Do("tap " + Episodes + "[2]");
                var screen = app.Screen();
                Assert.Contains(Episode + "m_Title: \"Episode 1: The Last Page\"", screen);
                Assert.Contains(Episode + "m_Progress: \"チャプター 1/3\"", screen);
                Assert.Contains(Episode + "StartButton: \"はじめる\", button", screen);
            }
        }

        static void Swipe(App app, int dx)
        {
            app.Do("tap EpisodePageWindow.OnBeginDrag 0");
            app.Do("tap EpisodePageWindow.OnDrag " + dx);
            app.Do("tap EpisodePageWindow.OnEndDrag 0");
        }

        [Fact]
        public void BackAndASwipeToTheRightReturn()
        {
            using (var app = new App().NewUser())
            {
                // an episode banner opens the drama page and over it the episode page
                app.Do("tap " + Groups + "DramaGroup(Clone)[2]/Content/DramaHorizontalGroupItem(Clone)");
                // a swipe must move the finger more than 200 to the right
                Swipe(app, 150);
                Assert.Contains(Episode, app.Screen());
                Swipe(app, 250);
                var screen = app.Screen();
                Assert.Contains(Detail + "m_Title: \"Love in the Library\"", screen);
                Assert.DoesNotContain(Episode, screen);
                app.Do("tap ProductPageHeader.OnBack");
                screen = app.Screen();
                Assert.Contains(Groups + "DramaGroup(Clone)", screen);
                Assert.DoesNotContain(Detail, screen);
            }
        }

        [Fact]
        public void SearchShowsTheMatchesOrTheEmptyResult()
        {
            using (var app = new App().NewUser())
            {
                app.Do("tap TopPageHeader.OnSearch");
                Assert.Contains("SearchEmptyResultItem", app.Screen());
                app.Do("type " + Search + " love");
                var screen = app.Screen();
                Assert.Contains("SearchProductItem(Clone)/m_Title: \"Love in the Library\"", screen);
                Assert.Contains("SearchProductItem(Clone)[2]/m_Title: \"Love Letters from Tomorrow\"", screen);
                Assert.DoesNotContain("SearchProductItem(Clone)[3]", screen);
                app.Do("type " + Search + " zzz");
                screen = app.Screen();
                Assert.Contains("SearchEmptyResultItem", screen);
                Assert.DoesNotContain("SearchProductItem", screen);
            }
        }

        // a search still pending (its error shown until OK) holds back the next text, which is searched when it ends
        [Fact]
        public void SearchTextChangedWhileASearchIsPendingIsSearchedAfterIt()
        {
            using (var app = new App().NewUser())
            {
                app.Do("tap TopPageHeader.OnSearch");
                app.Server.Rules.Maintenance = true;
                app.Do("type " + Search + " zzz");
                Assert.Contains("ModalConfirm(Clone)/m_Message: \"メンテナンス中です。しばらくしてからお試しください。\"", app.Screen());
                app.Server.Rules.Maintenance = false;
                app.Do("type " + Search + " love");
                app.Do("tap ModalConfirm.OnOK");
                Assert.Contains("SearchProductItem(Clone)/m_Title: \"Love in the Library\"", app.Screen());
            }
        }

        [Fact]
        public void SearchResultNotOnTheTopPageIsFetchedWhenOpened()
        {
            using (var app = new App().NewUser())
            {
                app.Do("tap TopPageHeader.OnSearch");
                app.Do("type " + Search + " winter");
                app.Do("tap SearchProductItem.OnClick");
                var screen = app.Screen();
                Assert.Contains(Detail + "m_Title: \"The Winter Station\"", screen);
                Assert.Contains(Episodes + "[2]/m_Title: \"Night 1: The Waiting Room\"", screen);
            }
        }

        [Fact]
        public void TutorialPickStartsThePrologue()
        {
            using (var app = new App(recommend: true).NewUser())
            {
                Assert.Contains("TutorialThumbnail(Clone)/m_Title: \"Start with a love story\"", app.Screen());
                app.Do("tap TutorialThumbnailItem.OnClick");
                // the server opened the prologue and sent its save; the game began with it
                Assert.True(File.Exists(Path.Combine(app.Data, "app", "data", "ep", "101", "1011", "1")));
                Assert.Contains("\"InGame\":true,\"LastPlayedDramaId\":101,\"LastPlayedEpisodeId\":1011", File.ReadAllText(Path.Combine(app.Data, "app", "usr", "user_local")));
            }
        }

        [Fact]
        public void FreeTicketRefillsWhenTheHeaderTimerRunsOut()
        {
            using (var app = new App())
            {
                // one ticket short of the cap: a free one is due after the interval
                app.Server.Rules.StartTicket = 2;
                app.Server.Rules.FreeTicketInterval = 6;
                var screen = app.NewUser().Screen();
                Assert.Contains("HeaderTicketItem(Clone)/m_TicketNumText: \"2\"", screen);
                Assert.Contains("HeaderRubyItem(Clone)/m_RubyNumText: \"6\"", screen);
                var left = TimeSpan.Parse(Regex.Match(screen, "m_CoolDownObj/m_CoolDownTime: \"([0-9:]+)\"").Groups[1].Value);
                Thread.Sleep(left + TimeSpan.FromSeconds(1));
                app.Do("wait 1");
                screen = app.Screen();
                Assert.Contains("HeaderTicketItem(Clone)/m_TicketNumText: \"3\"", screen);
                Assert.DoesNotContain("m_CoolDownTime", screen);
            }
        }

        [Fact]
        public void DramaSettingSetsDownloadAllFirst()
        {
            using (var app = new App().NewUser())
            {
                app.Do("tap DramaGroupItem.onClick");
                app.Do("tap ProductPageWindow.OnSetting");
                var item = "UIManager/m_ModalObj/ModalProductSetting(Clone)/m_Content/DownloadAllItem(Clone)";
                Assert.Contains(item + ": toggle off", app.Screen());
                Assert.DoesNotContain("ResetItem", app.Screen());
                app.Do("tap " + item);
                Assert.Contains("\"DownloadFirstList\":[103]", File.ReadAllText(Path.Combine(app.Data, "app", "usr", "user_local")));
            }
        }

        // the prologue of Love in the Library played to its third line, then home: its save is on the phone and on the server
        static App PlayedPrologue(App app)
        {
            app.NewUser().StartLoveInTheLibrary(1).Do("tap GameUIManager.Next");
            app.Do("tap GameUIManager.Next");
            app.Do("tap GameUI.OnHome");
            return app;
        }

        [Fact]
        public void DramaSettingResetsThePrologueProgress()
        {
            using (var app = PlayedPrologue(new App()))
            {
                Assert.Contains(Detail + "StartButton: \"つづきから\"", app.Screen());
                Assert.Contains(app.User()["Saves"], s => (int)s["EpisodeId"] == 1011);
                app.Do("tap ProductPageWindow.OnSetting");
                app.Do("tap UIManager/m_ModalObj/ModalProductSetting(Clone)/m_Content/ResetItem(Clone)");
                Assert.Contains("ModalMessage(Clone)/m_Message: \"このエピソードの進行をリセットしますか？\"", app.Screen());
                app.Do("tap ModalMessage.OnOK");
                Assert.DoesNotContain(app.User()["Saves"], s => (int)s["EpisodeId"] == 1011);
                app.Do("tap ModalProductSetting.Hide");
                Assert.Contains(Detail + "StartButton: \"プロローグ\", button", app.Screen());
            }
        }

        [Fact]
        public void EpisodeSettingDeletesTheDownloadedFiles()
        {
            using (var app = PlayedPrologue(new App()))
            {
                var assets = Path.Combine(app.Data, "cache", "app", "assets", "library_love");
                Assert.NotEmpty(Directory.GetFiles(assets));
                app.Do("tap " + Episodes);
                app.Do("tap EpisodePageWindow.OnSetting");
                app.Do("tap UIManager/m_ModalObj/ModalEpisodeSetting(Clone)/m_Content/DeleteItem(Clone)");
                Assert.Contains("ModalMessage(Clone)/m_Message: \"このドラマのデータを削除しますか？\"", app.Screen());
                app.Do("tap ModalMessage.OnOK");
                app.Do("wait 1");
                Assert.False(Directory.Exists(assets));
                // the modal, drawn again, no longer offers the deletion
                Assert.DoesNotContain("ModalEpisodeSetting(Clone)/m_Content/DeleteItem", app.Screen());
            }
        }
    }
}
