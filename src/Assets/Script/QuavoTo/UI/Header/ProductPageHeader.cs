/*
 * Header for the product screen. Init fills AssetItem from ItemList and tints its Image child in
 * dev mode, and OnBack steps back to the previous window.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace QuavoTo
{
    public class ProductPageHeader : GNUIHeader
    {
        [SerializeField]
        private Transform  AssetItem;

        [SerializeField]
        private List<GameObject> ItemList;

        public void OnBack()
        {
            // Unlike the language and settings headers, back goes to the previous window instead
            // of a fixed screen path.
            UIManager.OnBackWindow();
        }

        public override void Init()
        {
            base.Init();
            // Prefabs are loaded only while AssetItem has no children.
            if (AssetItem.childCount == 0) {
                foreach (var item in ItemList) {
                    GNUIManager.LoadUIBase(item, AssetItem);
                }
            }
            // With UseDev set, the child named Image is tinted RGB 144,175,196 at full alpha.
            if (UserDataManager.Instance.UseDev) {
                GameObject Image = transform.Find("Image").gameObject;
                if (Image != null) {
                    UnityEngine.UI.Image img = Image.GetComponent<UnityEngine.UI.Image>();
                    img.color = new Color32(144, 175, 196, 255);
                }
            }
        }
    }
}
