/*
 * Modal shown when rubies run short. The header is hidden outside the game, the title is read from
 * the optional title entry in Data one frame after Init, and OpenShop opens the shop on its ruby
 * tab.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace QuavoTo
{
    public class ModalNotEnoughRuby : GNUIModal
    {
        [SerializeField]
        private Text m_Title;

        [SerializeField]
        private GameObject m_header;



        void Awake()
        {
        }

        public override void Init()
        {
            base.Init();
            m_Title.text = string.Empty;

            if (!GameManager.Instance.IsInGame)
            {
                m_header.SetActive(false);
            }
        }

        public override void ExecuteAfterOneFrame()
        {
            base.ExecuteAfterOneFrame();

            // The title stays empty, as set in Init, when Data has no title entry.
            if (Data != null && Data.ContainsKey("title") && m_Title != null)
            {
                m_Title.text = (string)Data["title"];
            }
        }

        public void OpenShop()
        {
            IDictionary<string, object> data = new Dictionary<string, object>();
            data.Add("tab", "ruby");
            GlobalSceneManager.ShowShop(data);
        }
    }
}
