/*
 * Header widget that mirrors the user's point, ticket and ruby counts from UserDataManager. It
 * polls them every frame and rewrites a label only when its cached value differs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace QuavoTo {
public class UserAssetStatusItem : GNUIComponent {
    [SerializeField]
    private Text m_Point;
    [SerializeField]
    private Text m_Ticket;
    [SerializeField]
    private Text m_Ruby;

    /// <summary>
    /// Last values shown. Start sets them to -1 so the first Update writes all three labels; with
    /// the default 0, a count of 0 would never be written.
    /// </summary>
    private int m_pointNum;
    private int m_ticketNum;
    private int m_rubyNum;

    public void OnClick() {
    }

    void Update() {
        // Until UserStatus exists, the labels stay blank as Start left them.
        if (UserDataManager.Instance.UserStatus == null) {
            return;
        }

        if (m_pointNum != UserDataManager.Instance.UserStatus.Point) {
            m_pointNum = UserDataManager.Instance.UserStatus.Point;
            SetPoint(m_pointNum);
        }
        if (m_ticketNum != UserDataManager.Instance.UserStatus.TicketNum) {
            m_ticketNum = UserDataManager.Instance.UserStatus.TicketNum;
            SetTicket(m_ticketNum);
        }
        if (m_rubyNum != UserDataManager.Instance.UserStatus.Ruby) {
            m_rubyNum = UserDataManager.Instance.UserStatus.Ruby;
            SetRuby(m_rubyNum);
        }
    }

    void Start() {
        m_pointNum = -1;
        m_ticketNum = -1;
        m_rubyNum = -1;

        m_Point.text = string.Empty;
        m_Ticket.text = string.Empty;
        m_Ruby.text = string.Empty;
    }

    public override void Init() {
        base.Init();
    }

    void SetPoint(int point) {
        // For example, 150 points show as 150pt, while tickets and rubies show as x 3.
        this.m_Point.text = point + "pt";
    }

    void SetTicket(int ticket) {
        this.m_Ticket.text = "x " + ticket;
    }

    void SetRuby(int ruby) {
        this.m_Ruby.text = "x " + ruby;
    }
}

}
