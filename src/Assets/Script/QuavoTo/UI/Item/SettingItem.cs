/*
 * Settings row that shows a title and, when clicked, runs a callback taken from Data.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace QuavoTo
{
    public class SettingItem : GNUIComponent
    {
        [SerializeField]
        private Text m_Title;
        /// <summary>
        /// Callback from Data; while it is null, onClick does nothing.
        /// </summary>
        private Action m_OnClick;

        public void onClick()
        {
            if (m_OnClick != null) {
                m_OnClick();
            }
        }

        public override void Init()
        {
            base.Init();
            SetTitle(string.Empty);
        }

        public override void ExecuteAfterOneFrame()
        {
            base.ExecuteAfterOneFrame();
            // Cleared first, so a reused row never keeps an old callback.
            m_OnClick = null;
            if (Data != null) {
                // Both OnClick and title must be present; with only one, the row gets no action
                // and its title is left as it was.
                if (Data.ContainsKey("OnClick") && Data.ContainsKey("title")) {
                    m_OnClick = (Action)Data["OnClick"];
                    var title = (string)Data["title"];
                    SetTitle(title);
                }
            }
        }

        public void SetTitle(string title)
        {
            if (m_Title) {
                m_Title.text = title;
            }
        }
    }
}
