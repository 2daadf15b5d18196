using Xunit;

namespace QuavoTo.Tests
{
    public class BootTests
    {
        [Fact]
        public void BootSceneStartsItsManagersAndLoadsTheLoginScene()
        {
            using (var app = new App().Boot())
            {
                var scene = app.Call("UnityEngine.SceneManagement.SceneManager", "GetSceneByName", "LoginScene");
                Assert.True((bool)scene.GetType().GetProperty("isLoaded").GetValue(scene));
                Assert.Contains("LoginScreen/m_WindowWrapObj/LanguagePageWindow(Clone)", app.Screen());
            }
        }
    }
}
