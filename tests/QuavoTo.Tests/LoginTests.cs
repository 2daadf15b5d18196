using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MsgPack;
using MsgPack.Serialization;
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
            using (var app = new App().Boot())
            {
                app.Do("tap SettingItem.onClick");  // the last item, 日本語 (2); a new user starts in English (1)
                Assert.Contains("\"Lang\":2", File.ReadAllText(Path.Combine(app.Data, "server-state.json")));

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
            using (var app = new App().Boot())
            {
                app.Do("tap SettingItem.onClick");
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
            var output = Console.Out;
            var printed = new StringWriter();
            using (var app = new App().Boot())
            {
                app.Do("tap SettingItem.onClick");
                app.Server.Rules.Maintenance = true;
                app.Boot();
                Assert.Contains("m_Message: \"メンテナンス中です。", app.Screen());

                app.Server.Rules.Maintenance = false;
                app.Server.Rules.MinAppVersion = "1.1";
                app.Do("tap ModalConfirm.OnOK");
                Assert.Contains("m_Message: \"新しいバージョンがあります。", app.Screen());

                app.Server.Rules.MinAppVersion = "1.0";
                Console.SetOut(printed);
                try { app.Do("tap ModalConfirm.OnOK"); } finally { Console.SetOut(output); }
                Assert.Contains("OPEN URL https://play.google.com/store/apps/details?id=com.example.storyapp", printed.ToString());
                Assert.Contains("DramaGroup(Clone)[3]/m_Title: \"人気\"", app.Screen());
            }
        }

        [Fact]
        public void MsgPackCarriesTheAppsRequestAndTheServersAnswer()
        {
            var serializer = MessagePackSerializer.Get<MessagePackObject>();
            var sent = new MemoryStream();
            var request = new LoginRequest().packed;
            request.Add(new I18nMasterRequest { LangugeId = 2 }.packed[0]);
            serializer.Pack(sent, new MessagePackObject(request));
            var batch = ((object[])global::MessagePack.MessagePackSerializer.Deserialize<object>(sent.ToArray())).Cast<Dictionary<object, object>>().ToList();
            Assert.Equal(new[] { "010001", "020004", "050001", "070001", "060001", "070002" }, batch.Select(r => r["id"]));
            Assert.Equal("2", batch[5]["language_id"]);

            var answer = global::MessagePack.MessagePackSerializer.Serialize<object>(new Dictionary<string, object>
            {
                ["050001"] = new Dictionary<string, object> { ["ruby"] = 300, ["email"] = "", ["lang"] = 2 },
                ["070001"] = new List<object> { new Dictionary<string, object> { ["id"] = 1, ["title"] = "English" } },
                ["050007"] = true,
            });
            var response = serializer.Unpack(new MemoryStream(answer)).AsDictionary();

            Assert.Equal(new[] { "050001", "070001", "050007" }, response.Keys.Select(k => k.AsString()));
            var status = response["050001"].AsDictionary();
            Assert.Equal((300, "", 2), (status["ruby"].AsInt32(), status["email"].AsString(), status["lang"].AsInt32()));
            Assert.Equal("English", response["070001"].AsList()[0].AsDictionary()["title"].AsString());
            Assert.True(response["050007"].AsBoolean());
            Assert.Throws<InvalidOperationException>(() => status["email"].AsInt32());
        }
    }
}
