/*
 * Header counter for tickets. Update copies UserStatus.TicketNum into the text when it changes and
 * calls Refresh each frame, which shows or hides a refill countdown with iTween scale effects. The
 * shop button opens the shop on the ticket tab.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

namespace QuavoTo
{
    public class HeaderTicketItem : GNUIComponent
    {
        [SerializeField]
        private Text m_TicketNumText;
        [SerializeField]
        private Text m_CoolDownTime;
        [SerializeField]
        private GameObject m_CoolDownObj;

        private int m_ticketNum;
        /// <summary>
        /// Static, so the countdown's open state is shared by every HeaderTicketItem; once one
        /// instance opens it, the others skip their pop-in animation.
        /// </summary>
        private static bool isOpen = false;
        public override void Init()
        {
            base.Init();
            SetTicketNum(0);
            m_CoolDownObj.SetActive(false);
        }

        public override void ExecuteAfterOneFrame()
        {
            base.ExecuteAfterOneFrame();
            if (UserDataManager.Instance.UserStatus != null) {
                SetTicketNum(UserDataManager.Instance.UserStatus.TicketNum);
            }
        }

        public void SetTicketNum(int ticketNum)
        {
            if (m_TicketNumText) {
                m_TicketNumText.text = ticketNum.NumFormat();
            }
        }

        public void Refresh()
        {
            // While refilling, the countdown is shown and updated every frame.
            if (UserDataManager.Instance.IsRefillingTicket()) {
                m_CoolDownObj.SetActive(true);
                var seconds = (int)UserDataManager.Instance.GetTimeTillRefillTicket();
                if (seconds >= 0) {
                    // On the first frame of a refill, the scale is reset to one and the panel
                    // grows from zero.
                    if (!isOpen) {
                        isOpen = true;
                        Action onComplete = () => {
                        };
                        m_CoolDownObj.transform.localScale = Vector3.one;
                        iTween.ScaleFrom(m_CoolDownObj, iTween.Hash("scale", Vector3.zero, "oncomplete", onComplete));
                    }

                    // 3725 seconds shows 01:02:05. Hours exclude whole days, so 90000 seconds
                    // shows 01:00:00.
                    TimeSpan t = TimeSpan.FromSeconds(seconds);
                    m_CoolDownTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}",
                                                        t.Hours,
                                                        t.Minutes,
                                                        t.Seconds);

                    // Holds for every frame within a second whose seconds value is a multiple of
                    // 5, so PunchScale is called on each of those frames; the scale reset applies
                    // to this item's own transform, not the countdown panel.
                    if (t.Seconds % 5 == 0) {
                        transform.localScale = Vector3.one;
                        iTween.PunchScale(m_CoolDownObj, new Vector3(0.2f, 0.3f), 1f);
                    }


                }
                else {
                    // A negative remaining time shows 00:00:00.
                    m_CoolDownTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}",
                                                        0,
                                                        0,
                                                        0);

                }
            }
            else {
                // When not refilling, an open countdown shrinks to zero and is deactivated, with
                // its scale restored, when the tween completes; a closed one is simply kept
                // inactive.
                if (isOpen) {
                    isOpen = false;
                    Action onComplete = () => {
                        m_CoolDownObj.SetActive(false);
                        m_CoolDownObj.transform.localScale = Vector3.one;
                    };
                    iTween.ScaleTo(m_CoolDownObj, iTween.Hash("scale", Vector3.zero, "oncomplete", onComplete));
                }
                else {
                    m_CoolDownObj.SetActive(false);
                }
            }

        }

        void Update()
        {
            if (UserDataManager.Instance.UserStatus == null)return;

            if (m_ticketNum != UserDataManager.Instance.UserStatus.TicketNum) {
                m_ticketNum = UserDataManager.Instance.UserStatus.TicketNum;
                SetTicketNum(m_ticketNum);
            }
            Refresh();
        }

        public void OnOpenShop()
        {
            var param = new Dictionary<string, object>();
            param.Add("tab", "ticket");
            GlobalSceneManager.ShowShop(param);
        }
    }
}
