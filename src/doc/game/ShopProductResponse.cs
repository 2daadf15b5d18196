/*
 * Unpacks shop data into lists grouped by asset group. Key "060001" holds shop products, which are
 * sorted into three lists by AssetGroupId, and key "060002" holds exchange products, which are
 * sorted into two lists by ExchangeAssetGroupId. Lists belonging to a key that is absent stay null
 * rather than empty.
 */
using System;
using System.Collections.Generic;
using MsgPack;
using QuavoTo;

namespace QuavoTo
{
	/// <summary>
	/// 商品情報取得レスポンス
	/// </summary>
	public class ShopProductResponse : ApiResponse
	{
		public int status { get; set;}
        public List<ShopProductMasterData> ProductRubyList { get; set; }
		public List<ShopProductMasterData> ProductTicketList { get; set; }
		public List<ShopProductMasterData> ProductOthersList { get; set; }

		public List<ExchangeProductMasterData> ExchangeProductOthersList { get; set; }
		public List<ExchangeProductMasterData> ExchangeProductPointList { get; set; }

		public static ShopProductResponse Unpack(MessagePackObject obj)
		{
			var result = new ShopProductResponse();

			MessagePackObjectDictionary dic = obj.AsDictionary();
			foreach (var pair in dic) {
				var paramName = pair.Key.AsString();
				var dataObj = pair.Value;
				if (paramName.Equals("060001")) {
                    // The lists are created only when this key is present, so callers must handle
                    // null lists.
                    result.ProductRubyList = new List<ShopProductMasterData>();
				    result.ProductTicketList = new List<ShopProductMasterData>();
					result.ProductOthersList = new List<ShopProductMasterData>();
					var array = dataObj.AsList();
                    foreach (MessagePackObject data in array) {
                        var shopProduct = ShopProductMasterData.Unpack(data);
						// Only group ids 2 and 3 get their own lists, and every other id goes to
						// ProductOthersList.
						if (shopProduct.AssetGroupId == 2)
						{
							result.ProductRubyList.Add(shopProduct);
						}
						else if (shopProduct.AssetGroupId == 3)
						{
							result.ProductTicketList.Add(shopProduct);
						}
						else
						{
							result.ProductOthersList.Add(shopProduct);
						}
					}
					continue;
				} else if (paramName.Equals("060002")) {
					result.ExchangeProductPointList = new List<ExchangeProductMasterData>();
					result.ExchangeProductOthersList = new List<ExchangeProductMasterData>();
					var array = dataObj.AsList();
                    foreach (MessagePackObject data in array) {
                        var exchangeProduct = ExchangeProductMasterData.Unpack(data);
						// Only id 1 goes to the point list, and every other id goes to
						// ExchangeProductOthersList.
						if (exchangeProduct.ExchangeAssetGroupId == 1)
						{
							result.ExchangeProductPointList.Add(exchangeProduct);
						}
						else
						{
							result.ExchangeProductOthersList.Add(exchangeProduct);
						}
					}
					continue;
				}
			}
			return result;
		}
	}
}
