using System.Collections.Generic;
using UnityEngine;
namespace QuavoTo
{
    /// <summary>
	/// 유니티 클라이언트 내에서 로컬 알림을 관장하는 클래스, 로컬 알림 예약 및 해제와 토스트 메세지 처리
    /// </summary>
    public class NotificationManager : SingletonMonoBehaviour<NotificationManager>
    {
        #region Override Functions
        // Use this for initialization
        public void Awake()
        {
            if (this != SingletonMonoBehaviour<NotificationManager>.Instance)
            {
                Destroy(this);
                return;
            }
            Init();
        }
        #endregion

        #region PublicFunctions
        /// <summary>
        /// 초기화 함수
        /// </summary>
        public void Init()
        {
        }

        /// <summary>
        /// 로컬 알림 호출함수. 알림 고유번호, 알림 제목, 바디, 시간 딜레이에 따라 팝업 띄움
        /// </summary>
        /// <param name="_body">알림에 대한 바디, 상세내용</param>
        /// <param name="_title">알림에 대한 제목</param>
        /// <param name="delay">알림이 뜨기까지의 시간(초)</param>
        /// <param name="notificationID">알림 고유번호</param>
        public void Notify(string _body, string _title, long delay, int notificationID)
        {
#if UNITY_ANDROID || UNITY_IOS
            {
                AndroidLocalNotification.SendNotification(notificationID, delay * 1000, _title, _body);
            }
#endif
        }

        /// <summary>
        /// 로컬 알림 호출함수. 알림 제목, 바디, 시간 딜레이에 따라 팝업 띄움
        /// </summary>
        /// <param name="_body">알림에 대한 바디, 상세내용</param>
        /// <param name="_title">알림에 대한 제목</param>
        /// <param name="delay">알림이 뜨기까지의 시간(초)</param>
        /// <param name="_userInfo">예약 정보</param>
        public void Notify(string _body, string _title, long delay, Dictionary<string, string> _userInfo = null)
        {
#if UNITY_ANDROID || UNITY_IOS
            {
                AndroidLocalNotification.SendNotification(delay * 1000, _title, _body);
            }
#endif
        }

        /// <summary>
        /// 즉시 토스 메세지 띄우기
        /// </summary>
        /// <param name="_body">토스트 메세지 보여주고 싶은 메세지</param>
        /// <param name="milliseconds">보여주고 싶은 시간</param>
        public void ToastNotify(string _body, int milliseconds = 1500)
        {
#if UNITY_ANDROID || UNITY_IOS
            {
                AndroidLocalNotification.ToastNotification(_body, milliseconds);
            }
#endif
        }

        /// <summary>
        /// 예약 알림 취소 하기
        /// </summary>
        /// <param name="notificationID">로컬 알림 고유번호</param>
        public void ClearNotification(int notificationID)
        {
            AndroidLocalNotification.CancelNotification(notificationID);
        }

        #endregion

        #region PrivateFunctions
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }
        #endregion
    }
}
