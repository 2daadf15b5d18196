/*
 * Turns a MessagePack array of maps into a list of manifest entries, one entry per map, by
 * matching each map's string keys to fields.
 */
using System.Collections.Generic;
using MsgPack;
using System;

namespace QuavoTo {
	[Serializable]
	public class ManifestData {
		public int drama_id;
		public string url;
		public string hash;
		public string encryption_key;
		public string version;
		public int serial;

		public ManifestData() {
		}

		/// <summary>
		/// Keys that match none of the six names are ignored. A missing key leaves its field at the
		/// default: null for strings, 0 for integers.
		/// </summary>
		public static List<ManifestData> Unpack (MessagePackObject obj) {
			List<ManifestData> arrays = new List<ManifestData> ();
			foreach (MessagePackObject item in obj.AsList ()) {
				ManifestData manifestData = new ManifestData ();
				MessagePackObjectDictionary map = item.AsDictionary ();
				using (IEnumerator<KeyValuePair<MessagePackObject, MessagePackObject>> itemEnumerator = map.GetEnumerator ()) {
					while (itemEnumerator.MoveNext ()) {
						KeyValuePair<MessagePackObject, MessagePackObject> kv = itemEnumerator.Current;
						string key = kv.Key.AsString ();
						MessagePackObject value = kv.Value;
						if (string.Equals ("url", key)) {
							manifestData.url = value.AsString ();
						} else if (string.Equals ("hash", key)) {
							manifestData.hash = value.AsString ();
						} else if (string.Equals ("version", key)) {
							manifestData.version = value.AsString ();
						} else if (string.Equals ("key", key)) {
							// The wire key "key" is stored in encryption_key, so a field and its
							// map key do not always share a name.
							manifestData.encryption_key = value.AsString ();
						} else if (string.Equals ("serial", key)) {
							manifestData.serial = value.AsInt32 ();
						} else if (string.Equals ("drama_id", key)) {
							manifestData.drama_id = value.AsInt32 ();
						}
					}
				}
				// Every map adds an entry even when none of its keys matched, and an empty input
				// array returns an empty list.
				arrays.Add (manifestData);
			}
			return arrays;
		}
	}
}
