/*
 * Creates UI screens from a prefab name or from a given GameObject, parents them under a transform
 * and, unless `initialize` is false, runs their setup sequence. The sequence is Initialize with
 * the parameters, then Open, then Init, then ExecuteAfterOneFrame one frame later. That last step
 * runs through a coroutine on the singleton instance.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QuavoTo
{
    public class GNUIManager : SingletonMonoBehaviour<GNUIManager>
    {
        public static GNUIBase LoadUIBase(string name, Transform _parent, IDictionary<string, object> param = null, bool initialize = true)
        {
            GNUIBase ui = null;

            // LoadPrefab runs this callback before it returns, so `ui` is already assigned when
            // the method returns. If the prefab cannot be loaded, the callback does not run and
            // null is returned.
            PrefabManager.LoadPrefab(name, _parent, (GameObject instance) =>
            {
                ui = instance.GetComponent<GNUIBase>();
                if (initialize)
                {
                    InitialiseUI(ui, param, null);
                }

            });
            return ui;
        }

        public static GNUIBase LoadUIBase(GameObject obj, Transform _parent, IDictionary<string, object> param = null, bool initialize = true)
        {
            var instance = Instantiate(obj);
            // Passing false keeps the object's local position, rotation and scale relative to the
            // new parent instead of preserving its world placement.
            instance.transform.SetParent(_parent, false);
            var ui = instance.GetComponent<GNUIBase>();
            if (initialize)
            {
                InitialiseUI(ui, param, null);
            }
            return ui;
        }

        public static void InitialiseUI(GNUIBase ui, IDictionary<string, object> param = null, System.Action<IDictionary<string, object>> cb = null)
        {
            ui.Initialize(param, cb);
            ui.Open();
            ui.Init();

            InitBaseCoroutine(ui);

        }

        public static void InitBaseCoroutine(GNUIBase ui)
        {
            // Static methods have no MonoBehaviour of their own to host a coroutine, so the
            // singleton instance runs it.
            SingletonMonoBehaviour<GNUIManager>.Instance.StartCoroutine(InitGNUIBase(ui));
        }

        private static IEnumerator InitGNUIBase(GNUIBase ui)
        {
            // Yielding null waits one frame before ExecuteAfterOneFrame runs.
            yield return null;
            ui.ExecuteAfterOneFrame();
        }
    }
}
