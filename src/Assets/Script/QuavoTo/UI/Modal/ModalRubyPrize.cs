/*
 * Prize notice modal that shows a message and an optional title from Data one frame after Init;
 * pressing OK runs the OK callback before hiding.
 */
using UnityEngine;
using UnityEngine.UI;


namespace QuavoTo
{
    public class ModalRubyPrize : GNUIModal
    {
        [SerializeField]
        private Text m_Message;
        [SerializeField]
        private Text m_Title;

        private System.Action cbOk;

        void Awake()
        {

        }

        public override void Init()
        {
            base.Init();
            m_Message.text = string.Empty;
        }

        public override void ExecuteAfterOneFrame()
        {
            base.ExecuteAfterOneFrame();


            // Message, title and callback are taken only when both cbOk and message are present,
            // and the title is read only if its key also exists.
            if (Data != null && Data.ContainsKey("cbOk") && Data.ContainsKey("message"))
            {
                if (m_Message != null)
                {
                    m_Message.text = (string)Data["message"];
                }

                if (m_Title != null && Data.ContainsKey("title"))
                {
                    m_Title.text = (string)Data["title"];
                }

                cbOk = (System.Action)Data["cbOk"];
            }
        }

        public void OnOK()
        {
            if (cbOk != null)
                cbOk();

            Hide();
        }
    }
}
