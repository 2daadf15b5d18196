using System.IO;
using Xunit;

namespace QuavoTo.Tests
{
    public class ProgressTests
    {
        static string Local(App app)
        {
            return File.ReadAllText(Path.Combine(app.Data, "app", "usr", "user_local"));
        }

        // The app measures time away with TimeUtil, the phone's wall clock (the server stand-in keeps the same clock), which no
        // player line moves: an hour in the background is given by setting the app's last login an hour back.
        static void AnHourAway(App app)
        {
            dynamic local = ((dynamic)app.Call("QuavoTo.UserDataManager", "get_Instance")).UserLocal;
            local.LastLoginAt -= 3601;
        }

        [Fact]
        public void ComingBackToTheTopPageAfterAnHourLogsInAgain()
        {
            using (var app = new App().Boot())
            {
                app.Do("tap SettingItem.onClick");
                var login = Local(app);
                app.Do("pause");
                app.Do("resume");
                Assert.Equal(login, Local(app));
                AnHourAway(app);
                app.Do("pause");
                app.Do("resume");
                Assert.NotEqual(login, Local(app));
                Assert.Contains("/m_Title: \"人気\"", app.Screen());
            }
        }
    }
}
