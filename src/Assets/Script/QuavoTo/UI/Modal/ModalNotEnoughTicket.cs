/*
 * Modal shown when tickets run short, with a countdown to the next ticket refill that Update
 * refreshes every frame once user status is loaded. While a refill is pending, the countdown panel
 * is shown. It scales in from zero when it first appears and pulses each time the remaining
 * seconds land on a multiple of five. Otherwise the panel is hidden. OpenShop opens the shop on
 * its ticket tab.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace QuavoTo
{
    public class ModalNotEnoughTicket : GNUIModal
    {
        [SerializeField]
        private Text m_CoolDownTime;

        [SerializeField]
        private GameObject m_CoolDownObj;

        [SerializeField]
        private GameObject m_header;

        /// <summary>
        /// Last remaining-time value shown, with -1 meaning none yet; it stops the pulse from
        /// repeating on the many frames that share the same second.
        /// </summary>
        private int m_shownTime = -1;

        void Awake()
        {
            m_CoolDownObj.SetActive(false);
        }

        public override void Init()
        {
            base.Init();

            if (!GameManager.Instance.IsInGame)
            {
                m_header.SetActive(false);
            }
        }

        public void Refresh()
        {

            if (UserDataManager.Instance.IsRefillingTicket())
            {
                // True only on the frame the panel turns from hidden to shown, so the scale-in
                // plays once per appearance.
                bool appearing = !m_CoolDownObj.activeSelf;
                m_CoolDownObj.SetActive(true);

                int leftTime = (int)UserDataManager.Instance.GetTimeTillRefillTicket();
                if (leftTime >= 0)
                {
                    System.Action comp = () =>
                    {

                    };
                    if (appearing)
                    {
                        m_CoolDownObj.transform.localScale = Vector3.one;
                        iTween.ScaleFrom(m_CoolDownObj, iTween.Hash("scale", Vector3.zero, "oncomplete", comp));
                    }

                    TimeSpan time = TimeSpan.FromSeconds(leftTime);
                    // For example, 3725 seconds shows as 01:02:05; the Hours field of TimeSpan
                    // excludes whole days.
                    m_CoolDownTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}", time.Hours, time.Minutes, time.Seconds);

                    // Continuing the example, 01:02:05 has Seconds 5, so the panel pulses once,
                    // and later frames still at 3725 are skipped by the m_shownTime check.
                    if (time.Seconds % 5 == 0 && leftTime != m_shownTime)
                    {
                        m_CoolDownObj.transform.localScale = Vector3.one;
                        iTween.PunchScale(m_CoolDownObj, new Vector3(0.2f, 0.3f), 1);
                    }
                    m_shownTime = leftTime;
                }
                else
                {
                    // A negative remaining time shows as all zeros.
                    m_CoolDownTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}", 0, 0, 0);
                }
            }
            else
            {
                m_CoolDownObj.SetActive(false);
            }
        }


        void Update()
        {
            if (UserDataManager.Instance.UserStatus == null)
                return;

            Refresh();
        }

        public void OpenShop()
        {
            IDictionary<string, object> data = new Dictionary<string, object>();
            data.Add("tab", "ticket");
            GlobalSceneManager.ShowShop(data);
        }
    }
}
