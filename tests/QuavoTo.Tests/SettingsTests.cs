using System.Linq;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace QuavoTo.Tests
{
    public class SettingsTests
    {
        const string Items = "UIManager/m_ScreenObj/SettingScreen(Clone)/m_Content/";
        const string DebugItems = "UIManager/m_ModalObj/ModalDebug(Clone)/m_Content/";

        // a new user (日本語) opens settings from the footer
        static App Settings(bool debug = false)
        {
            var app = new App(debug: debug).NewUser();
            app.Do("tap MainFooter.OnSetting");
            return app;
        }

        [Fact]
        public void SettingsListItsItemsAndOpenLinks()
        {
            using (var app = Settings())
            {
                var screen = app.Screen();
                Assert.Contains("SettingPageHeader(Clone)/AssetItem/HeaderTicketItem(Clone)/m_TicketNumText: \"3\"", screen);
                Assert.Contains(Items + "TermsItem(Clone)/m_Title: \"利用規約\"", screen);
                Assert.DoesNotContain("Debug Options", screen);
                Assert.Contains("OPEN URL https://www.studio.example/ja/terms", App.Output(() => app.Do("tap " + Items + "TermsItem(Clone)")));
                app.Do("tap SettingPageHeader.OnBack");
                Assert.Contains("TopPageHeader(Clone)", app.Screen());
                Assert.DoesNotContain("SettingScreen(Clone)", app.Screen());
            }
        }

        [Fact]
        public void UserSettingCopiesTheUserId()
        {
            using (var app = Settings())
            {
                app.Do("tap " + Items + "UserSettingItem(Clone)");
                app.Do("tap SettingItem.onClick");
                var id = (string)app.Call("UnityEngine.GUIUtility", "get_systemCopyBuffer");
                Assert.Equal(id, (string)app.User()["Identifier"]);
                var screen = app.Screen();
                Assert.Contains("ModalUserSetting(Clone)/m_Content/SettingItem(Clone)/m_Title: \"ID : " + id + "\"", screen);
                Assert.Contains("\"ユーザーIDをコピーしました。\"", screen);
            }
        }

        [Fact]
        public void LanguageChangeReloadsTheTopPageInTheNewLanguage()
        {
            using (var app = Settings())
            {
                app.Do("tap " + Items + "LanguageItem(Clone)");
                app.Do("tap UIManager/m_ModalObj/ModalLanguage(Clone)/m_Content/SettingItem(Clone)");
                var screen = app.Screen();
                Assert.Contains("TopScreen(Clone)/Content/DramaGroup(Clone)/m_Title: \"QuavoTo Picks\"", screen);
                Assert.DoesNotContain("おすすめ", screen);
                Assert.Equal(1, (int)app.User()["Lang"]);
            }
        }

        [Fact]
        public void DebugMenuResetsAndGrantsAreRefusedAndBalancesStay()
        {
            using (var app = Settings(debug: true))
            {
                app.Do("tap SettingItem.onClick");
                foreach (var item in new[] { "[3]", "[4]" })
                {
                    app.Do("tap " + DebugItems + "SettingItem(Clone)" + item);
                    Assert.Contains("ModalConfirm(Clone)/m_Message: \"通信エラーが発生しました。\"", app.Screen());
                    app.Do("tap ModalConfirm.OnOK");
                }
                app.Do("tap " + DebugItems + "SettingItem(Clone)[5]");
                // the empty number is not valid: OK takes no tap until one is typed
                Assert.Contains("ModalInput(Clone)/m_okButton: image", app.Screen());
                app.Do("type UIManager/m_ModalObj/ModalInput(Clone)/m_inputField 5");
                app.Do("tap UIManager/m_ModalObj/ModalInput(Clone)/m_okButton");
                var screen = app.Screen();
                Assert.Contains("ModalConfirm(Clone)/m_Message: \"通信エラーが発生しました。\"", screen);
                Assert.Contains("HeaderRubyItem(Clone)/m_RubyNumText: \"6\"", screen);
                Assert.Equal(6, (int)app.User()["Ruby"]);
            }
        }

        [Fact]
        public void DebugMenuSwitchesToTheDevServerDeletesTheCacheAndOpensTheNews()
        {
            using (var app = Settings(debug: true))
            {
                app.Do("tap SettingItem.onClick");
                app.Do("tap " + DebugItems + "SettingItemToggle(Clone)[2]");
                Assert.Contains("TopScreen(Clone)/Content/DramaGroup(Clone)/m_Title: \"QuavoToのおすすめ\"", app.Screen());
                Assert.True(File.Exists(Path.Combine(app.Data, "dev", "usr", "user_status")));
                Assert.True(Directory.Exists(Path.Combine(app.Data, "cache", "dev")));
                app.Do("tap MainFooter.OnSetting");
                app.Do("tap SettingItem.onClick");
                app.Do("tap " + DebugItems + "SettingItem(Clone)");
                Assert.False(Directory.Exists(Path.Combine(app.Data, "cache", "dev")));
                Assert.True(Directory.Exists(Path.Combine(app.Data, "cache", "app")));
                Assert.Contains("WEBVIEW http://google.co.jp/", App.Output(() => app.Do("tap " + DebugItems + "SettingItem(Clone)[2]")));
            }
        }

        [Fact]
        public void NotificationsAreScheduledFromTheUserStatus()
        {
            using (var app = new App())
            {
                var printed = App.Output(() => app.NewUser());
                Assert.Contains("NOTIFICATION 10002 in 604800s", printed);
                Assert.DoesNotContain("NOTIFICATION 10001", printed);
                // the user has spent two tickets: a free one is pending
                app.ChangeUser(user => user["Ticket"] = 1);
                printed = App.Output(() => app.Boot());
                Assert.Contains("NOTIFICATION 10002 in 604800s: おひさしぶりです！", printed);
                Assert.Matches(@"NOTIFICATION 10001 in 10(79\d|800)s: チケット回復", printed);
            }
        }

        [Fact]
        public void PushOpensTheDramaOrEpisodePageAndTheTokenSubscribes()
        {
            using (var app = new App().NewUser())
            {
                app.Do("pause");
                app.Do("resume");
                app.Do("push command=drama id=102");
                Assert.Contains("ProductPageWindow(Clone)/m_Content/ProductDetailItem(Clone)/m_Title: \"Love Letters from Tomorrow\"", app.Screen());
                app.Do("push command=episode drama_id=101 episode_id=1012");
                var window = app.Call("QuavoTo.UIManager", "GetActiveWindow");
                Assert.StartsWith("EpisodePageWindow(Clone)", window.ToString());
                Assert.Equal(1012, ((IDictionary<string, object>)window.GetType().GetProperty("Data").GetValue(window))["episode_id"]);
                app.Do("tap FirebaseManager.SubscribeEvent news True");
                Assert.Equal("news", (string)app.User()["Topics"].Single());
            }
        }
    }
}
