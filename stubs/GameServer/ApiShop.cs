// Game server stand-in: API ids of the shop (products, exchange, store receipts, local products).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Api
    {
        // 060001, always with the exchange products (060002), which the app reads next to it
        Func<object> ShopProducts()
        {
            m_Out["060002"] = () => m_Data.Shop.Exchange.Select(x => new
            {
                asset_id = x.AssetId, asset_group_id = x.AssetGroupId, asset_num = x.AssetNum,
                ex_asset_group_id = x.ExAssetGroupId, ex_asset_num = x.ExAssetNum, title = x.Title, desc = x.Desc,
            }).ToList();
            return () => m_Data.Shop.Products
                .Select(p => new object[] { p.ShopProductId, p.AssetGroupId, p.Title, p.Desc, p.Sku, p.Price, p.Num, p.Bonus, p.DealFlg }).ToList();
        }

        // 060004: pay the product's price (points) for its goods
        Func<object> Exchange(Dictionary<object, object> r)
        {
            int group = Int(r, "exchange_asset_group_id"), price = Int(r, "exchange_asset_num");
            int assetId = Int(r, "asset_id"), num = Int(r, "asset_num");
            var product = m_Data.Shop.Exchange.Find(x => x.ExAssetGroupId == group && x.ExAssetNum == price && x.AssetId == assetId && x.AssetNum == num)
                ?? throw Refuse("no such exchange product");
            m_User.Pay(group, price);
            m_User.Balance(product.AssetGroupId) += num;
            return Ack;
        }

        // 060006: a receipt in Unity IAP's form {"Store", "TransactionID", "Payload"} from the
        // app-store stand-in, a Google Play one whose Payload {"json": "{orderId = TransactionID, productId, purchaseState 0...}"} says paid.
        // A new transaction grants the product's num + bonus once and is answered [TransactionID]; one granted before is answered
        // [TransactionID] again without a grant (so the app can finish it); anything else is refused.
        Func<object> Purchase(Dictionary<object, object> r)
        {
            var receipt = JObject.Parse(Str(r, "receipt"));
            string transactionId = (string)receipt["TransactionID"], payload = (string)receipt["Payload"];
            var purchase = JObject.Parse((string)JObject.Parse(payload)["json"]);
            if (string.IsNullOrEmpty(transactionId) || (string)purchase["orderId"] != transactionId || (int?)purchase["purchaseState"] != 0)
            {
                throw Refuse("receipt not paid");
            }
            var sku = (string)purchase["productId"];
            if (m_Transactions.Contains(transactionId) || m_NewTransactions.Contains(transactionId))
            {
                return () => new[] { transactionId };
            }
            var product = m_Data.Shop.Products.Find(p => p.Sku == sku) ?? throw Refuse("no product " + sku);
            m_User.Balance(product.AssetGroupId) += product.Num + product.Bonus;
            m_NewTransactions.Add(transactionId);
            return () => new[] { transactionId };
        }

        object LocalMap(LocalProduct p)
        {
            return new object[] { p.Id, p.Key, p.TypeId, p.DramaId, p.EpisodeId, p.ChapterId, p.Rubies, p.Tickets, 0 };    // none owned: the app never buys one (080002 has no caller)
        }

        // 080001: the drama's local products, narrowed by any non-zero episode, type or chapter given
        Func<object> LocalProducts(Dictionary<object, object> r)
        {
            var dramaId = FindDrama(Int(r, "drama_id")).DramaId;
            int episodeId = IntOr(r, "episode_id", 0), typeId = IntOr(r, "type_id", 0), chapterId = IntOr(r, "chapter_id", 0);
            return () => m_Data.Shop.Local
                .Where(p => p.DramaId == dramaId && (episodeId == 0 || p.EpisodeId == episodeId)
                    && (typeId == 0 || p.TypeId == typeId) && (chapterId == 0 || p.ChapterId == chapterId))
                .Select(LocalMap).ToList();
        }
    }
}
