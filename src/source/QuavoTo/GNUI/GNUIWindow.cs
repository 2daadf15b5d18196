using UnityEngine;

namespace QuavoTo
{
    public class GNUIWindow : GNUIBase
    {
        [SerializeField]
        private GameObject m_Header;

        [SerializeField]
        private GameObject m_Footer;

        public override void Open()
        {
            base.Open();

            // the header and footer bars of MainScene follow the opened screen or window
            if (UIManager.IsInstantiated())
            {
                UIManager.ChangeHeader(m_Header);
                UIManager.ChangeFooter(m_Footer);
            }
        }
    }
}
