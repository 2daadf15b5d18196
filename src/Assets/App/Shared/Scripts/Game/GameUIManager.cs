/*
 * Owns the in-game screen layer. It loads the story text box, game controls, debug, loading and
 * fade components under UIWrap, and keeps a stack of modal dialogs under ModalWrap, keyed by an
 * ascending order number in m_modals. ShowModal and HideModal share that stack. Opening a modal
 * takes the next order, may deactivate the ones below, applies a camera blur or gray overlay and
 * stops the main canvas from taking raycasts. Hiding one reactivates and resumes the highest
 * remaining order, or restores input and clears the effect when none remain. The text box is shown
 * only while it is neither hidden nor paused, and coroutine helpers open input modals and wait
 * until their callback fires.
 */
using System;
using System.Collections;

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using UnityStandardAssets.ImageEffects;

namespace QuavoTo
{
    public class GameUIManager : SingletonMonoBehaviour<GameUIManager>, GlobalSceneManager.IModalInterface
	{

        /// <summary>
        /// Static guard shared by every caller of OpenInputNickName; it is true from the moment a
        /// name prompt is opened until that modal's callback runs.
        /// </summary>
        private static bool waitForName = false;

        private bool m_paused = false;
        /// <summary>
        /// Requested state set through TextBoxHidden; it starts true, so the text box stays hidden
        /// until a caller clears it.
        /// </summary>
        private bool m_textBoxHidden = true;
        /// <summary>
        /// Last state actually applied to GameText; UpdateTextBoxVisible compares against it so
        /// that Open or Hide runs only when the state changes.
        /// </summary>
        private bool m_textBoxVisible = false;
        /// <summary>
        /// Open modals keyed by their Order. ShowModal always picks a key above every existing one,
        /// so keys never collide and the highest key is the top modal.
        /// </summary>
        private IDictionary<int, GNUIBase> m_modals = new Dictionary<int, GNUIBase>();

        [SerializeField]
        private Transform UIWrap;
        [SerializeField]
        private Transform ModalWrap;

        [SerializeField]
        public Camera UICamera;
        [SerializeField]
        private Transform m_CanvasObj;

        public GameTextUI GameText
        { set; get; }

        public GameUI GameUI
        { set; get; }

        public InGameDebugUI InGameDebugUI
        { set; get; }

        public PopupUI Popup
        { set; get; }

        public LoadingUI Loading
        {
            set;
            get;
        }

        public FadeScreenUI FadeScreen
        {
            set;
            get;
        }

        public CharacterCustomizationUI CharacterCustomizationUI { set; get; }

        /// <summary>
        /// Starts with the UI camera off, modals invisible and the canvas ignoring raycasts, so
        /// Activate(true) must be called before anything is shown.
        /// </summary>
        void Start()
        {
            Activate(false);

            GlobalSceneManager.RegisterModalInterface(this);

            DeviceUtil.ApplySafeArea(ModalWrap);
            DeviceUtil.ApplySafeArea(UIWrap);

		}

		public void Activate(bool value)
		{
			UICamera.enabled = value;
			EnableModal(value);
            m_CanvasObj.GetComponent<CanvasGroup>().blocksRaycasts = value;
        }

		/// <summary>
		/// Reads ModalWrap through the singleton instance, so the instance must exist. Modals are
		/// hidden only by alpha and interactable; they stay in the hierarchy and in m_modals.
		/// </summary>
		public static void EnableModal(bool enabled)
		{
			CanvasGroup group = SingletonMonoBehaviour<GameUIManager>.Instance.ModalWrap.GetComponent<CanvasGroup>();
			group.alpha = enabled ? 1 : 0;
			group.interactable = enabled;
		}

		/// <summary>
		/// Resets to an empty UI. It removes the overlay, destroys every loaded component and modal
		/// object, forgets the modal stack and drops the component references, so LoadComponents
		/// will load them again.
		/// </summary>
		public void Clear()
		{
            SingletonMonoBehaviour<GameUIManager>.Instance.SwitchUIState(GNUIBase.OVERLAY_TYPE.NONE);

			UIWrap.DestroyChildren();
			ModalWrap.DestroyChildren();

			SingletonMonoBehaviour<GameUIManager>.Instance.m_modals.Clear();

			GameText = null;
			GameUI = null;
			Popup = null;
			Loading = null;
            FadeScreen = null;
			InGameDebugUI = null;
        }

        public bool TextBoxHidden
        {
            get
            {
                return m_textBoxHidden;
            }

            set
            {
                m_textBoxHidden = value;
                UpdateTextBoxVisible();
            }
        }

        public bool Paused
        {
            get
            {
                return m_paused;
            }

            set
            {
                m_paused = value;
                UpdateTextBoxVisible();
            }
        }

		/// <summary>
		/// Visible means neither hidden nor paused. Right after LoadComponents creates the text
		/// box, m_textBoxVisible is true while m_textBoxHidden starts true, so the first call
		/// computes false and calls Hide. GameText must exist whenever the value changes.
		/// </summary>
		void UpdateTextBoxVisible()
		{
			bool value = (!m_textBoxHidden && !m_paused);
			if (m_textBoxVisible == value)
			{
				return;
			}

			if (value)
			{
				GameText.Open();
			}
			else
			{
				GameText.Hide();
			}

			m_textBoxVisible = value;
		}

		/// <summary>
		/// Does nothing before the text box exists; the two methods below call GameText without
		/// such a check.
		/// </summary>
		public void ChangeText(string context, bool animated = true)
		{
			if (GameText != null)
			{
				GameText.SetContext(context, animated);
			}
        }

		public void RestartTextAnimation()
		{
			GameText.RestartAnimation();
		}

		public void ChangeSpeakerText(string speaker)
		{
			GameText.SetSpeakerName(speaker);
        }

		/// <summary>
		/// The question modal receives the choice command under the key ChoiceStartCommand.
		/// </summary>
		public void OpenQuestion(V1.ChoiceStartCommand choiceStart)
		{
			Dictionary<string, object> param = new Dictionary<string, object>();
			param["ChoiceStartCommand"] = choiceStart;
            ShowModal(ENGINE_V1_COMPONENT.QUESTION_UI, param);
        }

		/// <summary>
		/// Loads only the components that are missing, and Unity's object test also treats a
		/// destroyed component as missing. Marking a newly loaded text box as visible means the
		/// final UpdateTextBoxVisible call hides it unless it is neither hidden nor paused.
		/// </summary>
		public void LoadComponents()
		{
			var uiRoot = UIWrap;

			if (!GameText)
			{
				GameText = (GameTextUI)GNUIManager.LoadUIBase(ENGINE_V1_COMPONENT.GAME_TEXT_UI, uiRoot);
				m_textBoxVisible = true;
			}

			if (!GameUI)
            {
                GameUI = (GameUI)GNUIManager.LoadUIBase(ENGINE_V1_COMPONENT.GAME_UI, uiRoot);
            }

			if (!InGameDebugUI)
			{
				InGameDebugUI = (InGameDebugUI)GNUIManager.LoadUIBase(ENGINE_V1_COMPONENT.IN_GAME_DEBUG_UI, uiRoot);
			}

			if (!Loading)
			{
                Loading = (LoadingUI)GNUIManager.LoadUIBase(GAME_COMPONENT.LOADING_UI, uiRoot);
            }

            if (!FadeScreen)
            {
                FadeScreen = (FadeScreenUI)GNUIManager.LoadUIBase(GAME_COMPONENT.FADE_SCREEN_UI, uiRoot);
            }
            UpdateTextBoxVisible();
        }

		/// <summary>
		/// Follows the same pattern with only the text box and fade screen, leaving GameUI, the
		/// debug UI and the loading UI unset.
		/// </summary>
		public void LoadComponentsEditor()
        {
            var uiRoot = UIWrap;

            if (!GameText)
            {
                GameText = (GameTextUI)GNUIManager.LoadUIBase(ENGINE_V1_COMPONENT.GAME_TEXT_UI, uiRoot);
                m_textBoxVisible = true;
            }

            if (!FadeScreen)
            {
                FadeScreen = (FadeScreenUI)GNUIManager.LoadUIBase(GAME_COMPONENT.FADE_SCREEN_UI, uiRoot);
            }
            UpdateTextBoxVisible();
        }

        /// <summary>
        /// Advances the story, turns off auto play, then plays the controls' next animation when
        /// the game UI exists.
        /// </summary>
        public void Next()
		{
			SingletonMonoBehaviour<GameManager>.Instance.Next();
            SingletonMonoBehaviour<GameManager>.Instance.AutoStop();

            if (GameUI != null)
            {
                GameUI.Next();
            }
        }

		public void ShowUI()
		{
			if (GameUI != null)
			{
				GameUI.Tap();
			}
		}

        /// <summary>
        /// Effects come from the Blur and ScreenOverlay components on UICamera, and if either one
        /// is missing nothing changes. GRAY and GRAY_BLUR set the overlay to multiply blending, and
        /// any unknown value acts as NONE.
        /// </summary>
        public void SwitchUIState(GNUIBase.OVERLAY_TYPE type)
        {
            UnityStandardAssets.ImageEffects.ScreenOverlay overlay = UICamera.GetComponent<UnityStandardAssets.ImageEffects.ScreenOverlay>();
            UnityStandardAssets.ImageEffects.Blur blur = UICamera.GetComponent<UnityStandardAssets.ImageEffects.Blur>();

            if (blur == null || overlay == null)
            {
                return;
            }

            switch (type)
            {
                case GNUIBase.OVERLAY_TYPE.NONE:
                    blur.enabled = false;
                    overlay.enabled = false;
                    break;
                case GNUIBase.OVERLAY_TYPE.GRAY:
                    blur.enabled = false;
                    overlay.enabled = true;
                    overlay.blendMode = ScreenOverlay.OverlayBlendMode.Multiply;
                    break;
                case GNUIBase.OVERLAY_TYPE.BLUR:
                    blur.enabled = true;
                    overlay.enabled = false;
                    break;
                case GNUIBase.OVERLAY_TYPE.GRAY_BLUR:
                    blur.enabled = true;
                    overlay.enabled = true;
                    overlay.blendMode = ScreenOverlay.OverlayBlendMode.Multiply;
                    break;

                default:
                    blur.enabled = false;
                    overlay.enabled = false;
                    break;
            }
        }

        /// <summary>
        /// The new order is one above the highest current order, or 1 when no modals are open: with
        /// orders 1 and 3 open, the new modal gets 4. If the new modal hides others, every open
        /// modal is deactivated first. The modal is added to m_modals before InitialiseUI runs,
        /// then its overlay is applied and the main canvas stops receiving raycasts, so only modals
        /// react to input.
        /// </summary>
        public static GNUIBase ShowModal(string name, IDictionary<string, object> param = null, System.Action<IDictionary<string, object>> callback = null)
		{
			var modal = (GNUIModal)GNUIManager.LoadUIBase(name, SingletonMonoBehaviour<GameUIManager>.Instance.ModalWrap, null, false);

			int max = 0;
			foreach (var it in SingletonMonoBehaviour<GameUIManager>.Instance.m_modals)
			{
				max = Math.Max(max, it.Value.Order);
			}
			modal.Order = SingletonMonoBehaviour<GameUIManager>.Instance.m_modals.Count > 0 ? (max + 1) : 1;

			foreach (var it in SingletonMonoBehaviour<GameUIManager>.Instance.m_modals)
			{
				if (modal.HideOtherModals)
				{
					it.Value.gameObject.SetActive(false);
				}
			}

			SingletonMonoBehaviour<GameUIManager>.Instance.m_modals.Add(modal.Order, modal);

			GNUIManager.InitialiseUI(modal, param, callback);
            SingletonMonoBehaviour<GameUIManager>.Instance.SwitchUIState(modal.OverlayType);
            SingletonMonoBehaviour<GameUIManager>.Instance.m_CanvasObj.GetComponent<CanvasGroup>().blocksRaycasts = false;

            return modal;
		}

		/// <summary>
		/// Removes the modal with this order; an unknown order removes nothing, but the rest still
		/// runs. The highest remaining order is reactivated and resumed, and its overlay type is
		/// applied: with 2 and 4 open, hiding 4 brings back 2. With nothing left, raycasts return
		/// to the main canvas and effects are cleared. The hidden modal's own object is not touched
		/// here.
		/// </summary>
		public static void HideModal(int order)
		{
			SingletonMonoBehaviour<GameUIManager>.Instance.m_modals.Remove(order);

			if (SingletonMonoBehaviour<GameUIManager>.Instance.m_modals.Count > 0)
			{
				int max = 0;
				foreach (var it in SingletonMonoBehaviour<GameUIManager>.Instance.m_modals)
				{
					max = Math.Max(max, it.Value.Order);
				}

				foreach (var it in SingletonMonoBehaviour<GameUIManager>.Instance.m_modals)
				{
					GNUIModal ui = (GNUIModal)it.Value;
					if (ui.Order == max)
					{
						ui.gameObject.SetActive(true);
						it.Value.Resume();
					}
				}

                // Indexing by max works because each modal's key equals its Order.
                SingletonMonoBehaviour<GameUIManager>.Instance.SwitchUIState(SingletonMonoBehaviour<GameUIManager>.Instance.m_modals[max].OverlayType);
            }
			else
			{
                SingletonMonoBehaviour<GameUIManager>.Instance.m_CanvasObj.GetComponent<CanvasGroup>().blocksRaycasts = true;
                SingletonMonoBehaviour<GameUIManager>.Instance.SwitchUIState(GNUIBase.OVERLAY_TYPE.NONE);
            }
        }

		/// <summary>
		/// Iterates a copy of the keys, so the loop does not enumerate the dictionary while modals
		/// are being hidden. Only active modals get HideImmediately; afterwards every object under
		/// ModalWrap is destroyed and the stack is emptied.
		/// </summary>
		public static void CloseAllModals()
		{
            SingletonMonoBehaviour<GameUIManager>.Instance.SwitchUIState(GNUIBase.OVERLAY_TYPE.NONE);
            List<int> order = new List<int>(SingletonMonoBehaviour<GameUIManager>.Instance.m_modals.Keys);
			foreach (int it in order)
			{
				var modal = SingletonMonoBehaviour<GameUIManager>.Instance.m_modals[it];
				if (modal.gameObject.activeSelf)
				{
					modal.HideImmediately();
				}
			}
            SingletonMonoBehaviour<GameUIManager>.Instance.m_CanvasObj.GetComponent<CanvasGroup>().blocksRaycasts = true;
            SingletonMonoBehaviour<GameUIManager>.Instance.ModalWrap.DestroyChildren();
			SingletonMonoBehaviour<GameUIManager>.Instance.m_modals.Clear();
		}

		public void ShowConfirmModal( string message, System.Action cbOk = null )
        {
            IDictionary<string, object> param = new Dictionary<string, object>();
            param.Add("cbOk", cbOk);
            param.Add("message", message);
            ShowModal(ModalName.MODAL_CONFIRM, param);
        }

		public void ShowShop( IDictionary<string, object> param )
        {
			ShowModal(ModalName.MODAL_SHOP, param);
        }

        /// <summary>
        /// Returns the loading modal so the caller can keep hold of it, for example to close it
        /// later by its Order.
        /// </summary>
        public GNUIBase ShowLoading()
        {
			IDictionary<string, object> param = new Dictionary<string, object>();
			return ShowModal(ModalName.MODAL_LOADING, param);
		}

		/// <summary>
		/// Coroutine: yield it to wait until the name prompt closes. If a prompt is already open, a
		/// second call yields once and ends without waiting for the first one.
		/// </summary>
		public static IEnumerator OpenInputNickName( bool allowHide = false )
        {
            if (waitForName)
            {
                yield return null;
                yield break;
            }
            waitForName = true;

            IDictionary<string, object> param = new Dictionary<string, object>();
            param.Add("allowHide", allowHide);
            param.Add("title", SingletonMonoBehaviour<MasterDataManager>.Instance.I18N("SETTING_NAME"));
            param.Add("message",  SingletonMonoBehaviour<MasterDataManager>.Instance.I18N("INPUT_NAME"));
            param.Add("placeholder",  SingletonMonoBehaviour<MasterDataManager>.Instance.I18N("NAME"));

            System.Action<string> cbOK = (value) =>
            {
                SingletonMonoBehaviour<UserDataManager>.Instance.SetCharacterName( value );
            };
            param.Add("cbOk", cbOK);

            // The default name falls back from the in-game name, to the local user's default name,
            // to the localized DEFAULT_FEMALE_NAME text, skipping null or empty values.
            var defaultName = SingletonMonoBehaviour<GameManager>.Instance.InGameName;
            if (string.IsNullOrEmpty(defaultName))
            {
                defaultName = SingletonMonoBehaviour<UserDataManager>.Instance.UserLocal.DefaultName;

                if (string.IsNullOrEmpty(defaultName))
                {
                    defaultName =  SingletonMonoBehaviour<MasterDataManager>.Instance.I18N("DEFAULT_FEMALE_NAME");
                }
            }

            param.Add("defaultValue", defaultName);

            Func<string, bool> validate = ( name ) => {                
                return StringUtil.NickNameValidate( name );
                
            };

            param.Add( "validateFunc", validate );

            // The modal callback only clears the flag, while the name itself is stored by cbOk.
            // The loop below then ends on the next frame.
            ShowModal(ModalName.MODAL_INPUT, param, ( data) =>
            {
                waitForName = false;
            });

            while (waitForName)
            {
                yield return null;
            }
        }

		/// <summary>
		/// Debug prompt for jumping to a command index of the active thread. The wait flag is
		/// local, so each call waits on its own modal and calls are not merged.
		/// </summary>
		public static IEnumerator OpenInputJumpCommand()
        {
            bool waitForID = true;

            IDictionary<string, object> param = new Dictionary<string, object>();
            param.Add("message", "Please input command id" );
            param.Add("placeholder", "COMMAND ID");

            System.Action<string> cbOK = (value) =>
            {
                int cmdIndex;
                if (int.TryParse(value, out cmdIndex))
                {
                    SingletonMonoBehaviour<GameManager>.Instance.ResumeGame(cmdIndex);
                }
            };
            param.Add("cbOk", cbOK);
            param.Add("defaultValue", "1");

            // Accepts integers from 0 up to the active thread's command count minus one, and
            // nothing when there is no active thread: with 5 commands, 4 passes while 5 and -1
            // fail.
            Func<string, bool> validate = (value) =>
            {
                int cmdIndex;
                if (SingletonMonoBehaviour<GameManager>.Instance.ActiveThread != null && int.TryParse(value, out cmdIndex) && cmdIndex > -1 && cmdIndex < SingletonMonoBehaviour<GameManager>.Instance.ActiveThread.Commands.Count) return true;
                return false;

            };

            param.Add("validateFunc", validate);

            ShowModal(ModalName.MODAL_INPUT, param, (data) =>
            {
                waitForID = false;
            });

            while (waitForID)
            {
                yield return null;
            }
        }

		public void OpenPopupConfirm( string title, string message, System.Action okCB = null )
		{
			IDictionary<string, object> param = new Dictionary<string, object>();
            param.Add("cbOk", okCB);
            param.Add("title", title);
            param.Add("message", message);		

            // The title is passed either way, but only a non-empty title selects the titled
            // confirm modal.
            if (string.IsNullOrEmpty(title))
			{
                ShowModal(ModalName.MODAL_CONFIRM, param);
			}
			else
			{
                ShowModal(ModalName.MODAL_CONFIRM_WITH_TITLE, param);
			}
 		}

		public void OpenPopupMessage( string message, System.Action okCB = null, System.Action cancelCB = null)
		{
			IDictionary<string, object> param = new Dictionary<string, object>();
            param.Add("message", message);
            param.Add("cbOk", okCB);
            param.Add("cbCancel", cancelCB);
            ShowModal(ModalName.MODAL_MESSAGE, param);
		}

        public void OpenCharacterCustomization( string name )
        {
            IDictionary<string, object> param = new Dictionary<string, object>();
            param.Add("name", name);

            // The callback does nothing; the customization modal receives only the name.
            ShowModal(ENGINE_V1_COMPONENT.CHARACTER_CUSTOMIZATION_UI, param, (response) => {

            });
        }
    }
}
