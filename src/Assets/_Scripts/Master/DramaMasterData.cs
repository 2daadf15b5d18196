/*
 * Holds drama master records with their episodes and manifests. DramaMaster keeps them in a
 * dictionary keyed by drama id and writes them to a binary stream as a version int, a count, and
 * then each entry through its own Write callback; Read consumes them in that same order.
 * DramaMasterData is filled from a MessagePack map by Unpack and offers lookups over its episode
 * and manifest lists, plus a hashed icon URL.
 */
using System.IO;
using System.Linq;
using System.Collections.Generic;
using MsgPack;
using System;

namespace QuavoTo
{
	[Serializable]
	public class DramaMaster
	{
		private Dictionary<int, DramaMasterData> dramaList { get; set; }
		public Dictionary<int, DramaMasterData> DramaList {
			get { 
				// The getter never returns null: a missing dictionary is created and stored on
				// first access, so Read can add to it straight away.
				var li = dramaList ?? new Dictionary<int, DramaMasterData>(); 
				dramaList = li;
				return li;
			}
			set {
				dramaList = value;
			}
		}

		// Version
        const int V = 0x00;

        internal void Write(BinaryWriter writer)
		{
            writer.Write(V);


            writer.Write(DramaList.Count);
            foreach(var pair in DramaList) {
				writer.WriteBuffer(pair.Value.Write);
			}
		}

		internal void Read(BinaryReader reader)
		{
			var version = reader.ReadInt32();
			// A stream version newer than V returns before the count is read and leaves DramaList
			// as it was. Any version not above V is read.
			if(version > V) {
				return;
			}

			var num = reader.ReadInt32();
			for (int i = 0; i < num; i++) {
				var drama = new DramaMasterData();
				reader.ReadBuffer(drama.Read);
				DramaList.Add(drama.DramaId, drama);
			}
		}
	}

	[Serializable]
	public class DramaMasterData
	{
		public static class ImageType { public const int DramaBanner = 4; }
		// Version
		const int V = 0x01;

		public int DramaId { get; set; }
		public string Version { get; set; }
		public int Serial { get; set; }
		public string title { get; set; }
		public string PackageName { get; set; }
		public string comment { get; set; }
		public string description { get; set; }
		public int DramaTypeId { get; set; }
		/// <summary>
		/// Hashes the string drama{DramaId}-{language}-{thumbnailTypeId}-{OS}-{PackageName}, e.g.
		/// drama5-1-4-&lt;os&gt;-pkg, and appends the hash to the asset base URL under
		/// icon/{PackageName}/. The result therefore changes with the user's language and the
		/// device OS.
		/// </summary>
		public string GetUrl(int thumbnailTypeId)
        {
            int lang_type = UserDataManager.Instance.UserStatus.LanguageId;
            string target = DeviceUtil.GetOSType();
            string src = string.Format("drama{0}-{1}-{2}-{3}-{4}", DramaId , lang_type, thumbnailTypeId, target, PackageName);
			string hash = FileUtil.GetHashString(src);
			string url = string.Format("{0}icon/{1}/{2}", NetworkDefine.GetAssetURL(), PackageName, hash);
            return url;
        }

		public List<EpisodeMasterData> EpisodeList { get; set; }
		public int PrologueEpisodeId {
			get {
				EpisodeMasterData _d;
				// With several episodes, the prologue is the first one of type 2. With a single
				// episode, that episode is used whatever its type.
				if (EpisodeList.Count > 1) {
					_d = EpisodeList.Where(e => {return (e.EpisodeTypeId == 2); }).FirstOrDefault();
				} else {
					_d = EpisodeList.FirstOrDefault();
				}
				return _d.EpisodeId;
			}
		}
		public List<ManifestData> ManifestList { get; set; }

		public ManifestData GetManifestData(int _serial){
			// Returns the first manifest whose serial matches, or the default value when none
			// does.
			ManifestData manifest = ManifestList.Where(data => data.serial == _serial).FirstOrDefault();

			return manifest;
		}

		/// <summary>
		/// Linear scan: the first episode with the given id supplies its StoryId, and 0 means not
		/// found.
		/// </summary>
		public int GetStoryId(int episodeId) {
			foreach (var v in EpisodeList) {
				if (v.EpisodeId == episodeId) {
					return v.StoryId;
				} 
			}
			return 0;
		}

		public static DramaMasterData Unpack(MessagePackObject obj)
		{
			var drama = new DramaMasterData();
			MessagePackObjectDictionary dict = obj.AsDictionary();
			// Keys are matched exactly and unknown ones are skipped. A property whose key is
			// absent keeps its default, so EpisodeList and ManifestList stay null.
			foreach (KeyValuePair<MessagePackObject, MessagePackObject> kv in dict) {
				string key = kv.Key.AsString();
				MessagePackObject attr_val = kv.Value;
				if( string.Equals("drama_id", key) ) {
					drama.DramaId = attr_val.AsInt32();
				} else if (string.Equals("version", key)) {
					drama.Version = attr_val.AsString();
				} else if (string.Equals("serial", key)) {
					drama.Serial = attr_val.AsInt32();
				} else if (string.Equals("title", key)) {
					drama.title = attr_val.AsString();
				} else if (string.Equals("package_name", key)) {
					drama.PackageName = attr_val.AsString();
				} else if (string.Equals("comment", key)) {
					drama.comment = attr_val.AsString();
				} else if (string.Equals("desc", key)) {
                    drama.description = attr_val.AsString();
                } else if (string.Equals("drama_type_id", key)) {
                    drama.DramaTypeId = attr_val.AsInt32();
                } else if (string.Equals("episode_list", key)) {
					drama.EpisodeList = new List<EpisodeMasterData>();
					foreach (MessagePackObject data in attr_val.AsList()) {
						var _e = EpisodeMasterData.Unpack(data);
						drama.EpisodeList.Add(_e);
					}
				} else if (string.Equals("manifest_list", key)) {
					drama.ManifestList = ManifestData.Unpack(attr_val);
				}
			}
			return drama;
		}

        internal void Write(BinaryWriter writer)
        {
            writer.Write(V);
        }
        internal void Read(BinaryReader reader)
        {
            var version = reader.ReadInt32();
			// Unlike DramaMaster.Read, which returns quietly on a newer version, any mismatch here
			// throws.
			if(version != V) {
				throw new Exception("unkown version");
			}
        }
    }
}
