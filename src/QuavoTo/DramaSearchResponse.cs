/*
 * Decodes a drama search result. Under key "020005" it expects an array whose first element is
 * itself an array, and unpacks each entry of that inner array into DramaList as
 * SimpleDramaMasterData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MsgPack;

namespace QuavoTo
{
	public class DramaSearchResponse : ApiResponse
	{
		public DramaSearchResponse ()
		{
		}

		public List<SimpleDramaMasterData> DramaList{ get; set; }

		public static DramaSearchResponse Unpack (MessagePackObject obj)
		{
			DramaSearchResponse ret = new DramaSearchResponse ();
			MessagePackObjectDictionary dict = obj.AsDictionary ();
			foreach (var entry in dict) {
				var key = entry.Key.AsString ();
				var value = entry.Value;
				if (string.Equals ("020005", key)) {
					IList<MessagePackObject> list = value.AsList ();
					ret.DramaList = new List<SimpleDramaMasterData> ();
					// Only list[0] is read, so any later elements of the outer array are ignored.
					foreach (var o in list[0].AsList()) {
						var simpleMasterData = SimpleDramaMasterData.Unpack (o);
						ret.DramaList.Add (simpleMasterData);
					}
				}
			}
			return ret;
		}
	}
}
