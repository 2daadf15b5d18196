/*
 * Loads scenes additively, one current scene at a time, and notifies registered responders when a
 * load completes. LoadScene handles every request. It records the new name at once, then on the
 * next frame unloads the previous scene and starts an async load. Callbacks from repeated requests
 * for a scene that is still loading are queued in m_loadingScenes and chained, so no second load
 * starts. Scene names are read once from build settings. Confirm, shop and loading-screen requests
 * are forwarded to a registered IModalInterface and ignored while none is registered.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace QuavoTo
{
    public class GlobalSceneManager : SingletonMonoBehaviour<GlobalSceneManager>
    {
        /// <summary>
        /// The static list is created on first registration, and a responder already in it is not
        /// added again.
        /// </summary>
        public static void RegisterResponder(GlobalSceneResponder responder)
        {
            if (m_responders == null)
            {
                m_responders = new List<GlobalSceneResponder>();
            }
            if (!m_responders.Contains(responder))
            {
                m_responders.Add(responder);
            }
        }

        public static void UnregisterResponder(GlobalSceneResponder responder)
        {
            if (m_responders != null)
            {
                m_responders.Remove(responder);
            }
        }

        private static List<GlobalSceneResponder> m_responders;

        /// <summary>
        /// Name of the scene last requested, set when the load is scheduled rather than when it
        /// finishes, so IsCurrentScene already reports the new scene while it is still loading.
        /// </summary>
        private string m_currentScene;

        public void Awake()
        {
            // A duplicate manager removes only this component, leaving its GameObject in place.
            if (this != SingletonMonoBehaviour<GlobalSceneManager>.Instance)
            {
                Destroy(this);
                return;
            }
        }

        public void Start()
        {
            // The login scene is loaded at startup only when it is listed in the build settings.
            if (HasLoginScene())
            {
                LoadScene("LoginScene");
            }
        }

        public bool IsMainScene()
        {
            return IsCurrentScene("MainScene") ||
                IsCurrentScene("TabletMainScene") ||
                IsCurrentScene("IPhoneXScene");
        }

        public bool IsCurrentScene(string name)
        {
            return string.Equals(name, m_currentScene);
        }

        public static void ReloadLoginScene()
        {
            // If the login scene is not current, it is simply loaded. Otherwise the reload happens
            // on the next frame.
            if (string.IsNullOrEmpty(SingletonMonoBehaviour<GlobalSceneManager>.Instance.m_currentScene) ||
               !SingletonMonoBehaviour<GlobalSceneManager>.Instance.m_currentScene.Equals("LoginScene"))
            {
                LoadScene("LoginScene");
                return;
            }

            ExecuteOnNextFrame(() =>
            {
                // Unloading first and then clearing m_currentScene stops LoadScene from taking its
                // already-current shortcut. It also stops LoadScene from unloading the login scene
                // a second time.
                UnloadScene("LoginScene");

                SingletonMonoBehaviour<GlobalSceneManager>.Instance.m_currentScene = null;

                LoadScene("LoginScene");
            });
        }

        public static void LoadMainScene(System.Action executeOnLoad = null)
        {
            GameManager.FixPortrait();

            LoadScene("MainScene", executeOnLoad);
        }

        public static bool IsTablet()
        {
            float max = Mathf.Max(Screen.width, Screen.height);
            float min = Mathf.Min(Screen.width, Screen.height);
            // Aspect ratio of the long side to the short side. For example, 2048x1536 gives 1.33,
            // below 1.46, so it counts as a tablet; 1920x1080 gives 1.78, so it does not.
            float res = max / min;
            if (res < 1.46f)
            {
                return true;
            }
            return false;
        }

        public static void LoadGameScene(System.Action executeOnLoad = null)
        {
            LoadScene("GameScene", executeOnLoad);
        }

        public static void LoadTutorialScene(System.Action executeOnLoad = null)
        {
            LoadScene("TutorialScene", executeOnLoad);
        }

        public static bool HasLoginScene()
        {
            return IsSceneExists("LoginScene");
        }

        private static bool IsSceneExists(string scene)
        {
            if (m_scenesInBuild == null)
            {
                m_scenesInBuild = new List<string>();

                // Index 0 is skipped, so the first scene in the build settings is never listed.
                // Each path is cut down to its file name without extension, so
                // "Assets/Scenes/MainScene.unity" becomes "MainScene".
                for (int i = 1; i < SceneManager.sceneCountInBuildSettings; i++)
                {
                    var path = SceneUtility.GetScenePathByBuildIndex(i);
                    var last = path.LastIndexOf("/");
                    m_scenesInBuild.Add(path.Substring(last + 1, path.LastIndexOf(".") - last - 1));
                }
            }

            return m_scenesInBuild.Contains(scene);
        }

        private static List<string> m_scenesInBuild;

        private static IEnumerator OnNextFrame(System.Action f)
        {
            yield return null;
            f();
        }

        private static void ExecuteOnNextFrame(System.Action f)
        {
            SingletonMonoBehaviour<GlobalSceneManager>.Instance.StartCoroutine(OnNextFrame(f));
        }

        private static IEnumerator LoadSceneRoutine(string name, System.Action executeOnLoad)
        {
            // Additive mode keeps other loaded scenes alive; the previous scene is unloaded
            // separately in LoadScene.
            var async = SceneManager.LoadSceneAsync(name, LoadSceneMode.Additive);
            while (!async.isDone)
            {
                yield return null;
            }

            // set active
            var nextScene = SceneManager.GetSceneByName(name);
            // Making the loaded scene active means objects created afterwards are placed in it.
            if (nextScene.IsValid())
            {
                SceneManager.SetActiveScene(nextScene);
            }

            if (executeOnLoad != null)
            {
                // LoadSceneAsync 를 통해서 로드하더라도 완전히 로드 된 건 아님..왜 때문에 다음 프레임에 실행 시킴
                ExecuteOnNextFrame(executeOnLoad);
            }
        }

        /// <summary>
        /// A key is present while its scene is loading. The value is the chained callback for that
        /// scene and may be null.
        /// </summary>
        private static Dictionary<string, System.Action> m_loadingScenes = new Dictionary<string, System.Action>();

        private static void LoadScene(string scene, System.Action executeOnLoad = null)
        {
            System.Action prevLoading;
            // A second request for a scene that is still loading only appends its callback. For
            // example, requests with A and then B produce one load that runs A and then B.
            if (m_loadingScenes.TryGetValue(scene, out prevLoading))
            {
                if (executeOnLoad != null)
                {
                    m_loadingScenes[scene] = prevLoading == null ? executeOnLoad : () =>
                    {
                        prevLoading();
                        executeOnLoad();
                    };
                }
                return;
            }

            // A request for the scene that is already current runs its callback immediately, in
            // the same call.
            if (!string.IsNullOrEmpty(SingletonMonoBehaviour<GlobalSceneManager>.Instance.m_currentScene)
                && SingletonMonoBehaviour<GlobalSceneManager>.Instance.m_currentScene.Equals(scene))
            {
                if (executeOnLoad != null)
                {
                    executeOnLoad();
                }
                return;
            }

            // For a scene missing from the build settings, the callback still runs at once, but
            // nothing is loaded and m_currentScene keeps its old value.
            if (!IsSceneExists(scene))
            {
                if (executeOnLoad != null)
                {
                    executeOnLoad();
                }
                return;
            }

            // The old name must be captured before m_currentScene is overwritten, because the
            // deferred step below needs it to unload the previous scene.
            var sceneToUnload = SingletonMonoBehaviour<GlobalSceneManager>.Instance.m_currentScene;
            SingletonMonoBehaviour<GlobalSceneManager>.Instance.m_currentScene = scene;

            m_loadingScenes.Add(scene, executeOnLoad);

            ExecuteOnNextFrame(() =>
            {
                if (!string.IsNullOrEmpty(sceneToUnload))
                {
                    UnloadScene(sceneToUnload);
                }
                SingletonMonoBehaviour<GlobalSceneManager>.Instance.StartCoroutine(LoadSceneRoutine(scene, () =>
                {
                    System.Action execute;
                    // The callback is read again at completion, so callbacks chained in while
                    // loading also run. The key is then removed so a later request starts a fresh
                    // load. This whole lambda runs one frame after loading finishes, and
                    // responders are notified after the callback.
                    if (m_loadingScenes.TryGetValue(scene, out execute))
                    {
                        if (execute != null)
                        {
                            execute();
                        }
                        m_loadingScenes.Remove(scene);
                    }

                    if (m_responders != null)
                    {
                        foreach (var responder in m_responders)
                        {
                            responder.OnSceneLoaded(scene);
                        }
                    }
                }));
            });
        }

        private static void UnloadScene(string scene)
        {
            SceneManager.UnloadScene(scene);
            // Frees assets that the unloaded scene left unreferenced.
            Resources.UnloadUnusedAssets();
        }

        public interface IModalInterface
        {
            void ShowConfirmModal(string message, System.Action cbOk);
            void ShowShop(IDictionary<string, object> param);
            GNUIBase ShowLoading();
        }

        /// <summary>
        /// Only one interface is held; each RegisterModalInterface call replaces the previous one.
        /// </summary>
        private static IModalInterface modalInterface = null;

        public static void ShowConfirmModal(string message, System.Action cbOk = null)
        {
            if (modalInterface == null) return;

            modalInterface.ShowConfirmModal(message, cbOk);
        }

        public static GNUIBase ShowLoading()
        {
            // Returns null when no modal interface has been registered.
            if (modalInterface == null) return null;

            return modalInterface.ShowLoading();
        }

        public static void ShowShop(IDictionary<string, object> param)
        {
            if (modalInterface == null) return;

            modalInterface.ShowShop(param);
        }

        public static void RegisterModalInterface(IModalInterface iface)
        {
            modalInterface = iface;
        }
    }
}
