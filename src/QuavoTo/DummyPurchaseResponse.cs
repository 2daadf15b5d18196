/*
 * Returns a new DummyPurchaseResponse with no fields set; the map's entries, including the
 * "060003" key, are walked, but nothing is taken from them.
 */
using System;
using MsgPack;

namespace QuavoTo
{
	public class DummyPurchaseResponse : ApiResponse
	{
		public DummyPurchaseResponse ()
		{
		}

		public static DummyPurchaseResponse Unpack (MessagePackObject obj)
		{
			DummyPurchaseResponse ret = new DummyPurchaseResponse ();
			MessagePackObjectDictionary dict = obj.AsDictionary ();
			foreach (var entry in dict) {
				var key = entry.Key.AsString ();
				var value = entry.Value;
				if (string.Equals ("060003", key)) {
				}
			}
			return ret;
		}
	}
}
