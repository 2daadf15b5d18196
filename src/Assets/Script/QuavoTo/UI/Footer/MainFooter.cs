using UnityEngine;

namespace QuavoTo
{
    public class MainFooter : GNUIComponent
    {
        [SerializeField]
        private GameObject m_SettingHeader;

        public void OnSetting()
        {
            UIManager.ChangeScreen("Screens/SettingScreen", null);
            UIManager.ChangeHeader(m_SettingHeader);
        }
    }
}
