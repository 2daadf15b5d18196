/*
 * Reads a recommended-drama map into a title and a drama ID, and registers the nested drama master
 * data with the master data manager as a side effect.
 */
using System.Collections.Generic;
using MsgPack;

namespace QuavoTo
{
    public class RecommendDramaData
    {
		public string Title { get; set; }
		public int DramaId { get; set; }

		public RecommendDramaData()
        {

		}

		public static RecommendDramaData Unpack(MessagePackObject obj)
        {
			RecommendDramaData recommendDramaData = new RecommendDramaData();
			MessagePackObjectDictionary map = obj.AsDictionary();
			using (IEnumerator<KeyValuePair<MessagePackObject, MessagePackObject>> itemEnumerator = map.GetEnumerator()) {
				while (itemEnumerator.MoveNext()) {
					KeyValuePair<MessagePackObject, MessagePackObject> kv = itemEnumerator.Current;
					string key = kv.Key.AsString();
					MessagePackObject value = kv.Value;
					if (string.Equals("title", key)) {
						recommendDramaData.Title = value.AsString();
					} else if (string.Equals("dmd", key)) {
						// The "dmd" value is unpacked as full drama master data and stored in the
						// MasterDataManager singleton, and only its DramaId is kept here. If the
						// map has no "dmd" key, DramaId stays 0 and nothing is registered.
						DramaMasterData dramaMasterdata = DramaMasterData.Unpack(value);
						SingletonMonoBehaviour<MasterDataManager>.Instance.SetDramaMasterData(dramaMasterdata);
						recommendDramaData.DramaId = dramaMasterdata.DramaId;
					}
				}
			}
			return recommendDramaData;
		}
	}
}
