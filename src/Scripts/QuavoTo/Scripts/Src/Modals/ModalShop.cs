/*
 * Shows the shop in three tabs: tickets, rubies and point exchange. Init clears items, resets
 * tabIndex and sets the tab visuals from the "tab" entry in Data. After one frame, product data is
 * fetched if PurchaseManager is not initialised, and LoadItems then picks the start tab the same
 * way and fills it. SwitchTab rebuilds the item list only when the tab changes, placing items
 * under Content and deal items under DealWrap, all tracked in ItemObjList for clearing.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using LitJson;
using Ionic.Zlib;
using UnityEngine;

namespace QuavoTo {
	public class ModalShop : GNUIModal {
		/// <summary>
		/// Tab buttons whose order must match the TAB_ constants, since index i is compared with
		/// them to set each Animator's active flag.
		/// </summary>
		[SerializeField] List<GameObject> TabList = null;
		[SerializeField] Transform Content = null;
        [SerializeField] Image RubyBg = null;
        [SerializeField] Image TicketBg = null;
		[SerializeField] Transform DealWrap = null;

		const int TAB_TICKET = 0;
		const int TAB_RUBY = 1;
		const int TAB_EXCHANGE = 2;

		/// <summary>
		/// Asset group ids checked in LoadPointItems to choose an exchange prefab.
		/// </summary>
		const int ASSET_ID_MP = 1;
		const int ASSET_ID_RUBY = 2;
		const int ASSET_ID_TICKET = 3;

        /// <summary>
        /// -1 matches no tab, so the first SwitchTab after Init always rebuilds.
        /// </summary>
        int tabIndex = -1;

		List<GameObject> ItemObjList = new List<GameObject>();

		public override void ExecuteAfterOneFrame() {
			base.ExecuteAfterOneFrame ();
			RequestShopProduct();
		}
		public override void Init() {
			base.Init ();
			ClearObjects();
			tabIndex = -1;
            InitTab();
		}

		void LoadItems() {
			// "ruby" selects the ruby tab and "point" the exchange tab; "ticket", any other string
			// or a missing entry selects the ticket tab. A non-string value under "tab" makes the
			// cast throw.
			if(this.Data != null && Data.ContainsKey("tab")) {
				string tabStr = (string)Data["tab"];
				if(string.Equals(tabStr, "ruby")) {
					SwitchTab(TAB_RUBY);
				} else if(string.Equals(tabStr, "ticket")) {
					SwitchTab(TAB_TICKET);
                } else if (string.Equals(tabStr, "point"))
                {
                    SwitchTab(TAB_EXCHANGE);
                }
                else
                {
                    SwitchTab (TAB_TICKET);
				}
			} else {
				SwitchTab(TAB_TICKET);
			}
		}

		/// <summary>
		/// Shopを画面で初回表示する際のTabBtnのアニメーション初期化
		/// </summary>
		void InitTab()
		{
			// チケットのActiveにするように初期化
			int tab = TAB_TICKET;

			// Same mapping as LoadItems, applied before product data arrives so the tab visuals
			// are right on first display.
			if(this.Data != null && Data.ContainsKey("tab")) 
			{
				string tabStr = (string)Data["tab"];
				if (string.Equals(tabStr, "ruby"))
				{
					tab = TAB_RUBY;
				}
				else if (string.Equals(tabStr, "ticket"))
				{
					tab = TAB_TICKET;
				}
                else if(string.Equals(tabStr, "point"))
                {
                    tab = TAB_EXCHANGE;
                }
                else
                {
                    tab = TAB_TICKET;
                }
			} 

            InitTab(tab);
		}
        void InitTab(int index)
        {
            for ( int i = 0; i < TabList.Count; i++) {
                Animator ani = TabList[i].GetComponent<Animator>();
                ani.SetBool("active", i == index);
            }
            // On the exchange tab, both backgrounds are turned off.
            RubyBg.enabled = index == TAB_RUBY;
            TicketBg.enabled = index == TAB_TICKET;
        }

		public void SwitchTab(int index) 
		{
			// Choosing the current tab does nothing; choosing another tab clears and reloads the
			// items.
			if(index != tabIndex) {
				tabIndex = index;
                InitTab(tabIndex);
                ClearObjects();
				if(index == TAB_TICKET) {
					LoadTicketItems();
				} else if (index == TAB_RUBY ) {
					LoadRubyItems();
                } else if (index == TAB_EXCHANGE)
                {
                    LoadPointItems();
                }
                else {
					return;
				}
			}
		}

		void RequestShopProduct() {
			// The failure callback is empty, so if the product request fails, no tab content is
			// loaded.
			if(!SingletonMonoBehaviour<PurchaseManager>.Instance.IsInitialized()) {
				SingletonMonoBehaviour<ApiManager>.Instance.RequestShopProduct(() => {
					LoadItems ();
				}, () => {
				});
			} else {
				LoadItems();
			}
		}

		void ClearObjects() {
			foreach(var obj in ItemObjList) {
				Destroy(obj);
			}
			ItemObjList.Clear();
		}

		/*
		 * チケット画面
		 */
		void LoadTicketItems() {
			for(int i = 0; i < SingletonMonoBehaviour<MasterDataManager>.Instance.ShopProductResponseData.ProductTicketList.Count; i++) {
				ShopProductMasterData productData = SingletonMonoBehaviour<MasterDataManager>.Instance.ShopProductResponseData.ProductTicketList[i];

				var data = new Dictionary<string, object>(){
					{ "ShopProductMasterData" , productData }
				};

				var obj = GNUIManager.LoadUIBase("Items/ShopTicketItem", Content, data);
				ItemObjList.Add(obj.gameObject);

				// A deal product also gets a second item under DealWrap, and the ticket tab uses
				// the ruby deal prefab for it too.
				if(productData.DealFlg) {
					obj = GNUIManager.LoadUIBase("Items/ShopRubyDealItem", DealWrap, data);
					ItemObjList.Add(obj.gameObject);
				}
			}
		}

		/*
		 * ルビー画面
		 */
		void LoadRubyItems() {
			for(int i = 0; i < SingletonMonoBehaviour<MasterDataManager>.Instance.ShopProductResponseData.ProductRubyList.Count; i++) {
				ShopProductMasterData productData = SingletonMonoBehaviour<MasterDataManager>.Instance.ShopProductResponseData.ProductRubyList[i];

				var data = new Dictionary<string, object>(){
					{ "ShopProductMasterData" , productData }
				};

				var obj = GNUIManager.LoadUIBase("Items/ShopRubyItem", Content, data);
				ItemObjList.Add(obj.gameObject);

				if(productData.DealFlg) {
					obj = GNUIManager.LoadUIBase("Items/ShopRubyDealItem", DealWrap, data);
					ItemObjList.Add(obj.gameObject);
				}
			}
		}

        /*
		* ポイント交換画面
		*/
        void LoadPointItems()
        {
            for (int i = 0; i < SingletonMonoBehaviour<MasterDataManager>.Instance.ShopProductResponseData.ExchangeProductPointList.Count; i++)
            {
                ExchangeProductMasterData productData = SingletonMonoBehaviour<MasterDataManager>.Instance.ShopProductResponseData.ExchangeProductPointList[i];


                var data = new Dictionary<string, object>(){
                    { "ExchangeProductMasterData" , productData }
                };
                // MP products are skipped, and groups other than ticket and ruby get no item; for
                // example, a list of MP, ticket, ruby and group 4 shows two items.
                if (productData.AssetGroupId == ASSET_ID_MP)
                {
                    // MP交換は表示しない
                    continue;
                }
                else if (productData.AssetGroupId == ASSET_ID_TICKET)
                {
                    GNUIBase obj = GNUIManager.LoadUIBase("Items/ExchangeTicketItem", Content, data);
                    ItemObjList.Add(obj.gameObject);
                }
                else if (productData.AssetGroupId == ASSET_ID_RUBY)
                {

                    GNUIBase obj = GNUIManager.LoadUIBase("Items/ExchangeRubyItem", Content, data);
                    ItemObjList.Add(obj.gameObject);
                }
            }
        }
    }
}
