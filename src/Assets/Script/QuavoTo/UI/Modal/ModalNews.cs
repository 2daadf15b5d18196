/*
 * Hosts a web view inset by an eighth of the screen width and a sixth of its height, and animates
 * a Mirror object in step with it. Init runs once, because Start also calls it. It wires the web
 * view's message and page-load callbacks, loads the start page and injects a window.Unity.call
 * helper that pages use to send messages. An openNotice message hides the web view, shrinks the
 * Mirror and loads that notice's page; when the page loads, the Mirror grows back and the view is
 * shown again. Update re-applies the margins whenever the screen width changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using QuavoTo;

namespace QuavoTo {
    [ExecuteInEditMode]
    public class ModalNews : GNUIModal {
        private string Url = "http://google.co.jp/";
        /// <summary>
        /// One-shot actions keyed by exact page URL; OnLoad runs and removes the matching action
        /// when that page finishes loading.
        /// </summary>
        private Dictionary<string, System.Action> OnLoadEvents = new Dictionary<string, System.Action>();

        [SerializeField]
        private WebViewObject WebView;

        [SerializeField]
        private GameObject Mirror;

        private int lastWidth;
        private bool initiated;

        void OnEnable()
        {
        }


        void OnValidate() {
        }
        void Start() {
            Init();
        }

        public override void Init() {
            // Start and the modal framework can both call Init; this flag keeps the web view from
            // being set up twice.
            if (initiated) return;
            initiated = true;

            base.Init();

            WebView.Init((str) => OnCall(str), true, "", (err) => { }, (url) => OnLoad(url), false);
            WebView.LoadURL(Url);

            int width = Screen.width;
            int height = Screen.height;
            // Margins are in pixels: a 1080 by 1920 screen gives 135 left and right and 320 top
            // and bottom.
            WebView.SetMargins(width / 8, height / 6, width / 8, height / 6);
            WebView.SetVisibility(true);
            WebView.EvaluateJS(
              @"
                  window.Unity = {
                    call: function(msg) {
                      window.location = 'unity:' + msg;
                    }
                  }
                ");
        }

        /// <summary>
        /// Insets a RectTransform from its anchors by the given amounts; offsetMax is negated
        /// because it is measured from the top-right corner.
        /// </summary>
        public static void SetRect(RectTransform trs, float left, float top, float right, float bottom) {
            trs.offsetMin = new Vector2(left, bottom);
            trs.offsetMax = new Vector2(-right, -top);
        }
        public void RefreshSize() {
            int width = Screen.width;
            int height = Screen.height;
            WebView.SetMargins(width / 8, height / 6, width / 8, height / 6);
            SetRect(Mirror.GetComponent<RectTransform>(), width / 8, height / 6, width / 8, height / 6);
        }


        public override void ExecuteAfterOneFrame() {
            base.ExecuteAfterOneFrame();
            lastWidth = Screen.width;
        }

        public void OnOk() {
            Hide();
        }


        void Update() {
            // Only the width is compared, so a change of height alone does not refresh the
            // margins.
            if (lastWidth != Screen.width) {
                lastWidth = Screen.width;
                RefreshSize();
            }
        }

        void OnLoad(string url) {
            if (OnLoadEvents.ContainsKey(url)) {
                OnLoadEvents[url]();
                OnLoadEvents.Remove(url);
            }
        }
        void OnCall(string message) {
            // Messages are split on colons; the first field names the action, and the second is
            // used as the notice id in the page path.
            string[] mess = message.Split(':');
            if (mess[0] == "openNotice") {
                WebView.SetVisibility(false);
                iTween.ScaleTo(Mirror.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f,
                  "oncomplete", (System.Action)(() => {
                      string path = ("http://localhost:8000" + ("/newscont/" + mess[1]) + "/content.html");
                      // The load action is registered before LoadURL, so it is in place when
                      // OnLoad fires for that exact path.
                      OnLoadEvents[path] = () => {
                          iTween.ScaleTo(Mirror.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.5f,
                            "oncomplete", (System.Action)(() => {
                                WebView.SetVisibility(true);
                            })));
                      };
                      WebView.LoadURL(path);
                  })));
            }
        }
    }

}
