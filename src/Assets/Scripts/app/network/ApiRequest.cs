/*
 * Builds request batches as MessagePack data: each ApiRequest subclass turns its properties into a
 * list of maps, and every map carries an "id" code string plus that operation's parameters.
 * Several subclasses add more maps after the main one, so one object yields a fixed, ordered batch
 * of operations. The packed getter builds a fresh list on every read from the property values at
 * that moment, so set the properties before reading packed. MessagePack is an alias for the
 * MsgPack namespace, so every MessagePackObject type here comes from that library.
 */
using System.Collections.Generic;
using MessagePack = MsgPack;

namespace QuavoTo
{
    /// <summary>
    /// Base type for every request below; the base packed is a plain auto-property and holds
    /// nothing until it is assigned.
    /// </summary>
    public class ApiRequest
    {
        /// <summary>
        /// Subclasses override only the getter, which builds a new list on each read. On a subclass
        /// instance, a value set through this setter is therefore not what the getter returns.
        /// </summary>
        public virtual IList<MessagePack.MessagePackObject> packed {get; set;}
    }

    /// <summary>
    /// Packs one map with drama_id and serial, both sent as decimal strings; for example, drama_id
    /// 7 becomes "7".
    /// </summary>
    public class ArchivedManifestRequest : ApiRequest
    {
        public int drama_id {get; set;}
        public int serial {get; set;}
        public override IList<MessagePack.MessagePackObject> packed {
            get {
                IList<MessagePack.MessagePackObject> subRequests = new List<MessagePack.MessagePackObject>();
                // The outer list is the batch. Each element wraps one MessagePackObjectDictionary,
                // and that dictionary's keys and values are themselves wrapped as
                // MessagePackObject.
                MessagePack.MessagePackObjectDictionary request = new MessagePack.MessagePackObjectDictionary();
                // The "id" code is passed as a string, so its leading zeros are kept exactly as
                // written.
                request.Add(new MessagePack.MessagePackObject("id"), new MessagePack.MessagePackObject("020007"));
                // ToString turns the int into text, so MessagePack stores a string rather than an
                // integer. Most int properties in this file are sent this way;
                // DramaResourceRequest and LocalPurchaseRequest are the exceptions.
                request.Add(new MessagePack.MessagePackObject("drama_id"), new MessagePack.MessagePackObject(drama_id.ToString()));
                request.Add(new MessagePack.MessagePackObject("serial"), new MessagePack.MessagePackObject(serial.ToString()));
                // The map is wrapped in a MessagePackObject before it goes into the list, because
                // the list holds only MessagePackObject elements.
                subRequests.Add(new MessagePack.MessagePackObject(request));
                return subRequests;
            }
        }
    }
    /// <summary>
    /// Packs two maps: the grant with asset_id and asset_num as strings, then a map with the id
    /// "050001" and no parameters.
    /// </summary>
    public class DebugAssetGrantRequest : ApiRequest
    {
        public int asset_id {get; set;}
        public int asset_num {get; set;}
        public override IList<MessagePack.MessagePackObject> packed {
            get {
                IList<MessagePack.MessagePackObject> subRequests = new List<MessagePack.MessagePackObject>();
                MessagePack.MessagePackObjectDictionary request = new MessagePack.MessagePackObjectDictionary();
                request.Add(new MessagePack.MessagePackObject("id"), new MessagePack.MessagePackObject("012003"));
                // Nothing here checks the range, so a negative count is sent as it is; for
                // example, -5 becomes "-5".
                request.Add(new MessagePack.MessagePackObject("asset_id"), new MessagePack.MessagePackObject(asset_id.ToString()));
                request.Add(new MessagePack.MessagePackObject("asset_num"), new MessagePack.MessagePackObject(asset_num.ToString()));
                subRequests.Add(new MessagePack.MessagePackObject(request));
                // A new dictionary is needed for each map. Reusing request and adding "id" again
                // would throw, because Add rejects a key that already exists.
                request = new MessagePack.MessagePackObjectDictionary();
                request.Add(new MessagePack.MessagePackObject("id"), new MessagePack.MessagePackObject("050001"));
                subRequests.Add(new MessagePack.MessagePackObject(request));
                return subRequests;
            }
        }
    }
    /// <summary>
    /// Packs the favorite change and then a map with the id "050003" and no parameters.
    /// favorite_flg is an int, so any value, not only 0 or 1, is sent as its decimal text.
    /// </summary>
    public class DramaFavoriteRequest : ApiRequest
    {
        public int drama_id {get; set;}
        public int favorite_flg {get; set;}
        public override IList<MessagePack.MessagePackObject> packed {
            get {
                IList<MessagePack.MessagePackObject> subRequests = new List<MessagePack.MessagePackObject>();
                MessagePack.MessagePackObjectDictionary request = new MessagePack.MessagePackObjectDictionary();
                request.Add(new MessagePack.MessagePackObject("id"), new MessagePack.MessagePackObject("020006"));
                request.Add(new MessagePack.MessagePackObject("drama_id"), new MessagePack.MessagePackObject(drama_id.ToString()));
                request.Add(new MessagePack.MessagePackObject("favorite_flg"), new MessagePack.MessagePackObject(favorite_flg.ToString()));
                subRequests.Add(new MessagePack.MessagePackObject(request));
                request = new MessagePack.MessagePackObjectDictionary();
                request.Add(new MessagePack.MessagePackObject("id"), new MessagePack.MessagePackObject("050003"));
                subRequests.Add(new MessagePack.MessagePackObject(request));
                return subRequests;
            }
        }
    }

    /// <summary>
    /// Packs one map whose hash_list is a nested MessagePack array of the given strings, kept in
    /// list order.
    /// </summary>
    public class DramaResourceRequest : ApiRequest
    {
        public List<string> hash_list {get; set;}
        public int drama_id {get; set;}
        public string package_name {get; set;}
        public override IList<MessagePack.MessagePackObject> packed {
            get {
                IList<MessagePack.MessagePackObject> subRequests = new List<MessagePack.MessagePackObject>();
                MessagePack.MessagePackObjectDictionary request = new MessagePack.MessagePackObjectDictionary();
                IList<MessagePack.MessagePackObject> subhashList = new List<MessagePack.MessagePackObject>();
                // hash_list must be set, because foreach over a null list throws
                // NullReferenceException. An empty list yields an empty nested array.
                foreach (string h in hash_list)
                {
                    subhashList.Add(new MessagePack.MessagePackObject(h));
                }       
                request.Add(new MessagePack.MessagePackObject("id"), new MessagePack.MessagePackObject("020002"));
                request.Add(new MessagePack.MessagePackObject("hash_list"), new MessagePack.MessagePackObject(subhashList));
                // Unlike the ToString calls elsewhere here, drama_id goes in as an int, so
                // MessagePack encodes it as an integer; for example, 7 is sent as 7, not "7".
                request.Add(new MessagePack.MessagePackObject("drama_id"), new MessagePack.MessagePackObject(drama_id));
                request.Add(new MessagePack.MessagePackObject("package_name"), new MessagePack.MessagePackObject(package_name));
                subRequests.Add(new MessagePack.MessagePackObject(request));
                return subRequests;
            }
        }
    }

    /// <summary>
    /// Packs one map with the search keyword.
    /// </summary>
    public class DramaSearchRequest : ApiRequest
    {
        public string keyword {get; set;}
        public override IList<MessagePack.MessagePackObject> packed {
            get {
                IList<MessagePack.MessagePackObject> subRequests = new List<MessagePack.MessagePackObject>();
                MessagePack.MessagePackObjectDictionary request = new MessagePack.MessagePackObjectDictionary();
                request.Add(new MessagePack.MessagePackObject("id"), new MessagePack.MessagePackObject("020005"));
                // keyword must be non-null, because ToString on a null string throws
                // NullReferenceException. For a non-null string, ToString returns the same text.
                request.Add(new MessagePack.MessagePackObject("keyword"), new MessagePack.MessagePackObject(keyword.ToString()));
                subRequests.Add(new MessagePack.MessagePackObject(request));
                return subRequests;
            }
        }
    }

    /// <summary>
    /// Packs a purchase of one shop product, then the parameterless "050001" map. The property is
    /// named ShopProductId, but the key sent is shop_product_id.
    /// </summary>
    public class DummyPurchaseRequest : ApiRequest
    {
        public int ShopProductId {get; set;}
        public override IList<MessagePack.MessagePackObject> packed {
            get {
                IList<MessagePack.MessagePackObject> subRequests = new List<MessagePack.MessagePackObject>();
                MessagePack.MessagePackObjectDictionary request = new MessagePack.MessagePackObjectDictionary();
                request.Add(new MessagePack.MessagePackObject("id"), new MessagePack.MessagePackObject("060003"));
                request.Add(new MessagePack.MessagePackObject("shop_product_id"), new MessagePack.MessagePackObject(ShopProductId.ToString()));
                subRequests.Add(new MessagePack.MessagePackObject(request));
                request = new MessagePack.MessagePackObjectDictionary();
                request.Add(new MessagePack.MessagePackObject("id"), new MessagePack.MessagePackObject("050001"));
                subRequests.Add(new MessagePack.MessagePackObject(request));
                return subRequests;
            }
        }
    }

    /// <summary>
    /// Packs five maps in a fixed order. They are the start map with all four values, a map for
    /// chapter ChapterId + 1, the parameterless "050001" map, a "080001" map for the drama, and two
    /// maps that carry only drama_id.
    /// </summary>
    public class EpisodeStartRequest : ApiRequest
    {
        public int DramaId {get; set;}
        public int EpisodeId {get; set;}
        public int ChapterId {get; set;}
        public int SaveSlot {get; set;}
        public override IList<MessagePack.MessagePackObject> packed {
            get {
                IList<MessagePack.MessagePackObject> subRequests = new List<MessagePack.MessagePackObject>();

                MessagePack.MessagePackObjectDictionary request = new MessagePack.MessagePackObjectDictionary();
                request.Add(new MessagePack.MessagePackObject("id"), new MessagePack.MessagePackObject("050008"));
                request.Add(new MessagePack.MessagePackObject("drama_id"), new MessagePack.MessagePackObject(DramaId.ToString()));
                request.Add(new MessagePack.MessagePackObject("episode_id"), new MessagePack.MessagePackObject(EpisodeId.ToString()));
                request.Add(new MessagePack.MessagePackObject("chapter_id"), new MessagePack.MessagePackObject(ChapterId.ToString()));
                // SaveSlot goes only into this first map; none of the later maps carry it.
                request.Add(new MessagePack.MessagePackObject("save_slot"), new MessagePack.MessagePackObject(SaveSlot.ToString()));
                subRequests.Add(new MessagePack.MessagePackObject(request));

                // 次のチャプター取得
                int chapter_id = ChapterId + 1;
                request = new MessagePack.MessagePackObjectDictionary();
                request.Add(new MessagePack.MessagePackObject("id"), new MessagePack.MessagePackObject("040002"));
                request.Add(new MessagePack.MessagePackObject("drama_id"), new MessagePack.MessagePackObject(DramaId.ToString()));
                request.Add(new MessagePack.MessagePackObject("episode_id"), new MessagePack.MessagePackObject(EpisodeId.ToString()));
                // chapter_id is ChapterId + 1, so ChapterId 3 sends "3" in the first map and "4"
                // here. In the default unchecked context, int.MaxValue would wrap to int.MinValue.
                request.Add(new MessagePack.MessagePackObject("chapter_id"), new MessagePack.MessagePackObject(chapter_id.ToString()));
                subRequests.Add(new MessagePack.MessagePackObject(request));

                request = new MessagePack.MessagePackObjectDictionary();
                request.Add(new MessagePack.MessagePackObject("id"), new MessagePack.MessagePackObject("050001"));
                subRequests.Add(new MessagePack.MessagePackObject(request));

                request = new MessagePack.MessagePackObjectDictionary();
                request.Add(new MessagePack.MessagePackObject("id"), new MessagePack.MessagePackObject("080001"));
                request.Add(new MessagePack.MessagePackObject("drama_id"), new MessagePack.MessagePackObject(DramaId.ToString()));
                // episode_id is the literal "0" rather than EpisodeId, so this map carries the
                // same value whatever episode is started. It also has no type_id, which
                // LocalProductsRequest sends with the same id.
                request.Add(new MessagePack.MessagePackObject("episode_id"), new MessagePack.MessagePackObject("0"));
                subRequests.Add(new MessagePack.MessagePackObject(request));

                request = new MessagePack.MessagePackObjectDictionary();
                // The last two maps differ only in their id code, and each carries only drama_id
                // as a string.
                request.Add(new MessagePack.MessagePackObject("id"), new MessagePack.MessagePackObject("050005"));
                request.Add(new MessagePack.MessagePackObject("drama_id"), new MessagePack.MessagePackObject(DramaId.ToString()));
                subRequests.Add(new MessagePack.MessagePackObject(request));

                request = new MessagePack.MessagePackObjectDictionary();
                request.Add(new MessagePack.MessagePackObject("id"), new MessagePack.MessagePackObject("050014"));
                request.Add(new MessagePack.MessagePackObject("drama_id"), new MessagePack.MessagePackObject(DramaId.ToString()));
                subRequests.Add(new MessagePack.MessagePackObject(request));

                return subRequests;
            }
        }
    }

    /// <summary>
    /// Packs one map with key and token, passed in as plain strings without ToString.
    /// </summary>
    public class EventSubscribeRequest : ApiRequest
    {
        public string key {get; set;}
        public string token {get; set;}
        public bool remoteRegist {get; set;}
        public override IList<MessagePack.MessagePackObject> packed {
            get {
                IList<MessagePack.MessagePackObject> subRequests = new List<MessagePack.MessagePackObject>();
                MessagePack.MessagePackObjectDictionary request = new MessagePack.MessagePackObjectDictionary();
                request.Add(new MessagePack.MessagePackObject("id"), new MessagePack.MessagePackObject("090001"));
                request.Add(new MessagePack.MessagePackObject("key"), new MessagePack.MessagePackObject(key));
                request.Add(new MessagePack.MessagePackObject("token"), new MessagePack.MessagePackObject(token));
                // remoteRegist is sent under the key "regist" as a MessagePack boolean, not as
                // text.
                request.Add(new MessagePack.MessagePackObject("regist"), new MessagePack.MessagePackObject(remoteRegist));
                subRequests.Add(new MessagePack.MessagePackObject(request));
                return subRequests;
            }
        }
    }

    /// <summary>
    /// Packs an exchange map with the four int properties as strings, then the parameterless
    /// "050001" map.
    /// </summary>
    public class ExchangeAssetRequest : ApiRequest
    {
        public int exchange_asset_group_id {get; set;}
        public int exchange_asset_num {get; set;}
        public int asset_id {get; set;}
        public int asset_num {get; set;}
        public override IList<MessagePack.MessagePackObject> packed {
            get {
                IList<MessagePack.MessagePackObject> subRequests = new List<MessagePack.MessagePackObject>();
                MessagePack.MessagePackObjectDictionary request = new MessagePack.MessagePackObjectDictionary();
                request.Add(new MessagePack.MessagePackObject("id"), new MessagePack.MessagePackObject("060004"));
                request.Add(new MessagePack.MessagePackObject("exchange_asset_group_id"), new MessagePack.MessagePackObject(exchange_asset_group_id.ToString()));
                request.Add(new MessagePack.MessagePackObject("exchange_asset_num"), new MessagePack.MessagePackObject(exchange_asset_num.ToString()));
                request.Add(new MessagePack.MessagePackObject("asset_id"), new MessagePack.MessagePackObject(asset_id.ToString()));
                request.Add(new MessagePack.MessagePackObject("asset_num"), new MessagePack.MessagePackObject(asset_num.ToString()));
                subRequests.Add(new MessagePack.MessagePackObject(request));
                request = new MessagePack.MessagePackObjectDictionary();
                request.Add(new MessagePack.MessagePackObject("id"), new MessagePack.MessagePackObject("050001"));
                subRequests.Add(new MessagePack.MessagePackObject(request));
                return subRequests;
            }
        }
    }

    /// <summary>
    /// Packs one map with language_id as a string. LanguageSelectRequest builds an identical map
    /// when its local load fails.
    /// </summary>
    public class I18nMasterRequest : ApiRequest
    {
        public int LanguageId {get; set;}
        public override IList<MessagePack.MessagePackObject> packed {
            get {
                IList<MessagePack.MessagePackObject> subRequests = new List<MessagePack.MessagePackObject>();
                MessagePack.MessagePackObjectDictionary request = new MessagePack.MessagePackObjectDictionary();
                request.Add(new MessagePack.MessagePackObject("id"), new MessagePack.MessagePackObject("070002"));
                request.Add(new MessagePack.MessagePackObject("language_id"), new MessagePack.MessagePackObject(LanguageId.ToString()));
                subRequests.Add(new MessagePack.MessagePackObject(request));
                return subRequests;
            }
        }
    }

    /// <summary>
    /// Packs the selection and the "050001" map. It adds a third map only when loading the local
    /// language data fails, so the list has either two or three entries.
    /// </summary>
    public class LanguageSelectRequest : ApiRequest
    {
        public int language_id {get; set;}
        public override IList<MessagePack.MessagePackObject> packed {
            get {
                IList<MessagePack.MessagePackObject> subRequests = new List<MessagePack.MessagePackObject>();
                MessagePack.MessagePackObjectDictionary request = new MessagePack.MessagePackObjectDictionary();
                request = new MessagePack.MessagePackObjectDictionary();
                request.Add(new MessagePack.MessagePackObject("id"), new MessagePack.MessagePackObject("050007"));
                request.Add(new MessagePack.MessagePackObject("language_id"), new MessagePack.MessagePackObject(language_id.ToString()));
                subRequests.Add(new MessagePack.MessagePackObject(request));
                request = new MessagePack.MessagePackObjectDictionary();
                request.Add(new MessagePack.MessagePackObject("id"), new MessagePack.MessagePackObject("050001"));
                subRequests.Add(new MessagePack.MessagePackObject(request));
                // Reading packed calls LoadLocalI18n, so every read repeats the load attempt. A
                // false result adds the "070002" map.
                if (!MasterDataManager.Instance.LoadLocalI18n(language_id))
                {
                    request = new MessagePack.MessagePackObjectDictionary();
                    request.Add(new MessagePack.MessagePackObject("id"), new MessagePack.MessagePackObject("070002"));
                    request.Add(new MessagePack.MessagePackObject("language_id"), new MessagePack.MessagePackObject(language_id.ToString()));
                    // This map matches the one I18nMasterRequest packs; for example, language_id 2
                    // gives language_id "2" under the id "070002".
                    subRequests.Add(new MessagePack.MessagePackObject(request));
                }
                return subRequests;
            }
        }
    }

    /// <summary>
    /// Packs one "080001" map with type_id, drama_id, episode_id and chapter_id, all sent as
    /// strings.
    /// </summary>
    public class LocalProductsRequest : ApiRequest
    {
        public int TypeID {get; set;}
        public int DramaID {get; set;}
        public int UserID {get; set;}
        public int EpisodeID {get; set;}
        public int ChapterID {get; set;}
        public override IList<MessagePack.MessagePackObject> packed {
            get {
                IList<MessagePack.MessagePackObject> subRequests = new List<MessagePack.MessagePackObject>();
                MessagePack.MessagePackObjectDictionary request = new MessagePack.MessagePackObjectDictionary();
                request.Add(new MessagePack.MessagePackObject("id"), new MessagePack.MessagePackObject("080001"));
                request.Add(new MessagePack.MessagePackObject("type_id"), new MessagePack.MessagePackObject(TypeID.ToString()));
                request.Add(new MessagePack.MessagePackObject("drama_id"), new MessagePack.MessagePackObject(DramaID.ToString()));
                request.Add(new MessagePack.MessagePackObject("episode_id"), new MessagePack.MessagePackObject(EpisodeID.ToString()));
                request.Add(new MessagePack.MessagePackObject("chapter_id"), new MessagePack.MessagePackObject(ChapterID.ToString()));
                subRequests.Add(new MessagePack.MessagePackObject(request));
                return subRequests;
            }
        }
    }

    /// <summary>
    /// Packs three maps: a purchase built from a LocalProductMasterData plus productNum, a "080001"
    /// map for the same drama and episode, and the "050001" map.
    /// </summary>
    public class LocalPurchaseRequest : ApiRequest
    {
        public LocalProductMasterData Data {get; set;}

        public int productNum {get; set;}
        public override IList<MessagePack.MessagePackObject> packed {
            get {
                IList<MessagePack.MessagePackObject> subRequests = new List<MessagePack.MessagePackObject>();
                MessagePack.MessagePackObjectDictionary request = new MessagePack.MessagePackObjectDictionary();
                request.Add(new MessagePack.MessagePackObject("id"), new MessagePack.MessagePackObject("080002"));
                // Data must be set before packed is read, because the first two maps read its
                // members. Only Key goes through ToString; the other Data members are passed to
                // the MessagePackObject constructor unchanged, so they keep their own MessagePack
                // type.
                request.Add(new MessagePack.MessagePackObject("product_key"), new MessagePack.MessagePackObject(Data.Key.ToString()));
                request.Add(new MessagePack.MessagePackObject("drama_id"), new MessagePack.MessagePackObject(Data.DramaId));
                request.Add(new MessagePack.MessagePackObject("episode_id"), new MessagePack.MessagePackObject(Data.EpisodeId));
                request.Add(new MessagePack.MessagePackObject("chapter_id"), new MessagePack.MessagePackObject(Data.ChapterId));
                // productNum is an int passed without ToString, so it is encoded as an integer;
                // for example, 3 is sent as 3, not "3".
                request.Add(new MessagePack.MessagePackObject("product_num"), new MessagePack.MessagePackObject(productNum));
                subRequests.Add(new MessagePack.MessagePackObject(request));

                request = new MessagePack.MessagePackObjectDictionary();
                // This map carries only episode_id and drama_id from Data. It has no type_id or
                // chapter_id, unlike the map LocalProductsRequest builds with the same id.
                request.Add(new MessagePack.MessagePackObject("id"), new MessagePack.MessagePackObject("080001"));
                request.Add(new MessagePack.MessagePackObject("episode_id"), new MessagePack.MessagePackObject(Data.EpisodeId));
                request.Add(new MessagePack.MessagePackObject("drama_id"), new MessagePack.MessagePackObject(Data.DramaId));
                subRequests.Add(new MessagePack.MessagePackObject(request));

                request = new MessagePack.MessagePackObjectDictionary();
                request.Add(new MessagePack.MessagePackObject("id"), new MessagePack.MessagePackObject("050001"));
                subRequests.Add(new MessagePack.MessagePackObject(request));
                return subRequests;
            }
        }
    }

    /// <summary>
    /// Packs five maps that have no parameters. The class has no properties, so every read returns
    /// the same content.
    /// </summary>
    public class LoginRequest : ApiRequest
    {
        public override IList<MessagePack.MessagePackObject> packed {
            get {
                IList<MessagePack.MessagePackObject> subRequests = new List<MessagePack.MessagePackObject>();
                MessagePack.MessagePackObjectDictionary request = new MessagePack.MessagePackObjectDictionary();
                // The login batch starts with "010001", and the other four maps always follow in
                // this order.
                request.Add(new MessagePack.MessagePackObject("id"), new MessagePack.MessagePackObject("010001"));
                subRequests.Add(new MessagePack.MessagePackObject(request));
                request = new MessagePack.MessagePackObjectDictionary();
                request.Add(new MessagePack.MessagePackObject("id"), new MessagePack.MessagePackObject("020004"));
                subRequests.Add(new MessagePack.MessagePackObject(request));
                request = new MessagePack.MessagePackObjectDictionary();
                request.Add(new MessagePack.MessagePackObject("id"), new MessagePack.MessagePackObject("050001"));
                subRequests.Add(new MessagePack.MessagePackObject(request));
                request = new MessagePack.MessagePackObjectDictionary();
                request.Add(new MessagePack.MessagePackObject("id"), new MessagePack.MessagePackObject("070001"));
                subRequests.Add(new MessagePack.MessagePackObject(request));
                request = new MessagePack.MessagePackObjectDictionary();
                request.Add(new MessagePack.MessagePackObject("id"), new MessagePack.MessagePackObject("060001"));
                subRequests.Add(new MessagePack.MessagePackObject(request));
                return subRequests;
            }
        }
    }

    /// <summary>
    /// Packs one map with drama_id sent as a string.
    /// </summary>
    public class ProductPageRequest : ApiRequest
    {
        public int drama_id {get; set;}
        public override IList<MessagePack.MessagePackObject> packed {
            get {
                IList<MessagePack.MessagePackObject> subRequests = new List<MessagePack.MessagePackObject>();
                MessagePack.MessagePackObjectDictionary request = new MessagePack.MessagePackObjectDictionary();
                request.Add(new MessagePack.MessagePackObject("id"), new MessagePack.MessagePackObject("020001"));
                request.Add(new MessagePack.MessagePackObject("drama_id"), new MessagePack.MessagePackObject(drama_id.ToString()));
                subRequests.Add(new MessagePack.MessagePackObject(request));
                return subRequests;
            }
        }
    }
}
