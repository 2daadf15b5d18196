using System;
using UnityEngine;

namespace QuavoTo
{
    /// <summary>
    /// Found lazily with FindObjectOfType and cached. Gives null when none exists. Unity's ==
    /// treats a destroyed instance as null and searches again.
    /// </summary>
    public class SingletonMonoBehaviour<T> : MonoBehaviour
        where T : MonoBehaviour
    {
        private static T instance;

        /// <summary>
        /// Find my instance.
        /// </summary>
        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = (T)FindObjectOfType(typeof(T));

                    if (instance == null)
                    {
                    }
                }

                return instance;
            }
        }

        /// <summary>
        ///     Test if we have been created yet
        ///     Useful for singletons that are accessed in OnDestory
        /// </summary>
        public static bool IsInstantiated()
        {
            return instance != null && !instance.Equals(null);
        }
    }
}
