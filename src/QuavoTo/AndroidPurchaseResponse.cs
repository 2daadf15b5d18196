/*
 * Reads a MessagePack map and gathers the strings listed under the "060006" key into a list;
 * PurchaseAndroidRequest sends the same id.
 */
using System;
using System.Collections.Generic;
using MsgPack;

namespace QuavoTo
{
	public class AndroidPurchaseResponse : ApiResponse
	{
		public AndroidPurchaseResponse ()
		{
		}

		public static List<string> Unpack (MessagePackObject obj)
		{
			List<string> ret = new List<string> ();
			MessagePackObjectDictionary dict = obj.AsDictionary ();
			foreach (var entry in dict) {
				var key = entry.Key.AsString ();
				var value = entry.Value;
				// Other keys are skipped, and when "060006" is absent the returned list is empty
				// rather than null.
				if (string.Equals ("060006", key)) {
					foreach (var o in value.AsList()) {
						var item = o.AsString ();
						ret.Add (item);
					}
				}
			}
			return ret;
		}
	}
}
