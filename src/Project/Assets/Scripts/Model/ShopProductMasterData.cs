/*
 * Builds a shop product record from a positional MessagePack array in which the first six elements
 * are always read and the next three are read only when present.
 */
using MsgPack;
using System.Collections.Generic;

namespace QuavoTo {
	public class ShopProductMasterData {
		public int ShopProductId { get; set; }
		public int AssetGroupId { get; set; }
		public string Title { get; set; }
		public string Description { get; set; }
		public string Sku { get; set; }
		public string Price { get; set; }
		public int Num { get; set; }
		public int Bonus { get; set; }
		public bool DealFlg { get; set; }

		public ShopProductMasterData() {
		}

		public static ShopProductMasterData Unpack(MessagePackObject obj) {
			ShopProductMasterData shopProductMasterData = new ShopProductMasterData {
				ShopProductId = obj.AsList()[0].AsInt32(),
				AssetGroupId = obj.AsList()[1].AsInt32(),
				Title = obj.AsList()[2].AsString(),
				Description = obj.AsList()[3].AsString(),
				Sku = obj.AsList()[4].AsString(),
				Price = obj.AsList()[5].AsString()
			};
			IList<MessagePackObject> list = obj.AsList();
			int index = 6;
			// When the list holds more than six items, Num, Bonus and DealFlg are read from
			// elements 6, 7 and 8 together. With exactly six items they keep 0, 0 and false.
			if (list.Count > index) {
				shopProductMasterData.Num = list[index].AsInt32();
				index++;
				shopProductMasterData.Bonus = list[index].AsInt32();
				index++;
				shopProductMasterData.DealFlg = list[index].AsBoolean();
				index++;
			}
			return shopProductMasterData;
		}
	}
}
