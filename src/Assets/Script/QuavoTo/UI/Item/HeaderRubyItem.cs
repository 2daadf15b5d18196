/*
 * Header counter for the user's ruby balance. It polls UserStatus.Ruby every frame and rewrites
 * the text only when the value changes; its shop button opens the shop on the ruby tab.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace QuavoTo
{
    public class HeaderRubyItem : GNUIComponent
    {
        [SerializeField]
        private Text m_RubyNumText;

        /// <summary>
        /// Last balance written by Update; it starts at 0, which Init already displays.
        /// </summary>
        private int m_rubyNum;
        public override void Init()
        {
            base.Init();
            SetRubyNum(0);
        }

        public override void ExecuteAfterOneFrame()
        {
            base.ExecuteAfterOneFrame();
            if (UserDataManager.Instance.UserStatus != null) {
                SetRubyNum(UserDataManager.Instance.UserStatus.Ruby);
            }
        }

        public void SetRubyNum(int rubyNum)
        {
            // Skips writing when the text reference is unset or destroyed.
            if (m_RubyNumText) {
                m_RubyNumText.text = rubyNum.NumFormat();
            }
        }

        void Update()
        {
            // Nothing changes until UserStatus is loaded.
            if (UserDataManager.Instance.UserStatus == null)return;

            if (m_rubyNum != UserDataManager.Instance.UserStatus.Ruby) {
                m_rubyNum = UserDataManager.Instance.UserStatus.Ruby;
                SetRubyNum(m_rubyNum);
            }
        }

        public void OnOpenShop()
        {
            var param = new Dictionary<string, object>();
            param.Add("tab", "ruby");
            GlobalSceneManager.ShowShop(param);
        }
    }
}
