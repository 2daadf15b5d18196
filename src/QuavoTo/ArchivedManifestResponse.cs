/*
 * Decodes the list under key "020007" with ManifestData.Unpack. Each entry is appended to the
 * ManifestList of the drama master data that its drama_id names, looked up through
 * MasterDataManager.
 */
using System;
using MsgPack;

namespace QuavoTo
{
	public class ArchivedManifestResponse : ApiResponse
	{
		public ArchivedManifestResponse ()
		{
		}

		public static void Unpack (MessagePackObject obj)
		{
			MessagePackObjectDictionary dict = obj.AsDictionary ();
			foreach (var entry in dict) {
				var key = entry.Key.AsString ();
				var value = entry.Value;
				if (string.Equals ("020007", key)) {
					var dataList = ManifestData.Unpack (value);
					foreach (var data in dataList) {
						DramaMasterData dramaMaster = SingletonMonoBehaviour<MasterDataManager>.Instance.GetDramaMasterData (data.drama_id);
						// Entries whose drama_id has no master data are skipped, so nothing is
						// stored for them.
						if (dramaMaster != null) {
							dramaMaster.ManifestList.Add (data);
						}
					}
				}
			}
		}
	}
}
