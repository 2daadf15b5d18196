// Game server stand-in: the master data, read once from the data folder (see Server.cs for the layout).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace GameServer
{
    public class Chapter
    {
        public long UnlockAt;   // Unix seconds; before it the chapter can only be read ahead
        public int Ruby;        // read-ahead price before UnlockAt (0: not readable ahead, "coming soon")
        public int BonusRuby;   // rubies granted on the first completion
    }

    public class Episode
    {
        public int EpisodeId;
        public string Key = "", Title = "", Desc = "";
        public int EpisodeType;
        public List<Chapter> Chapters = new List<Chapter>();
        [JsonIgnore] public int StoryId;    // 1-based position in the drama, as in its manifest
        [JsonIgnore] public Drama Drama;
    }

    public class Manifest
    {
        public int Serial;
        public string Version, Xml, Hash, Key;
        public Dictionary<string, string> Assets = new Dictionary<string, string>();   // hash -> path
        public Dictionary<string, byte[]> Packs = new Dictionary<string, byte[]>();     // hash -> the asset pack served for it
    }

    public class Drama
    {
        public int DramaId;
        public string Version = "1.0.0";
        public int Serial = 1;
        public string Title = "", PackageName = "", Comment = "", Desc = "";
        public int DramaTypeId, NewFlg;
        public List<Episode> Episodes = new List<Episode>();
        [JsonIgnore] public List<Manifest> Manifests = new List<Manifest>();
    }

    public class Language
    {
        public int Id;
        public string Title = "", Version = "";
        public Dictionary<string, string> I18n = new Dictionary<string, string>();
    }

    public class Banner { public int Dr, Ep, Thumb; }

    public class Group
    {
        public string Name = "";
        public int Type;
        public List<Banner> Banners = new List<Banner>();
    }

    public class Recommend { public int DramaId; public string Title = ""; }

    public class Top
    {
        public List<Group> Groups = new List<Group>();
        public List<Recommend> Recommend = new List<Recommend>();
    }

    public class ShopProduct
    {
        public int ShopProductId, AssetGroupId;
        public string Title = "", Desc = "", Sku = "", Price = "";
        public int Num, Bonus;
        public bool DealFlg;
    }

    public class ExchangeProduct
    {
        public int AssetId, AssetGroupId, AssetNum, ExAssetGroupId, ExAssetNum;
        public string Title = "", Desc = "";
    }

    public class LocalProduct
    {
        public int Id;
        public string Key = "";
        public int TypeId, DramaId, EpisodeId, ChapterId, Rubies, Tickets;
    }

    public class Shop
    {
        public List<ShopProduct> Products = new List<ShopProduct>();
        public List<ExchangeProduct> Exchange = new List<ExchangeProduct>();
        public List<LocalProduct> Local = new List<LocalProduct>();
    }

    public class Rules
    {
        public int StartTicket, StartRuby, StartPoint;
        public int FreeTicketMax, FreeTicketInterval;   // free tickets refill one per interval (s) up to max
        public int LoginBonusTicket, LoginBonusRuby;    // once per UTC day
        public int ChapterPoint;                        // points for the first completion of a chapter
        public bool Recommend;                          // 010001 sends recommendations (the tutorial); QUAVOTO_RECOMMEND=1 turns it on
        public bool Maintenance;                        // every API batch answers X-Status 100
        public string MinAppVersion = "";               // a batch with X-versionCheck: 1 from an older X-appVersion answers X-Status 3
    }

    public class GameData
    {
        public string Dir;
        public Rules Rules;
        public List<Language> Languages;
        public List<Drama> Dramas;
        public Top Top;
        public Shop Shop;

        static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver { NamingStrategy = new SnakeCaseNamingStrategy() },
            MissingMemberHandling = MissingMemberHandling.Error,
        };

        public static string Md5(byte[] bytes)
        {
            return Convert.ToHexString(MD5.HashData(bytes)).ToLowerInvariant();
        }

        T Read<T>(string name)
        {
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(Path.Combine(Dir, name)), Settings);
        }

        public GameData(string dir)
        {
            Dir = dir;
            Rules = Read<Rules>("rules.json");
            Rules.Recommend |= Environment.GetEnvironmentVariable("QUAVOTO_RECOMMEND") == "1";
            Languages = Read<List<Language>>("languages.json");
            Dramas = Read<List<Drama>>("dramas.json");
            Top = Read<Top>("top.json");
            Shop = Read<Shop>("shop.json");
            foreach (var d in Dramas)
            {
                for (int i = 0; i < d.Episodes.Count; i++)
                {
                    d.Episodes[i].StoryId = i + 1;
                    d.Episodes[i].Drama = d;
                }
                var folder = Path.Combine(dir, "manifests", d.PackageName);
                if (Directory.Exists(folder))
                {
                    foreach (var file in Directory.GetFiles(folder, "*.xml"))
                    {
                        d.Manifests.Add(LoadManifest(d, int.Parse(Path.GetFileNameWithoutExtension(file)), file));
                    }
                }
            }
        }

        // Each asset's hash becomes the MD5 of its file, so changed content gets a new cache name on the device.
        // An asset marked pack="true" is served as an asset pack made by the app's own writer (AssetPack.Write).
        Manifest LoadManifest(Drama d, int serial, string file)
        {
            var doc = XDocument.Load(file);
            if ((string)doc.Root.Attribute("package") != d.PackageName)
            {
                throw new InvalidDataException(file + ": package must be " + d.PackageName);
            }
            var m = new Manifest { Serial = serial, Version = (string)doc.Root.Attribute("version") ?? d.Version };
            foreach (var asset in doc.Descendants("asset"))
            {
                var path = (string)asset.Attribute("path");
                var assetFile = Path.Combine(Dir, "assets", d.PackageName, path);
                var pack = (string)asset.Attribute("pack") == "true";
                asset.SetAttributeValue("pack", null);
                if (File.Exists(assetFile))
                {
                    var bytes = File.ReadAllBytes(assetFile);
                    asset.SetAttributeValue("hash", Md5(bytes));
                    if (pack)
                    {
                        var packed = new MemoryStream();
                        QuavoTo.AssetPack.Write(new BinaryWriter(packed), path, bytes);
                        m.Packs[Md5(bytes)] = packed.ToArray();
                    }
                }
                m.Assets[(string)asset.Attribute("hash")] = path;
            }
            m.Xml = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" + doc.Root;
            m.Hash = Md5(Encoding.UTF8.GetBytes(m.Xml));
            m.Key = Md5(Encoding.UTF8.GetBytes(d.PackageName + "/" + serial));
            return m;
        }

        public Drama FindPackage(string package)
        {
            return Dramas.FirstOrDefault(d => d.PackageName == package);
        }
    }
}
