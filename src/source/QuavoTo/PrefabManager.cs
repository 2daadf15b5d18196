/*
 * Creates instances of prefabs stored under Resources/Prefabs, looked up by name. Each loaded
 * prefab asset is cached by name in the singleton, so Resources.Load runs once per name. The new
 * instance is parented and handed to an optional callback before it is returned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuavoTo
{
    public class PrefabManager : SingletonMonoBehaviour<PrefabManager>
    {
        /// <summary>
        /// Holds source prefab assets, not instances; every call still instantiates a new object.
        /// </summary>
        private Dictionary<string, GameObject> pooledPrefabs = new Dictionary<string, GameObject>();

        public static GameObject LoadPrefab(string name, Transform _parent, Action<GameObject> onInstantiate = null)
        {
            GameObject src = null;
            GameObject obj = null;

            if (SingletonMonoBehaviour<PrefabManager>.Instance.pooledPrefabs.ContainsKey(name))
            {
                src = SingletonMonoBehaviour<PrefabManager>.Instance.pooledPrefabs[name];
            }
            else
            {
                // A failed load caches null as well, so later calls with that name return null
                // without calling Resources.Load again.
                src = (GameObject)Resources.Load("Prefabs/" + name);
                SingletonMonoBehaviour<PrefabManager>.Instance.pooledPrefabs.Add(name, src);
            }
            if (src != null)
            {
                obj = Instantiate(src);
                obj.transform.SetParent(_parent, false);

                if (onInstantiate != null)
                {
                    // The callback runs after parenting and before the method returns.
                    onInstantiate(obj);
                }
            }
            return obj;
        }
    }
}
