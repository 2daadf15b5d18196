/*
 * Describes one episode, filled from a MessagePack map by Unpack. It builds its hashed icon URL by
 * looking up the owning drama through MasterDataManager to get the package name.
 */
using System.Collections.Generic;
using MsgPack;
using System;

namespace QuavoTo
{
	public class EpisodeMasterData
	{
		public enum EPISODE_TYPE { CHARGE = 3 }
		public EpisodeMasterData()
		{
		}

		/// <summary>
		/// Set from the "drama_id" key. GetUrl depends on it to find the drama.
		/// </summary>
		public int DramaId { get; set; }
		public int EpisodeId { get; set; }
		public string key { get; set; }
		public string title { get; set; }
		public string description { get; set; }
		public int StoryId { get; set; }
		public int EpisodeTypeId { get; set; }

		public int ChapterNum { get; set; }

		public string GetUrl(int thumbnailTypeId)
        {
            var dramaData = MasterDataManager.Instance.GetDramaMasterData(DramaId);
			// Without a drama record for DramaId there is no package name, so an empty string is
			// returned instead of a URL.
			if (dramaData == null) {
				return string.Empty;
			}

	        int lang_type = UserDataManager.Instance.UserStatus.LanguageId;
	        string target = DeviceUtil.GetOSType();
	        // Unlike the drama URL, the hashed source has no language part:
	        // episode{EpisodeId}-{thumbnailTypeId}-{OS}-{PackageName}, e.g. episode12-4-<os>-pkg.
	        string src = string.Format("episode{0}-{1}-{2}-{3}", this.EpisodeId, thumbnailTypeId, target, dramaData.PackageName);
			string hash = FileUtil.GetHashString(src);
			string url = string.Format("{0}icon/{1}/{2}", NetworkDefine.GetAssetURL(), dramaData.PackageName, hash);
            return url;
        }

		public static EpisodeMasterData Unpack(MessagePackObject obj)
		{
			var episode = new EpisodeMasterData();
			MessagePackObjectDictionary dict = obj.AsDictionary();
			// Unknown keys are ignored. Absent ones leave their property at its default: 0 for
			// ids, null for strings.
			foreach (KeyValuePair<MessagePackObject, MessagePackObject> kv in dict) {
				string key = kv.Key.AsString();
				MessagePackObject attr_val = kv.Value;
				if( string.Equals("episode_id", key) ) {
					episode.EpisodeId = attr_val.AsInt32();
				} else if (string.Equals("key", key)) {
					episode.key = attr_val.AsString();
				} else if (string.Equals("title", key)) {
					episode.title = attr_val.AsString();
				} else if (string.Equals("desc", key)) {
					episode.description = attr_val.AsString();
				} else if (string.Equals("story_id", key)) {
					episode.StoryId = attr_val.AsInt32();
				} else if (string.Equals("episode_type", key)) {
					episode.EpisodeTypeId = attr_val.AsInt32();
				} else if (string.Equals("chapter_num", key)) {
					episode.ChapterNum = attr_val.AsInt32();
				} else if (string.Equals("drama_id", key)) {
					episode.DramaId = attr_val.AsInt32();
				}
			}
			return episode;
		}
	}
}
