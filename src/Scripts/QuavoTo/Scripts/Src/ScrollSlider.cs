using System.Collections.Generic;
using UnityEngine;

namespace QuavoTo
{
    public class ScrollSlider : MonoBehaviour
    {
        GameObject m_Banners;

        public void LoadBanners(DramaGroupData dramaGroup)
        {
            if (m_Banners != null)
            {
                Destroy(m_Banners);
            }

            var data = new Dictionary<string, object>()
            {
                { "DramaGroupData", dramaGroup }
            };
            m_Banners = GNUIManager.LoadUIBase("Items/DramaGroup", transform, data).gameObject;
        }
    }
}
