/*
 * Header for the language screen: Init fills AssetItem with the ItemList prefabs, and OnBack
 * returns to the settings screen.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QuavoTo
{
    public class LanguagePageHeader : GNUIHeader
    {
        [SerializeField]
        private Transform  AssetItem;

        [SerializeField]
        private List<GameObject> ItemList;

        public void OnBack()
        {
            UIManager.ChangeScreen("Screens/SettingScreen", null);
        }

        public override void Init()
        {
            base.Init();
            // Items are loaded only while AssetItem is empty; if it already has any child, Init
            // leaves it as it is.
            if (AssetItem.childCount == 0) {
                foreach (var item in ItemList) {
                    GNUIManager.LoadUIBase(item, AssetItem);
                }
            }
        }
    }
}
