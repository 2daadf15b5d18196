/*
 * Drives the UI layers from one scene-wide instance. Screens, windows, headers and footers are
 * loaded lazily, from a path or a prefab, into their own parent transform and cached by name. A
 * layer is switched by initialising the chosen entry and hiding every other active one in that
 * layer. Windows sit over the current screen, which is faded out while they show, and a stack
 * records them so OnBackWindow can reopen the previous window or fall back to the last screen.
 * Modals are created fresh on each call and keyed by a rising Order number, and the topmost one
 * sets the camera's blur and overlay effects. Most members are static and reach state through the
 * singleton Instance, so a UIManager must exist in the scene before they are called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

namespace QuavoTo
{
    public class UIManager : SingletonMonoBehaviour<UIManager>, GlobalSceneManager.IModalInterface
    {
        /// <summary>
        /// Parent transforms for each layer. LoadUIBase is given the matching one as parent, and
        /// ClearAllItem and CloseAllModals destroy their children.
        /// </summary>
        [SerializeField]
        private Transform m_HeaderObj;
        [SerializeField]
        private Transform m_FooterObj;
        [SerializeField]
        private Transform m_ScreenObj;
        [SerializeField]
        private Transform m_windowObj;
        [SerializeField]
        private Transform m_ModalObj;

        /// <summary>
        /// The CanvasGroup on this object stops blocking raycasts while a modal is shown, and
        /// blocks them again when the last modal goes or CloseAllModals runs.
        /// </summary>
        [SerializeField]
        internal Transform m_CanvasObj;

        [SerializeField]
        internal Camera UICamera;

        /// <summary>
        /// Name last passed to ChangeScreen. OnBackWindow returns to this screen once the window
        /// history runs out.
        /// </summary>
        private string m_activeScreenName;

        /// <summary>
        /// Caches keyed by the path or prefab name used to load each UI. Each is instantiated once
        /// and then reused, and the entries stay until ClearAllItem.
        /// </summary>
        IDictionary<string, GNUIBase> m_screens = new Dictionary<string, GNUIBase>();
        IDictionary<string, GNUIBase> m_windows = new Dictionary<string, GNUIBase>();
        IDictionary<string, GNUIBase> m_headers = new Dictionary<string, GNUIBase>();
        IDictionary<string, GNUIBase> m_footers = new Dictionary<string, GNUIBase>();
        /// <summary>
        /// Keyed by each modal's Order. ShowModal sets that one above the highest present, so the
        /// largest key is always the topmost modal.
        /// </summary>
        IDictionary<int, GNUIBase> m_modals = new Dictionary<int, GNUIBase>();

        /// <summary>
        /// Name and param of each opened window, newest on top. ChangeWindow skips the push when
        /// the top already has the same name, and CloseAllWindows empties the stack.
        /// </summary>
        Stack<WindowInfo> m_windowHistory = new Stack<WindowInfo>();
        private void Awake()
        {
        }

        // Use this for initialization
        void Start()
        {
            // Opening the first screen also clears any window history, through the CloseAllWindows
            // call inside ChangeScreen.
            ChangeScreen("Screens/TopScreen");
            GlobalSceneManager.RegisterModalInterface(this);

            // The safe-area adjustment is applied to these layer parents once, at start.
            DeviceUtil.ApplySafeArea(m_ModalObj);
            DeviceUtil.ApplySafeArea(m_HeaderObj);
            DeviceUtil.ApplySafeArea(m_windowObj);
            DeviceUtil.ApplySafeArea(m_ScreenObj);
        }

        /// <summary>
        /// Turns the whole UI on or off together: its camera, the modal layer's alpha and
        /// interactivity, and whether the main canvas catches raycasts.
        /// </summary>
        public void Activate(bool value)
        {
            UICamera.enabled = value;
            EnableModal(value);
            m_CanvasObj.GetComponent<CanvasGroup>().blocksRaycasts = value;
        }

        /// <summary>
        /// Destroying only the child objects would leave the caches pointing at destroyed objects.
        /// That is why the transforms and the dictionaries are cleared together.
        /// </summary>
        public static void ClearAllItem()
        {
            SingletonMonoBehaviour<UIManager>.Instance.m_ScreenObj.DestroyChildren();
            SingletonMonoBehaviour<UIManager>.Instance.m_windowObj.DestroyChildren();
            SingletonMonoBehaviour<UIManager>.Instance.m_ModalObj.DestroyChildren();
            SingletonMonoBehaviour<UIManager>.Instance.m_HeaderObj.DestroyChildren();
            SingletonMonoBehaviour<UIManager>.Instance.m_FooterObj.DestroyChildren();
            SingletonMonoBehaviour<UIManager>.Instance.m_screens.Clear();
            SingletonMonoBehaviour<UIManager>.Instance.m_windows.Clear();
            SingletonMonoBehaviour<UIManager>.Instance.m_modals.Clear();
            SingletonMonoBehaviour<UIManager>.Instance.m_headers.Clear();
            SingletonMonoBehaviour<UIManager>.Instance.m_footers.Clear();
        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// Sets the UI camera's blur and screen-overlay image effects from an overlay type. If
        /// either component is missing from the camera, the call changes nothing.
        /// </summary>
        public void SwitchUIState(GNUIBase.OVERLAY_TYPE type)
        {
            var screenOverlay = UICamera.GetComponent<UnityStandardAssets.ImageEffects.ScreenOverlay>();
            var blurEffect = UICamera.GetComponent<UnityStandardAssets.ImageEffects.Blur>();

            if (blurEffect == null || screenOverlay == null)
            {
                return;
            }

            // GRAY darkens with the Multiply blend, BLUR uses blur alone, and GRAY_BLUR uses both.
            // NONE and any other value turn both effects off.
            switch (type)
            {
                case GNUIBase.OVERLAY_TYPE.NONE:
                    blurEffect.enabled = false;
                    screenOverlay.enabled = false;
                    break;
                case GNUIBase.OVERLAY_TYPE.GRAY:
                    blurEffect.enabled = false;
                    screenOverlay.enabled = true;
                    screenOverlay.blendMode = UnityStandardAssets.ImageEffects.ScreenOverlay.OverlayBlendMode.Multiply;
                    break;
                case GNUIBase.OVERLAY_TYPE.BLUR:
                    blurEffect.enabled = true;
                    screenOverlay.enabled = false;
                    break;
                case GNUIBase.OVERLAY_TYPE.GRAY_BLUR:
                    blurEffect.enabled = true;
                    screenOverlay.enabled = true;
                    screenOverlay.blendMode = UnityStandardAssets.ImageEffects.ScreenOverlay.OverlayBlendMode.Multiply;
                    break;
                default:
                    blurEffect.enabled = false;
                    screenOverlay.enabled = false;
                    break;
            }


        }
        /// <summary>
        /// Returns the first cached screen whose GameObject is active, in enumeration order. It
        /// returns null when no screen is active or none has been loaded. The window and footer
        /// versions below search the same way.
        /// </summary>
        public static GNUIBase GetActiveScreen()
        {
            foreach (var pair in SingletonMonoBehaviour<UIManager>.Instance.m_screens)
            {
                if (pair.Value.gameObject.activeSelf == true)
                {
                    return pair.Value;
                }
            }
            return null;
        }

        public static GNUIBase GetActiveWindow()
        {
            foreach (var pair in SingletonMonoBehaviour<UIManager>.Instance.m_windows)
            {
                if (pair.Value.gameObject.activeSelf == true)
                {
                    return pair.Value;
                }
            }
            return null;
        }

        public static GNUIBase GetActiveFooter()
        {
            foreach (var pair in SingletonMonoBehaviour<UIManager>.Instance.m_footers)
            {
                if (pair.Value.gameObject.activeSelf == true)
                {
                    return pair.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null for a name not yet loaded through ChangeScreen; it does not load it.
        /// </summary>
        public static GNUIBase FindScreen(string name)
        {
            if (SingletonMonoBehaviour<UIManager>.Instance.m_screens.ContainsKey(name))
            {
                return SingletonMonoBehaviour<UIManager>.Instance.m_screens[name];
            }
            return null;
        }

        public static GNUIBase FindWindow(string name)
        {
            if (SingletonMonoBehaviour<UIManager>.Instance.m_windows.ContainsKey(name))
            {
                return SingletonMonoBehaviour<UIManager>.Instance.m_windows[name];
            }
            return null;
        }

        /// <summary>
        /// Only alpha and interactable change; blocksRaycasts on the screen layer is left as it is.
        /// ChangeWindow passes false so the screen behind a window is invisible, and
        /// CloseAllWindows restores it.
        /// </summary>
        public static void EnableScreen(bool enabled)
        {
            var canvasGroup = SingletonMonoBehaviour<UIManager>.Instance.m_ScreenObj.GetComponent<CanvasGroup>();
            canvasGroup.alpha = enabled ? 1 : 0;
            canvasGroup.interactable = enabled;
        }
        public static void EnableModal(bool enabled)
        {
            var canvasGroup = SingletonMonoBehaviour<UIManager>.Instance.m_ModalObj.GetComponent<CanvasGroup>();
            canvasGroup.alpha = enabled ? 1 : 0;
            canvasGroup.interactable = enabled;
        }
        /// <summary>
        /// Hides any open windows and clears the window history first. It then loads and caches the
        /// screen on first use, initialises it with param and callback, and hides every other
        /// active screen.
        /// </summary>
        public static void ChangeScreen(string name, IDictionary<string, object> param = null, Action<IDictionary<string, object>> callback = null)
        {
            EnableScreen(true);
            CloseAllWindows();
            if (!SingletonMonoBehaviour<UIManager>.Instance.m_screens.ContainsKey(name))
            {
                SingletonMonoBehaviour<UIManager>.Instance.m_screens.Add(name, GNUIManager.LoadUIBase(name, SingletonMonoBehaviour<UIManager>.Instance.m_ScreenObj, null, false));
            }

            foreach (var pair in SingletonMonoBehaviour<UIManager>.Instance.m_screens)
            {
                if (pair.Key == name)
                {
                    GNUIManager.InitialiseUI(pair.Value, param, callback);
                }
                else
                {
                    if (pair.Value.gameObject.activeSelf)
                    {
                        pair.Value.Hide();
                    }
                }
            }
            // Recorded so OnBackWindow can come back to this screen once the window history is
            // empty.
            SingletonMonoBehaviour<UIManager>.Instance.m_activeScreenName = name;

        }
        /// <summary>
        /// Fades out the screen layer, loads or reuses the named window, initialises it, and hides
        /// the other active windows.
        /// </summary>
        public static void ChangeWindow(string name, IDictionary<string, object> param = null, Action<IDictionary<string, object>> callback = null)
        {
            EnableScreen(false);
            if (!SingletonMonoBehaviour<UIManager>.Instance.m_windows.ContainsKey(name))
            {
                SingletonMonoBehaviour<UIManager>.Instance.m_windows.Add(name, GNUIManager.LoadUIBase(name, SingletonMonoBehaviour<UIManager>.Instance.m_windowObj, null, false));
            }
            foreach (var pair in SingletonMonoBehaviour<UIManager>.Instance.m_windows)
            {
                if (pair.Key == name)
                {
                    // Pushing only when the top entry differs stops a repeat call for the same
                    // window from adding a duplicate. For example, opening A and then A again
                    // leaves one entry. The new param still reaches InitialiseUI, but the stored
                    // entry keeps the first param.
                    if (SingletonMonoBehaviour<UIManager>.Instance.m_windowHistory.Count == 0 || !String.Equals(SingletonMonoBehaviour<UIManager>.Instance.m_windowHistory.Peek().name, name))
                    {
                        var window = new WindowInfo();
                        window.name = name;
                        window.param = param;
                        SingletonMonoBehaviour<UIManager>.Instance.m_windowHistory.Push(window);
                    }
                    GNUIManager.InitialiseUI(pair.Value, param, callback);
                }
                else
                {
                    if (pair.Value.gameObject.activeSelf)
                    {
                        pair.Value.Hide();
                    }
                }
            }
        }

        /// <summary>
        /// Unlike screens and windows, a modal is instantiated anew on every call, so showing the
        /// same name twice stacks two instances.
        /// </summary>
        public static GNUIBase ShowModal(string name, IDictionary<string, object> param = null, Action<IDictionary<string, object>> callback = null)
        {
            GNUIModal modal = (GNUIModal)GNUIManager.LoadUIBase(name, SingletonMonoBehaviour<UIManager>.Instance.m_ModalObj, null, false);
            var maxOrder = 0;

            foreach (var pair in SingletonMonoBehaviour<UIManager>.Instance.m_modals)
            {
                maxOrder = Math.Max(maxOrder, pair.Value.Order);
            }
            // Order is one above the highest present, or 1 when there are none. For example, open
            // orders 1 and 3 give 4. Using the max rather than Count+1 keeps keys unique after a
            // lower modal has been removed: Count+1 would give 3 here and collide.
            modal.Order = SingletonMonoBehaviour<UIManager>.Instance.m_modals.Count > 0 ? maxOrder + 1 : 1;

            // When the new modal asks to hide the others, every registered modal is deactivated.
            // They stay in the dictionary, and HideModal reactivates the topmost when this one
            // goes.
            foreach (var pair in SingletonMonoBehaviour<UIManager>.Instance.m_modals)
            {
                if (modal.HideOtherModals)
                {
                    pair.Value.gameObject.SetActive(false);
                }
            }
            SingletonMonoBehaviour<UIManager>.Instance.m_modals.Add(modal.Order, modal);
            GNUIManager.InitialiseUI(modal, param, callback);
            // The newest modal sets the overlay, and the main canvas stops catching raycasts while
            // a modal is up.
            SingletonMonoBehaviour<UIManager>.Instance.SwitchUIState(modal.OverlayType);
            SingletonMonoBehaviour<UIManager>.Instance.m_CanvasObj.GetComponent<CanvasGroup>().blocksRaycasts = false;
            return modal;
        }

        /// <summary>
        /// Unregisters the modal with the given Order; an unknown order does nothing. The removed
        /// modal's own GameObject is not hidden or destroyed here.
        /// </summary>
        public static void HideModal(int order)
        {
            if (!SingletonMonoBehaviour<UIManager>.Instance.m_modals.ContainsKey(order))
            {
                return;
            }
            SingletonMonoBehaviour<UIManager>.Instance.m_modals.Remove(order);
            if (SingletonMonoBehaviour<UIManager>.Instance.m_modals.Count > 0)
            {
                // Finds the new topmost modal by highest Order. It reactivates that modal in case
                // HideOtherModals turned it off, resumes it, and takes its overlay type. For
                // example, removing 4 from {1,3,4} restores 3. The lookup by maxOrder works
                // because each key equals its modal's Order.
                int maxOrder = 0;
                foreach (var pair in SingletonMonoBehaviour<UIManager>.Instance.m_modals)
                {
                    maxOrder = Math.Max(maxOrder, pair.Value.Order);
                }
                foreach (var pair in SingletonMonoBehaviour<UIManager>.Instance.m_modals)
                {
                    GNUIModal modal = (GNUIModal)pair.Value;
                    if (modal.Order == maxOrder)
                    {
                        modal.gameObject.SetActive(true);
                        pair.Value.Resume();
                    }
                }
                SingletonMonoBehaviour<UIManager>.Instance.SwitchUIState(SingletonMonoBehaviour<UIManager>.Instance.m_modals[maxOrder].OverlayType);
            }
            else
            {
                // The last modal is gone, so raycasts return to the main canvas and the effects
                // are cleared.
                SingletonMonoBehaviour<UIManager>.Instance.m_CanvasObj.GetComponent<CanvasGroup>().blocksRaycasts = true;
                SingletonMonoBehaviour<UIManager>.Instance.SwitchUIState(GNUIBase.OVERLAY_TYPE.NONE);
            }
        }

        /// <summary>
        /// Calls Resume on every window whose GameObject is active. Unlike its neighbours this is
        /// an instance method, but it still reads the windows through Instance.
        /// </summary>
        public void ResumeActiveWindow()
        {
            foreach (var pair in SingletonMonoBehaviour<UIManager>.Instance.m_windows)
            {
                if (pair.Value.gameObject.activeSelf == true)
                {
                    pair.Value.Resume();
                }
            }
        }


        /// <summary>
        /// Hides the active windows without destroying them, empties the back history, and shows
        /// the screen layer again.
        /// </summary>
        public static void CloseAllWindows()
        {
            EnableScreen(true);
            SingletonMonoBehaviour<UIManager>.Instance.m_windowHistory.Clear();
            foreach (var pair in SingletonMonoBehaviour<UIManager>.Instance.m_windows)
            {
                if (pair.Value.gameObject.activeSelf)
                {
                    pair.Value.Hide();
                }
            }
        }


        /// <summary>
        /// Active modals are hidden at once. Then every object under the modal layer is destroyed
        /// and the dictionary is emptied, so nothing is left for HideModal to restore.
        /// </summary>
        public static void CloseAllModals()
        {
            SingletonMonoBehaviour<UIManager>.Instance.SwitchUIState(GNUIBase.OVERLAY_TYPE.NONE);

            foreach (var pair in SingletonMonoBehaviour<UIManager>.Instance.m_modals)
            {
                if (pair.Value.gameObject.activeSelf)
                {
                    pair.Value.HideImmediately();
                }
            }
            SingletonMonoBehaviour<UIManager>.Instance.m_CanvasObj.GetComponent<CanvasGroup>().blocksRaycasts = true;
            SingletonMonoBehaviour<UIManager>.Instance.m_ModalObj.DestroyChildren();
            SingletonMonoBehaviour<UIManager>.Instance.m_modals.Clear();
        }
        /// <summary>
        /// One back-history entry, holding enough to reopen a window with the param stored when it
        /// was pushed.
        /// </summary>
        public class WindowInfo
        {
            public string name;
            public IDictionary<string, object> param;
        }

        /// <summary>
        /// Trace with history [A, B], B on top: B is popped, then A is popped, and ChangeWindow(A)
        /// pushes it again, leaving [A]. With only [A], the first pop empties the stack and the UI
        /// falls back to the last screen.
        /// </summary>
        public static void OnBackWindow()
        {
            if (SingletonMonoBehaviour<UIManager>.Instance.m_windowHistory.Count == 0) { return; }
            SingletonMonoBehaviour<UIManager>.Instance.m_windowHistory.Pop();
            if (SingletonMonoBehaviour<UIManager>.Instance.m_windowHistory.Count > 0) 
            {
                var window = SingletonMonoBehaviour<UIManager>.Instance.m_windowHistory.Pop();
                ChangeWindow(window.name, window.param);
            }
            else 
            {
                CloseAllWindows();
                ChangeScreen(SingletonMonoBehaviour<UIManager>.Instance.m_activeScreenName);
            }
        }

        /// <summary>
        /// Headers are cached by the prefab's name, so two prefabs that share a name reuse the
        /// first one's instance.
        /// </summary>
        public static void ChangeHeader(GameObject pref)
        {
            String name = pref.name;
            if (!SingletonMonoBehaviour<UIManager>.Instance.m_headers.ContainsKey(name))
            {
                SingletonMonoBehaviour<UIManager>.Instance.m_headers.Add(name, GNUIManager.LoadUIBase(pref, SingletonMonoBehaviour<UIManager>.Instance.m_HeaderObj));
            }

            foreach (var pair in SingletonMonoBehaviour<UIManager>.Instance.m_headers)
            {
                if (pair.Key == name)
                {
                    GNUIManager.InitialiseUI(pair.Value, null, null);
                }
                else
                {
                    if (pair.Value.gameObject.activeSelf)
                    {
                        pair.Value.Hide();
                    }
                }
            }
        }
        /// <summary>
        /// Hides every active header without destroying it; the cache keeps them for the next
        /// ChangeHeader.
        /// </summary>
        public static void HideHeaders()
        {
            foreach (var pair in SingletonMonoBehaviour<UIManager>.Instance.m_headers)
            {
                if (pair.Value.gameObject.activeSelf)
                {
                    pair.Value.Hide();
                }
            }
        }
        /// <summary>
        /// Works the same way as ChangeHeader, for the footer layer and its own cache.
        /// </summary>
        public static void ChangeFooter(GameObject pref)
        {
            String name = pref.name;
            if (!SingletonMonoBehaviour<UIManager>.Instance.m_footers.ContainsKey(name))
            {
                SingletonMonoBehaviour<UIManager>.Instance.m_footers.Add(name, GNUIManager.LoadUIBase(pref, SingletonMonoBehaviour<UIManager>.Instance.m_FooterObj));
            }

            foreach (var pair in SingletonMonoBehaviour<UIManager>.Instance.m_footers)
            {
                if (pair.Key == name)
                {
                    GNUIManager.InitialiseUI(pair.Value, null, null);
                }
                else
                {
                    if (pair.Value.gameObject.activeSelf)
                    {
                        pair.Value.Hide();
                    }
                }
            }
        }
        public static void HideFooters()
        {
            foreach (var pair in SingletonMonoBehaviour<UIManager>.Instance.m_footers)
            {
                if (pair.Value.gameObject.activeSelf)
                {
                    pair.Value.Hide();
                }
            }
        }

        /// <summary>
        /// Passes the message and OK callback to the confirm modal under the keys cbOk and message.
        /// A null cbOk is stored as null.
        /// </summary>
        public void ShowConfirmModal(string message, Action cbOk = null)
        {
            IDictionary<string, object> param = new Dictionary<string, object>();
            param.Add("cbOk", cbOk);
            param.Add("message", message);
            ShowModal(ModalName.MODAL_CONFIRM, param);
        }
        public void ShowShop(IDictionary<string, object> param)
        {
            ShowModal(ModalName.MODAL_SHOP, param);
        }
        /// <summary>
        /// Returns the modal so the caller can later pass its Order to HideModal.
        /// </summary>
        public GNUIBase ShowLoading()
        {
            IDictionary<string, object> param = new Dictionary<string, object>();
            return ShowModal(ModalName.MODAL_LOADING, param);

        }
        
        public static void ShowMessageModal(string message, Action cbOk = null, Action cbCancel = null)
        {
            IDictionary<string, object> param = new Dictionary<string, object>();
            param.Add("cbOk", cbOk);
            param.Add("cbCancel", cbCancel);
            param.Add("message", message);
            ShowModal(ModalName.MODAL_MESSAGE, param);
        }
        
        /// <summary>
        /// The validation function, placeholder and default text go into the param dictionary under
        /// their own names, alongside cbOk and message.
        /// </summary>
        public static void ShowInputModal(string message, Action<string> cbOk = null, Func<string,bool> validateFunc = null, string placeholder = "", string defaultValue = "")
        {
            IDictionary<string, object> param = new Dictionary<string, object>();
            param.Add("cbOk", cbOk);
            param.Add("message", message);
            param.Add("placeholder", placeholder);
            param.Add("defaultValue", defaultValue);
            param.Add("validateFunc", validateFunc);
            ShowModal(ModalName.MODAL_INPUT, param);
        }

        /// <summary>
        /// Opens the character window with the id under character_id. Like any ChangeWindow, it
        /// goes onto the back history.
        /// </summary>
        public static void OpenCharacterPage(int characterId)
        {
            IDictionary<string, object> param = new Dictionary<string, object>
            {
                { "character_id", characterId }
            };
            ChangeWindow(WindowName.CHARACTER_PAGE, param);
        }
        public static void OpenEpisodePage(int episodeId)
        {
            IDictionary<string, object> param = new Dictionary<string, object>
            {
                { "episode_id", episodeId }
            };
            ChangeWindow(WindowName.EPISODE_PAGE, param);
        }

        /// <summary>
        /// Drama ids open the PRODUCT_PAGE window, with the id under drama_id.
        /// </summary>
        public static void OpenDramaPage(int dramaId)
        {
            IDictionary<string, object> param = new Dictionary<string, object>
            {
                { "drama_id", dramaId }
            };
            ChangeWindow(WindowName.PRODUCT_PAGE, param);
        }

        public static void OpenNews()
        {
            ShowModal(ModalName.MODAL_NEWS);
        }

        public static void OpenNewsDetails()
        {
            ShowModal(ModalName.MODAL_NEWS);
        }

        public void ShowGiftTicketAnim(Action cb = null)
        {
            if (cb != null) { cb(); }
        }

        /// <summary>
        /// The modal's callback data is ignored; cb runs only when the heart prize modal invokes
        /// its callback.
        /// </summary>
        public void ShowGiftHeartAnim(Action cb = null)
        {
            IDictionary<string, object> param = new Dictionary<string, object>
            {
            };

            Action<IDictionary<string, object>> callback = (IDictionary<string, object> data) =>
            {
                if (cb != null) { cb(); }
            };
            ShowModal(ModalName.MODAL_HEART_PRIZE, param, callback);
        }
    }
}
