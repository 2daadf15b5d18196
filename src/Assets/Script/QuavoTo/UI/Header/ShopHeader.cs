/*
 * Shop header that fills AssetItem from ItemList in Start rather than in an Init override, and
 * goes back to the previous window on OnBack.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;


namespace QuavoTo
{
    public class ShopHeader : GNUIHeader
    {
        [SerializeField]
        private Transform  AssetItem;

        [SerializeField]
        private List<GameObject> ItemList;

        public void OnBack()
        {
            UIManager.OnBackWindow();
        }

        void Start()
        {
            // Skipped when AssetItem already has children.
            if (AssetItem.childCount == 0) {
                foreach (var item in ItemList) {
                    GNUIManager.LoadUIBase(item, AssetItem);
                }
            }
        }
    }
}
