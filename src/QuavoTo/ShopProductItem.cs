/*
 * Shop row that takes a ShopProductMasterData from its Data dictionary and shows its deal title,
 * quantity, description, price and deal ribbon. Init blanks every label and ExecuteAfterOneFrame
 * fills them. OnClick buys the product's SKU through PurchaseManager behind a loading overlay,
 * then shows a purchase-complete or purchase-failed confirm modal. The setters skip any Text left
 * unassigned in the inspector.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Purchasing;

namespace QuavoTo {
public class ShopProductItem : GNUIComponent{
    [SerializeField]
    private Text m_dealTitle;
    [SerializeField]
    private Text m_Title;
    [SerializeField]
    private Text m_Description;
    [SerializeField]
    private Text m_Price;

    /// <summary>
    /// Optional; shown only for products with DealFlg set.
    /// </summary>
    [SerializeField] private GameObject DealRibbon;

    public void OnClick() {
        // Without product data, a click does nothing.
        if (!base.Data.ContainsKey("ShopProductMasterData")) {
            return;
        }

        var spmd = (ShopProductMasterData)base.Data["ShopProductMasterData"];

        var loading = GlobalSceneManager.ShowLoading();
        // Both callbacks close the overlay before showing the confirm modal, whose OK action does
        // nothing.
        PurchaseManager.Instance.BuyConsumable(spmd.Sku, () => {
            if (loading != null) { loading.Hide(); }

            GlobalSceneManager.ShowConfirmModal(MasterDataManager.Instance.I18N("PURCHASE_COMPLETE"), 
                () => {
                }
            );

        }, () => {
            if (loading != null) { loading.Hide(); }
            GlobalSceneManager.ShowConfirmModal(MasterDataManager.Instance.I18N("PURCHASE_FAILED"), 
                () => {
                }
            );
        });

    }

    /// <summary>
    /// Same flow as OnClick, but through ApiManager.RequestDummyPurchase with the whole master data
    /// record instead of the SKU.
    /// </summary>
    void RequestPurchase(ShopProductMasterData spmd){
        var loading = GlobalSceneManager.ShowLoading();
        ApiManager.Instance.RequestDummyPurchase(spmd, () => {
            if (loading != null) { loading.Hide(); }

            GlobalSceneManager.ShowConfirmModal(MasterDataManager.Instance.I18N("PURCHASE_COMPLETE"), 
                () => {
                }
            );
        }, () => {
            if (loading != null) { loading.Hide(); }

            GlobalSceneManager.ShowConfirmModal(MasterDataManager.Instance.I18N("PURCHASE_FAILED"), 
                () => {
                }
            );
        });

    }

    public override void Init() {
        base.Init();
        this.SetTitle(string.Empty);
        this.SetDescription(string.Empty);
        this.SetPrice(string.Empty);
        this.SetDealTitle(string.Empty);

        // An unassigned or destroyed Unity object reference tests false here, so the ribbon is
        // optional.
        if(this.DealRibbon){
            this.DealRibbon.SetActive(false);
        }
    }

    public override void ExecuteAfterOneFrame() {
        base.ExecuteAfterOneFrame();
        if (Data == null || !base.Data.ContainsKey("ShopProductMasterData")) {
            return;
        }
        var spmd = (ShopProductMasterData)base.Data["ShopProductMasterData"];
        this.SetShopProductMasterData(spmd);
    }


    public void SetShopProductMasterData(ShopProductMasterData spmd) {
        this.SetDealTitle(spmd.Title);
        // The quantity shown is Num plus Bonus after an x.
        this.SetTitle(string.Format("x{0}", spmd.Num + spmd.Bonus));
        this.SetDescription(spmd.Description);

        if (this.DealRibbon) {
            this.DealRibbon.SetActive(spmd.DealFlg);
        }

        // The store's localized price is shown when the store returns a product for the SKU; the
        // master data Price string is used otherwise.
        var product = PurchaseManager.Instance.GetProduct(spmd.Sku);
        if (product != null) {
            SetPrice(product.metadata.localizedPriceString);
        } else {
            SetPrice(spmd.Price);
        }
    }

    public void SetDealTitle(string title) {
        if (m_dealTitle) {
            m_dealTitle.text = title;
        }
    }

    public void SetTitle(string title) {
        if (m_Title) {
            m_Title.text = title;
        }
    }

    public void SetDescription(string desc) {
        if (m_Description) {
            m_Description.text = desc;
        }
    }

    public void SetPrice(string price) {
        if (m_Price) {
            m_Price.text = price;
        }
    }
}

}
