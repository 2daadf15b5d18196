using Xunit;

namespace QuavoTo.Tests
{
    public class LoginTests
    {
        [Fact]
        public void NewPhoneLogsInThroughTheLanguagePageToTheTopPage()
        {
            using (var app = new App().Boot())
            {
                var screen = app.Screen();
                Assert.Contains("LanguagePageWindow(Clone)/m_Content/SettingItem(Clone)/m_Title: \"English\"", screen);
                Assert.Contains("SettingItem(Clone)[2]/m_Title: \"日本語\"", screen);

                app.Do("tap SettingItem.onClick");

                screen = app.Screen();
                Assert.DoesNotContain("LanguagePageWindow", screen);
                Assert.Contains("TopScreen(Clone)/Content/DramaGroup(Clone)[3]/m_Title: \"人気\"", screen);
                Assert.Contains("TopScreen(Clone)/slider/DramaGroup(Clone)/m_Title: \"特集\"", screen);
                Assert.Contains("HeaderTicketItem(Clone)/m_TicketNumText: \"3\"", screen);
            }
        }

        [Fact]
        public void TheLanguagePickIsSentAndTheNextStartGoesStraightToTheTopPage()
        {
            using (var app = new App().NewUser())  // the last item, 日本語 (2); a new user starts in English (1)
            {
                Assert.Equal(2, (int)app.User()["Lang"]);

                app.StopServer();
                app.StartServer();
                app.Boot();

                var screen = app.Screen();
                Assert.DoesNotContain("LanguagePageWindow", screen);
                Assert.Contains("DramaGroup(Clone)[3]/m_Title: \"人気\"", screen);
            }
        }

        [Fact]
        public void WithTheServerDownTheConfirmModalShowsTheNetworkErrorAndOkRetries()
        {
            using (var app = new App().NewUser())
            {
                app.StopServer();
                app.Boot();
                Assert.Contains("ModalConfirm(Clone)/m_Message: \"通信エラーが発生しました。\"", app.Screen());
                app.Do("tap ModalConfirm.OnOK");
                Assert.Contains("ModalConfirm(Clone)/m_Message: \"通信エラーが発生しました。\"", app.Screen());

                app.StartServer();
                app.Do("tap ModalConfirm.OnOK");

                Assert.Contains("DramaGroup(Clone)[3]/m_Title: \"人気\"", app.Screen());
            }
        }

        [Fact]
        public void MaintenanceAndForceUpdateShowTheirMessagesAndUpdateOpensTheStore()
        {
            using (var app = new App().NewUser())
            {
                app.Server.Rules.Maintenance = true;
                app.Boot();
                Assert.Contains("m_Message: \"メンテナンス中です。", app.Screen());

                app.Server.Rules.Maintenance = false;
                app.Server.Rules.MinAppVersion = "1.1";
                app.Do("tap ModalConfirm.OnOK");
                Assert.Contains("m_Message: \"新しいバージョンがあります。", app.Screen());

                app.Server.Rules.MinAppVersion = "1.0";
                Assert.Contains("OPEN URL https://play.google.com/store/apps/details?id=com.example.storyapp", App.Output(() => app.Do("tap ModalConfirm.OnOK")));
                Assert.Contains("DramaGroup(Clone)[3]/m_Title: \"人気\"", app.Screen());
            }
        }
    }
}
