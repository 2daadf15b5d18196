/*
 * Reads an exchange product from a MessagePack map. It holds an asset id, group and count, a
 * second asset group and count taken from the ex_ keys, and a title and description.
 */
using System.Collections.Generic;
using MsgPack;

namespace QuavoTo
{
	public class ExchangeProductMasterData
	{
		public ExchangeProductMasterData()
		{
		}

		public int AssetId { get; set; }
		public int AssetGroupId { get; set; }
		public int AssetNum { get; set; }

		public int ExchangeAssetGroupId { get; set; }
		public int ExchangeAssetNum { get; set; }

		public string Title { get; set; }
		public string Description { get; set; }

		public static ExchangeProductMasterData Unpack(MessagePackObject obj)
		{
			var exchangeProduct = new ExchangeProductMasterData();
			MessagePackObjectDictionary dict = obj.AsDictionary();

			foreach (KeyValuePair<MessagePackObject, MessagePackObject> pair in dict) {
				string key = pair.Key.AsString();
				var val = pair.Value;
				// Keys with the ex_ prefix map to the Exchange properties. Keys not listed are
				// skipped, and an absent key leaves its int at 0 or its string at null.
				if( string.Equals("asset_id", key) ) {
					exchangeProduct.AssetId = val.AsInt32();
				} else if (string.Equals("asset_group_id", key)) {
					exchangeProduct.AssetGroupId = val.AsInt32();
				} else if (string.Equals("asset_num", key)) {
					exchangeProduct.AssetNum = val.AsInt32();
				} else if (string.Equals("ex_asset_group_id", key)) {
					exchangeProduct.ExchangeAssetGroupId = val.AsInt32();
				} else if (string.Equals("ex_asset_num", key)) {
					exchangeProduct.ExchangeAssetNum = val.AsInt32();
				} else if (string.Equals("title", key)) {
					exchangeProduct.Title = val.AsString();
				} else if (string.Equals("desc", key)) {
					exchangeProduct.Description = val.AsString();
				}
			}
			return exchangeProduct;
		}
	}
}
