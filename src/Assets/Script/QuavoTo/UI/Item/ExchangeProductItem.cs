/*
 * Exchange shop entry that shows a product's title, description and cost. On click, it sends an
 * exchange request behind a loading overlay, then shows a completion or failure dialog. Both
 * display and exchange use the ExchangeProductMasterData entry in Data.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuavoTo
{
    public class ExchangeProductItem : GNUIComponent
    {
        [SerializeField]
        private Text m_Title;
        [SerializeField]
        private Text m_Description;
        [SerializeField]
        private Text m_ExchangeAssetNum;

        public void OnClick()
        {
            // Clicks are ignored when Data lacks the product entry.
            if (Data != null && Data.ContainsKey("ExchangeProductMasterData")) {
                var epmd = (ExchangeProductMasterData)Data["ExchangeProductMasterData"];
                RequestExchange(epmd);
            }
        }

        private void RequestExchange(ExchangeProductMasterData epmd)
        {
            // The overlay is hidden before either dialog opens; both dialogs take an empty
            // callback, so closing them has no further effect.
            GNUIBase loading = GlobalSceneManager.ShowLoading();
            ApiManager.Instance.RequestExchangeAsset(epmd, () => {
                if (loading != null) {
                    loading.Hide();
                }
                GlobalSceneManager.ShowConfirmModal(MasterDataManager.Instance.I18N("EXCHANGE_COMPLETE"), () => {});

            }, () => {
                if (loading != null) {
                    loading.Hide();
                }
                GlobalSceneManager.ShowConfirmModal(MasterDataManager.Instance.I18N("EXCHANGE_FAILED"), () => {});
            });
        }

        public override void Init()
        {
            base.Init();
            m_Title.SetText(string.Empty);
            m_Description.SetText(string.Empty);
            m_ExchangeAssetNum.SetText(string.Empty);
        }

        public override void ExecuteAfterOneFrame()
        {
            base.ExecuteAfterOneFrame();
            if (Data != null && Data.ContainsKey("ExchangeProductMasterData")) {
                var epmd = (ExchangeProductMasterData)Data["ExchangeProductMasterData"];
                SetExchangeProductMasterData(epmd);
            }
        }

        public void SetExchangeProductMasterData(ExchangeProductMasterData epmd)
        {
            m_Title.SetText(epmd.Title);
            m_Description.SetText(epmd.Description);
            // Asset group 1 is labelled pt, 2 ruby and 3 ticket; for example, group 2 with
            // ExchangeAssetNum 1500 shows the NumFormat result of 1500 followed by " ruby". Any
            // other group leaves the cost text unchanged, which is empty after Init.
            if (epmd.ExchangeAssetGroupId == 1) {
                m_ExchangeAssetNum.SetText(epmd.ExchangeAssetNum.NumFormat() + " pt");
            }
            else if (epmd.ExchangeAssetGroupId == 3) {
                m_ExchangeAssetNum.SetText(epmd.ExchangeAssetNum.NumFormat() + " ticket");
            }
            else if (epmd.ExchangeAssetGroupId == 2) {
                m_ExchangeAssetNum.SetText(epmd.ExchangeAssetNum.NumFormat() + " ruby");
            }
        }
    }
}
