/*
 * Confirmation modal whose message, OK callback and cancel callback come from Data; all three keys
 * must be present, or none of them is used. Each button clears the other button's callback and
 * hides the modal. OnFinal then runs whichever callbacks remain, so a button press fires only its
 * own callback.
 */
using UnityEngine;
using UnityEngine.UI;


namespace QuavoTo
{
    public class ModalMessage : GNUIModal
    {
        [SerializeField]
        private Text m_Message;

        private System.Action cbOk;
        private System.Action cbCancel;

        void Awake()
        {
        }

        public override void Init()
        {
            base.Init();
            m_Message.text = string.Empty;
        }

        public override void OnFinal()
        {
            base.OnFinal();

            if (cbCancel != null)
                cbCancel();

            if (cbOk != null)
                cbOk();
        }

        public override void ExecuteAfterOneFrame()
        {
            base.ExecuteAfterOneFrame();
            // Cleared first so callbacks from an earlier showing never carry over when Data lacks
            // a key.
            cbOk = null;
            cbCancel = null;

            if (Data != null && Data.ContainsKey("cbOk") && Data.ContainsKey("cbCancel") && Data.ContainsKey("message"))
            {
                cbOk = (System.Action)Data["cbOk"];
                cbCancel = (System.Action)Data["cbCancel"];
                m_Message.text = (string)Data["message"];
            }
        }

        public void OnOK()
        {
            cbCancel = null;
            Hide();
        }

        public void OnCancel()
        {
            cbOk = null;
            Hide();
        }
    }
}
