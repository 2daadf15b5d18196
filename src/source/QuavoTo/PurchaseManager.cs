/*
 * Handles in-app purchases through Unity IAP. Every shop product SKU from master data is
 * registered as consumable, the store is initialized, and receipts from purchases are sent to the
 * server through ApiManager. Results go to the success and failure callbacks saved by the most
 * recent Buy call. ProcessPurchase leaves each transaction pending until CompleteReceipt confirms
 * it by transaction id. The store controller and extension provider are static, and IsInitialized
 * depends on both.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

namespace QuavoTo
{
    public class PurchaseManager : SingletonMonoBehaviour<PurchaseManager>, IStoreListener
    {
        /// <summary>
        /// Set only in OnInitialized; until then IsInitialized is false and purchase, product and
        /// restore calls do nothing or report failure.
        /// </summary>
        private static IStoreController m_StoreController;          // Unity IAP의 전반적인 구입 기능을 제공
        private static IExtensionProvider m_StoreExtensionProvider; // Store-specific Unity IAP 코드를 나타냄

        /// <summary>
        /// Only one pair is held, so a new Buy call replaces the callbacks of any earlier purchase
        /// still in progress.
        /// </summary>
        private Action cbPurchaseSuccess;
        private Action cbPurchaseFailed;

        public void Awake()
        {
            if (this != SingletonMonoBehaviour<PurchaseManager>.Instance)
            {
                Destroy(this);
                return;
            }
        }

        void Start()
        {
        }

        /// <summary>
        /// Unity IAP 초기화
        /// </summary>
        public void InitializePurchasing()
        {
            // 이미 초기화 되었다면 넘어감
            if (IsInitialized())
            {
                return;
            }

            // Create a builder, first passing in a suite of Unity provided stores.
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            // default 상품 추가
            foreach (var shopProduct in MasterDataManager.Instance.ShopProductResponseData.ProductTicketList)
            {
                // Ticket, ruby and other products are all registered as Consumable.
                builder.AddProduct(shopProduct.Sku, ProductType.Consumable);
            }

            foreach (var shopProduct in MasterDataManager.Instance.ShopProductResponseData.ProductRubyList)
            {
                builder.AddProduct(shopProduct.Sku, ProductType.Consumable);
            }

            foreach (var shopProduct in MasterDataManager.Instance.ShopProductResponseData.ProductOthersList)
            {
                builder.AddProduct(shopProduct.Sku, ProductType.Consumable);
            }

            // Initialization is asynchronous; its result arrives later in OnInitialized or
            // OnInitializeFailed.
            UnityPurchasing.Initialize(this, builder);
        }

        public bool IsInitialized()
        {
            return m_StoreController != null && m_StoreExtensionProvider != null;
        }

        public Product GetProduct(string productId)
        {
            if (IsInitialized())
            {
                Product product = m_StoreController.products.WithID(productId);
                // Returns only products that the store lists as available to purchase, otherwise
                // null.
                if (product != null && product.availableToPurchase)
                {
                    return product;
                }
            }
            return null;
        }

        public void BuyConsumable(string productId, Action cbSuccess, Action cbFailed)
        {
            // Consumable, non-consumable and subscription requests all go through BuyProductID;
            // the product type comes from its registration in InitializePurchasing.
            BuyProductID(productId, cbSuccess, cbFailed);
        }

        public void BuyNonConsumable(string productId, Action cbSuccess, Action cbFailed)
        {
            BuyProductID(productId, cbSuccess, cbFailed);
        }

        public void BuySubscription(string productId, Action cbSuccess, Action cbFailed)
        {
            BuyProductID(productId, cbSuccess, cbFailed);
        }

        private void BuyProductID(string productId, Action cbSuccess, Action cbFailed)
        {
            // The callbacks are saved before the checks so that ProcessPurchase and
            // OnPurchaseFailed can call them when the store replies.
            this.cbPurchaseSuccess = cbSuccess;
            this.cbPurchaseFailed = cbFailed;

            if (IsInitialized())
            {
                Product product = m_StoreController.products.WithID(productId);

                if (product != null && product.availableToPurchase)
                {
                    m_StoreController.InitiatePurchase(product);
                }
                else
                {
                    // An unknown or unavailable product fails right away, inside this call,
                    // without contacting the store.
                    if (cbFailed != null)
                    {
                        cbFailed();
                    }
                }
            }
            else
            {
                if (cbFailed != null)
                {
                    cbFailed();
                }
            }
        }

        public void RestorePurchases()
        {
            if (!IsInitialized())
            {
                return;
            }

            // Restoring runs only on iPhone and macOS players, and its result is not handled.
            if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
            {
                IAppleExtensions apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
                apple.RestoreTransactions((result) =>
                {
                });
            }
        }

        // 초기화가 완료될 때 호출됨.
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            m_StoreController = controller;
            m_StoreExtensionProvider = extensions;
        }

        /// <summary>
        /// 초기화가 실패 할 경우
        /// </summary>
        /// <param name="error">Exception</param>
        public void OnInitializeFailed(InitializationFailureReason error)
        {
        }

        /// <summary>
        /// 영수증 등록
        /// </summary>
        /// <param name="transactionId">transactionId</param>
        public void CompleteReceipt(string transactionId)
        {
            // Each product whose current transaction id matches is confirmed. This tells the store
            // the pending purchase is finished.
            foreach (var product in m_StoreController.products.all)
            {
                if (string.Equals(transactionId, product.transactionID))
                {
                    m_StoreController.ConfirmPendingPurchase(product);
                }
            }
        }

        /// <summary>
        /// 구매 후 결과 확인
        /// </summary>
        /// <param name="args">청구명세서</param>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            // The receipt is sent to the server for processing. The saved success or failure
            // callback runs when ApiManager reports the outcome.
            ApiManager.Instance.RequestPurchase(args.purchasedProduct.receipt, () =>
            {
                if (cbPurchaseSuccess != null)
                {
                    cbPurchaseSuccess();
                }
            }, () =>
            {
                if (cbPurchaseFailed != null)
                {
                    cbPurchaseFailed();
                }
            });

            // Returning Pending leaves the transaction unfinished in Unity IAP until
            // ConfirmPendingPurchase runs through CompleteReceipt.
            return PurchaseProcessingResult.Pending;
        }

        /// <summary>
        /// 구매 결과 실패 할경우
        /// </summary>
        /// <param name="product">인앱 상품</param>
        /// <param name="failureReason">실패 사유</param>
        // Unity IAP 시스템이 제품을 구매할 수없는 경우 호출됩니다.
        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            // A failure reported by the store uses the same failure callback as a server-side
            // failure in ProcessPurchase.
            if (cbPurchaseFailed != null)
            {
                cbPurchaseFailed();
            }
        }
    }
}
