/*
 * MonoBehaviour whose Start and Update are empty, so it adds no behaviour.
 */
using UnityEngine;

namespace QuavoTo
{
    public class ShopPointItem : MonoBehaviour
    {
        void Start()
        {

        }

        void Update()
        {

        }
    }
}
