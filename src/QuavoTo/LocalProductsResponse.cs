/*
 * Takes the array under "080001" and unpacks each entry as LocalProductMasterData. Each product is
 * recorded by its ID in two singletons: the master data goes into MasterDataManager and the
 * remaining count into UserDataManager.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MsgPack;


namespace QuavoTo
{
	public class LocalProductsResponse : ApiResponse
	{
		public LocalProductsResponse ()
		{
		}
		public static void Unpack (MessagePackObject obj)
		{
			KeyValuePair<MessagePackObject, MessagePackObject> kvp = obj.AsDictionary ()
				.FirstOrDefault (D => D.Key == "080001");

			IList<MessagePackObject> list = kvp.Value.AsList ();

			list.ToList ()
				.ForEach (ob => {
					LocalProductMasterData data = LocalProductMasterData.Unpack (ob);
					// The remaining count comes from the entry's ninth element (index 8), read as
					// an int, apart from the master data unpack.
					int remainingCount = ob.AsList () [8].AsInt32 ();
					SingletonMonoBehaviour<UserDataManager>.Instance.LocalProducts [data.ID] = remainingCount;
					SingletonMonoBehaviour<MasterDataManager>.Instance.LocalProducts [data.ID] = data;
				});
		}
	}
}
