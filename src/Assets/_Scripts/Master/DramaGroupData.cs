/*
 * Turns a MessagePack map into a drama group with a name, a display type and a list of banners.
 * Each banner is a small map of drama, episode and thumbnail type ids.
 */
using System.Collections.Generic;
using MsgPack;

namespace QuavoTo
{
	public class DramaGroupData
	{
		public DramaGroupData()
		{
		}

		public string Name { get; set; }
		public int DisplayType { get; set; }
		public List<Dictionary<string, int>> BannerList { get; set; }

		public static DramaGroupData Unpack(MessagePackObject obj)
		{
			var dramaGroup = new DramaGroupData();
			// Created before the loop, so BannerList is empty rather than null when the map has no
			// "banner_list" entry. Keys other than the three handled ones are ignored.
			dramaGroup.BannerList = new List<Dictionary<string, int>> ();
			MessagePackObjectDictionary dict = obj.AsDictionary();
			foreach (KeyValuePair<MessagePackObject, MessagePackObject> kv in dict) {
				string key = kv.Key.AsString();
				MessagePackObject attr_val = kv.Value;
				if( string.Equals("name", key) ) {
					dramaGroup.Name = attr_val.AsString();
				} else if (string.Equals("type", key)) {
                    dramaGroup.DisplayType = attr_val.AsInt32();
                } else if (string.Equals("banner_list", key)) {
					foreach (MessagePackObject data in attr_val.AsList()) {
						var _d = new Dictionary<string, int>();
						// The short keys "dr", "ep" and "thumb" of each banner entry are stored
						// under the longer names used by callers.
						_d["drama_id"] = data.AsDictionary()["dr"].AsInt32();
						_d["episode_id"] = data.AsDictionary()["ep"].AsInt32();
						_d["thumbnail_type_id"] = data.AsDictionary()["thumb"].AsInt32();
						dramaGroup.BannerList.Add(_d);
					}
				}
			}
			return dramaGroup;
		}
	}
}
