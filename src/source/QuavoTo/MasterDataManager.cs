/*
 * Keeps master data received from the server as MessagePack. That data covers drama groups,
 * recommended dramas, drama and episode records, local products, shop and search responses, and
 * i18n string tables per language. Each collection property creates an empty collection on its
 * first read, so reads do not return null and items added to it stay stored. The Response methods
 * fill these stores from server payloads. i18n tables are also written to a cache file per
 * language, so LoadLocalI18n can reuse the cached table when its version matches the language
 * list. I18N looks up text for the user's language and falls back to the key itself.
 */
using MsgPack;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace QuavoTo
{
    public class MasterDataManager : SingletonMonoBehaviour<MasterDataManager>
    {
        public void Awake()
        {
            // A duplicate manager removes only this component; the surviving instance starts with
            // no shop or search response.
            if (this != Instance)
            {
                Destroy(this);
                return;
            }

            ShopProductResponseData = null;
            DramaSearchResponseData = null;
        }

        const string MASTER_DATA_DIRECTORY = "ms";
        const string MASTER_LANGUAGE_DIRECTORY = "lang";

        List<DramaGroupData> topDramaList { get; set; }
        public List<DramaGroupData> TopDramaList
        {
            get
            {
                // The empty list is stored back into the field, so items added through this getter
                // persist. The other collection properties here follow the same pattern.
                var value = topDramaList ?? new List<DramaGroupData> { };
                topDramaList = value;
                return value;
            }

            set
            {
                topDramaList = value;
            }
        }

        List<RecommendDramaData> recommendDramaList { get; set; }
        public List<RecommendDramaData> RecommendDramaList
        {
            get
            {
                var value = recommendDramaList ?? new List<RecommendDramaData> { };
                recommendDramaList = value;
                return value;
            }

            set
            {
                recommendDramaList = value;
            }
        }

        public DramaResourceResponse DramaResourceResponseData { get; set; }

        public ShopProductResponse ShopProductResponseData { get; set; }

        public DramaSearchResponse DramaSearchResponseData { get; set; }

        IDictionary<int, LocalProductMasterData> localProducts { get; set; }
        public IDictionary<int, LocalProductMasterData> LocalProducts
        {
            get
            {
                var value = localProducts ?? new Dictionary<int, LocalProductMasterData> { };
                localProducts = value;
                return value;
            }

            set
            {
                localProducts = value;
            }
        }

        public LocalProductMasterData GetLocalProduct(int episodeId, string key)
        {
            // Searches every local product in turn and returns the first one with a matching
            // episode and key, or null if none matches.
            return LocalProducts.Values.Where(P => P.EpisodeId == episodeId && string.Equals(key, P.Key)).FirstOrDefault();
        }

        public bool IsPurchasedProduct(int episodeId, string key)
        {
            var localProduct = GetLocalProduct(episodeId, key);
            if (localProduct != null)
            {
                // A product counts as purchased when the user holds a count of at least one of it.
                return UserDataManager.Instance.GetLocalProductNum(localProduct) > 0;
            }
            return false;
        }

        IDictionary<int, EpisodeMasterData> episodeList { get; set; }
        IDictionary<int, EpisodeMasterData> EpisodeList
        {
            get
            {
                var value = episodeList ?? new Dictionary<int, EpisodeMasterData> { };
                episodeList = value;
                return value;
            }

            set
            {
                episodeList = value;
            }
        }

        public void SetEpisodeMasterData(EpisodeMasterData emd)
        {
            // The indexer replaces any existing entry with the same episode id instead of
            // throwing.
            EpisodeList[emd.EpisodeId] = emd;
        }

        public EpisodeMasterData GetEpisodeMasterData(int episodeId)
        {
            if (EpisodeList.ContainsKey(episodeId))
            {
                return EpisodeList[episodeId];
            }
            return null;
        }

        IDictionary<int, DramaMasterData> dramaList { get; set; }
        IDictionary<int, DramaMasterData> DramaList
        {
            get
            {
                var value = dramaList ?? new Dictionary<int, DramaMasterData> { };
                dramaList = value;
                return value;
            }

            set
            {
                dramaList = value;
            }
        }

        public void SetDramaMasterData(DramaMasterData dmd)
        {
            // Storing a drama also stores each of its episodes, so GetEpisodeMasterData can find
            // episodes that arrived inside a drama record.
            DramaList[dmd.DramaId] = dmd;
            foreach (var emd in dmd.EpisodeList)
            {
                SetEpisodeMasterData(emd);
            }
        }

        public DramaMasterData GetDramaMasterData(int dramaId)
        {
            if (DramaList.ContainsKey(dramaId))
            {
                return DramaList[dramaId];
            }
            return null;
        }

        #region 로컬 언어 파일
        List<LanguageMasterData> languageList { get; set; }
        public List<LanguageMasterData> LanguageList
        {
            get
            {
                var value = languageList ?? new List<LanguageMasterData> { };
                languageList = value;
                return value;
            }

            set
            {
                languageList = value;
            }
        }

        Dictionary<int, I18nMaster> i18nList { get; set; }
        public Dictionary<int, I18nMaster> I18nList
        {
            get
            {
                var value = i18nList ?? new Dictionary<int, I18nMaster> { };
                i18nList = value;
                return value;
            }

            set
            {
                i18nList = value;
            }
        }


        /// <summary>
        /// Returns true only if the cached file for this language was read and the language list
        /// has an entry with the same version string. For example, cached "3" against listed "4"
        /// returns false. A table read from the cache stays in I18nList even when this returns
        /// false. The method also returns false when the language list has not been filled.
        /// </summary>
        public bool LoadLocalI18n(int languageId)
        {
            if (LoadI18nMaster(languageId))
            {
                var i18nMaster = GetI18nMaster(languageId);

                var languageMaster = GetLanguageMasterData(languageId);
                if (languageMaster == null)
                {
                    return false;
                }

                if (string.Equals(languageMaster.Version, i18nMaster.Version))
                {
                    return true;// 있는 버전과 일치함
                }
            }
            return false;
        }

        private LanguageMasterData GetLanguageMasterData(int languageId)
        {
            foreach (var languageMaster in LanguageList)
            {
                if (languageMaster.LanguageId == languageId)
                {
                    return languageMaster;
                }
            }
            return null;
        }

        public void ResponseRecommendDramaList(MessagePackObject obj)
        {
            // The list is cleared first, so a payload that is not a dictionary, or has no
            // drama_list, leaves it empty.
            Instance.RecommendDramaList.Clear();
            if (obj.IsDictionary)
            {
                var dict = obj.AsDictionary();
                foreach (var pair in dict)
                {
                    var key = pair.Key.AsString();
                    var objvalue = pair.Value;
                    // drama_list
                    if (string.Equals("drama_list", key))
                    {
                        foreach (var mpo in objvalue.AsList())
                        {
                            var recommendDrama = RecommendDramaData.Unpack(mpo);

                            Instance.RecommendDramaList.Add(recommendDrama);
                        }
                    }
                }
            }
        }

        // 나의 드라마로 지정된 경우 
        public void PutTopToQuavoTo(int dramaId)
        {
            // Every group named QUAVOTO_TITLE gets this drama's banner at the front. An existing
            // banner is moved and a missing one is created with episode 0. For example, banners
            // for dramas [5, 8, 12] become [8, 5, 12] for drama 8, and [20, 5, 8, 12] for drama
            // 20.
            foreach (var dgd in TopDramaList)
            {
                if (string.Equals(dgd.Name, "QUAVOTO_TITLE"))
                {
                    var index = dgd.BannerList.FindIndex(x => x["drama_id"] == dramaId);
                    if (index >= 0)
                    {
                        var banner = dgd.BannerList[index]; // 바너 정보
                        dgd.BannerList.RemoveAt(index);
                        dgd.BannerList.Insert(0, banner);
                    }
                    else // 없었다면 새로 추가
                    {
                        var banner = new Dictionary<string, int>();
                        banner["drama_id"] = dramaId;
                        banner["episode_id"] = 0;
                        banner["thumbnail_type_id"] = DramaMasterData.ImageType.DramaBanner;
                        dgd.BannerList.Insert(0, banner);

                    }
                }
            }
        }

        public void ResponseDramaList(MessagePackObject obj)
        {
            // Only the group list is cleared; drama and episode records from dmd_list are updated
            // in place, so dramas absent from this payload remain retrievable.
            Instance.TopDramaList.Clear();
            var dict = obj.AsDictionary();
            foreach (var pair in dict)
            {
                var key = pair.Key.AsString();
                var objvalue = pair.Value;
                if (string.Equals("drama_group", key))
                {
                    foreach (var mpo in objvalue.AsList())
                    {
                        var topdrama = DramaGroupData.Unpack(mpo);

                        Instance.TopDramaList.Add(topdrama);
                    }
                }
                else if (string.Equals("dmd_list", key))
                {
                    foreach (var mpo in objvalue.AsList())
                    {
                        var dmd = DramaMasterData.Unpack(mpo);
                        Instance.SetDramaMasterData(dmd);
                    }
                }
            }
        }

        public void ResponseLanguageList(MessagePackObject value)
        {
            // The whole language list is replaced by the payload's entries, kept in payload order.
            LanguageList.Clear();
            foreach (var mpo in value.AsList())
            {
                var languageMaster = LanguageMasterData.Unpack(mpo);
                LanguageList.Add(languageMaster);
            }
        }

        public void ResponseI18NList(MessagePackObject value)
        {
            var result = value.AsDictionary();
            // language_id, version and i18n must all be present. If any is missing, nothing is
            // saved or kept in memory.
            if (result.ContainsKey("language_id"))
            {
                var languageId = result["language_id"].AsInt32();
                if (result.ContainsKey("version"))
                {
                    var version = result["version"].AsString();
                    var master = new I18nMaster { Version = version, LanguageId = languageId };
                    if (result.ContainsKey("i18n"))
                    {
                        var i18n = result["i18n"];
                        foreach (var mpo in i18n.AsList())
                        {
                            var i18nData = I18nMasterData.Unpack(mpo);
                            // If two entries share an I18nKey, the later one replaces the earlier.
                            master.I18nDict[i18nData.I18nKey] = i18nData;
                        }
                        // The table is written to its cache file before it is put in memory, so
                        // LoadI18nMaster can restore it in a later session.
                        SaveI18nMaster(master);
                        I18nList[languageId] = master;
                    }
                }
            }
        }

        private I18nMaster GetI18nMaster(int languageId)
        {
            if (I18nList.ContainsKey(languageId))
            {
                return I18nList[languageId];
            }
            return null;
        }

        public bool LoadI18nMaster(int languageId)
        {
            // The path is the temporary cache folder, then ms/lang, then the language id. For
            // example, language 2 maps to <cache>/ms/lang/2.
            var path = ToI18nMasterPath(languageId);
            var master = new I18nMaster();
            // master.Read is handed to ReadBinary to fill the new table. The table is kept only
            // when the file exists and the read reports success.
            if (FileIOManager.Instance.Exists(path) && FileIOManager.Instance.ReadBinary(path, master.Read))
            {
                I18nList[languageId] = master;
                return true;
            }
            return false;
        }

        public static string ToI18nMasterPath(int languageId)
        {
            var path = FileUtil.CombinePath(FileIOManager.TemporaryCachePath, MASTER_DATA_DIRECTORY, MASTER_LANGUAGE_DIRECTORY, languageId.ToString());
            return path;
        }

        private void SaveI18nMaster(I18nMaster master)
        {
            FileIOManager.Instance.WriteBinary(ToI18nMasterPath(master.LanguageId), master.Write);
        }

        public string I18N(string key)
        {
            // Before the user status is known, the key is returned untranslated.
            if (UserDataManager.Instance.UserStatus != null)
            {
                var languageId = UserDataManager.Instance.UserStatus.LanguageId;

                return I18N(key, languageId);
            }
            return key;
        }

        public string I18N(string key, int languageId)
        {
            // A missing language table or key falls back to the key, so callers get a displayable
            // string in either case.
            if (I18nList.ContainsKey(languageId))
            {
                var i18nMaster = I18nList[languageId];
                if (i18nMaster.I18nDict.ContainsKey(key))
                {
                    return i18nMaster.I18nDict[key].I18nValue;
                }
            }
            return key;
        }

        #endregion
    }
}
