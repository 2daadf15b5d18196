using UnityEngine;

namespace QuavoTo
{
    public class GNUIWindow : GNUIBase
    {
        [SerializeField]
        private GameObject m_Header;

        public override void Open()
        {
            base.Open();

            // the header bar of MainScene follows the opened screen or window
            if (UIManager.IsInstantiated())
            {
                UIManager.ChangeHeader(m_Header);
            }
        }
    }
}
