/*
 * Drives app start-up: after one frame it runs OAuth, then login, then loads localised text, then
 * opens either the tutorial or the first scene. Each request's failure callback repeats the same
 * request, so a step retries with no limit until it succeeds. A user without a chosen language
 * goes through the language list instead: with exactly one language it is selected and the login
 * scene reloads, otherwise the language window is shown. The screen also serves as the modal host
 * registered with GlobalSceneManager, showing confirm and loading modals under m_modalObj.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QuavoTo {
	public class LoginScreen : GNUIWindow, GlobalSceneManager.IModalInterface
    {
        [SerializeField] Transform m_WindowWrapObj = default;
        [SerializeField] Transform m_modalObj = default;

        GNUIBase m_languageWindow;
        GNUIBase m_modal;

        /// <summary>
        /// Registering as the modal interface lets GlobalSceneManager calls such as ShowLoading and
        /// ShowConfirmModal reach this screen; the safe area is applied to both the modal and the
        /// window containers.
        /// </summary>
        public void Start()
        {
            Init();
            GlobalSceneManager.RegisterModalInterface(this);
            GNUIManager.InitBaseCoroutine(this);
            DeviceUtil.ApplySafeArea(m_modalObj);
            DeviceUtil.ApplySafeArea(m_WindowWrapObj);

        }
        public override void Init()
        {
            base.Init();
        }

        public override void ExecuteAfterOneFrame()
        {
            base.ExecuteAfterOneFrame();
            this.RequestOauth();
        }

        void RequestOauth()
        {
            SingletonMonoBehaviour<NetworkManager>.Instance.OauthRequest(() => {
                this.RequestLogin();
            }, () => {
                this.RequestOauth();
            });
        }

        void RequestLogin()
        {
            // A null status or a positive language id takes the normal login path; only an
            // existing status with a language id of 0 or below goes to first-login language
            // selection.
            if (SingletonMonoBehaviour<UserDataManager>.Instance.UserStatus == null || SingletonMonoBehaviour<UserDataManager>.Instance.UserStatus.LanguageId > 0)
            {
                SingletonMonoBehaviour<ApiManager>.Instance.RequestLogin(() => {
                    if (SingletonMonoBehaviour<UserDataManager>.Instance.UserStatus.LanguageId == 0)
                    {
                        // 言語が決まっていない
                        // もう一回やらないとAPPが止まるので再度リクエスト
                        this.RequestLogin();
                    }
                    else
                    {
                        // 通常ログイン言語あり
                        this.RequestI18nMaster();
                        
                    }
                }, () => {
                    this.RequestLogin();
                });
            }
            else
            {
                // 初回ログイン
                SingletonMonoBehaviour<ApiManager>.Instance.RequestLanguageList(() => {

                    var list = SingletonMonoBehaviour<MasterDataManager>.Instance.LanguageList;
                    // An empty list also goes to the language window, since only a count of
                    // exactly one is selected automatically.
                    if (list.Count == 1)
                    {
                        // 言語が一つの場合はその言語をセットして次へ、
                        var langId = SingletonMonoBehaviour<MasterDataManager>.Instance.LanguageList[0].LanguageId;
                        // The loading modal is hidden in both the success and the failure callback
                        // before the next step.
                        GNUIBase loading = GlobalSceneManager.ShowLoading();
                        SingletonMonoBehaviour<ApiManager>.Instance.RequestLanguageSelect(langId, () => {
                            if (loading != null)
                            {
                                loading.Hide();
                            }

                            // 初期言語選択画面を削除してアプリ再開
                            GlobalSceneManager.ReloadLoginScene();

                        }, () => {
                            if (loading != null)
                            {
                                loading.Hide();
                            }
                            this.RequestLogin();
                        });
                    }
                    else
                    {
                        // 通常通り言語選択
                        this.ShowLanguageWindow();
                    }
                    
                }, () => {
                    this.RequestLogin();
                });
            }
        }

        void RequestI18nMaster()
        {
            // Local i18n data for the user's language is used when LoadLocalI18n succeeds;
            // otherwise it is downloaded. Either way, LoadNextScene runs only after the text is
            // available.
            if (!SingletonMonoBehaviour<MasterDataManager>.Instance.LoadLocalI18n(SingletonMonoBehaviour<UserDataManager>.Instance.UserStatus.LanguageId))
            {
                SingletonMonoBehaviour<ApiManager>.Instance.RequestI18nMaster(SingletonMonoBehaviour<UserDataManager>.Instance.UserStatus.LanguageId, () => {
                    this.LoadNextScene();
                }, () => {
                    this.RequestI18nMaster();
                });
            }
            else {
                this.LoadNextScene();
            }
        }

        void LoadNextScene()
        {
            // A non-empty recommended drama list sends the user to the tutorial scene; an empty
            // one opens the first scene.
            if (SingletonMonoBehaviour<MasterDataManager>.Instance.RecommendDramaList.Count > 0)
            {
                GlobalSceneManager.LoadTutorialScene();
            }
            else
            {
                SingletonMonoBehaviour<AppManager>.Instance.OpenFirstScene();
            }
        }

        void ShowLanguageWindow()
        {
            // The language window is created once and cached; later calls only reinitialise it.
            if (m_languageWindow == null)
            {
                m_languageWindow = GNUIManager.LoadUIBase(WindowName.LOGIN_LANGUAGE_PAGE, m_WindowWrapObj, null, false);
            }
            GNUIManager.InitialiseUI(m_languageWindow, null, null);
        }

        // modal

        public void ShowConfirmModal(string message, Action cbOk)
        {
            IDictionary<string, object> param = new Dictionary<string, object>();
            param.Add("cbOk", cbOk);
            param.Add("message", message);
            // The confirm modal is also created once and reused, with the message and OK callback
            // passed fresh on every call.
            if (m_modal == null)
            {
                m_modal = GNUIManager.LoadUIBase(ModalName.MODAL_CONFIRM, m_modalObj, null);
            }
            GNUIManager.InitialiseUI(m_modal, param, null);
        }

        public void ShowShop(IDictionary<string, object> param)
        {
            
        }

        public GNUIBase ShowLoading()
        {
            IDictionary<string, object> param = new Dictionary<string, object>();
            // Unlike the confirm modal, each call creates a new loading modal, and the caller
            // hides it, as RequestLogin does.
            GNUIBase loading = GNUIManager.LoadUIBase(ModalName.MODAL_LOADING, m_modalObj, null);
            GNUIManager.InitialiseUI(loading, param, null);
            return loading;
        }

    }
}
