/*
 * Builds a DramaResourceResponse whose resources list holds one DramaResourceMasterData.Unpack
 * result for each element of the array under key "020002".
 */
using System;
using System.Collections.Generic;
using MsgPack;

namespace QuavoTo
{
	public class DramaResourceResponse : ApiResponse
	{
		public DramaResourceResponse ()
		{
		}

		/// <summary>
		/// Stays null when the payload has no "020002" key, because the list is only created once
		/// that key is matched.
		/// </summary>
		public List<DramaResourceMasterData> resources {
			get;
			set;
		}

		public static DramaResourceResponse Unpack (MessagePackObject obj)
		{
			DramaResourceResponse ret = new DramaResourceResponse ();
			MessagePackObjectDictionary dict = obj.AsDictionary ();
			foreach (var entry in dict) {
				var key = entry.Key.AsString ();
				var value = entry.Value;
				if (string.Equals ("020002", key)) {
					ret.resources = new List<DramaResourceMasterData> ();
					foreach (var o in value.AsList()) {
						ret.resources.Add (DramaResourceMasterData.Unpack (o));
					}
				}
			}
			return ret;
		}
	}
}
