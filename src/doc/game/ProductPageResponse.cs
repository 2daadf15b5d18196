/*
 * Builds a ProductPageResponse whose drama is unpacked from key "020001"; if that key is absent,
 * drama stays null.
 */
using System;
using MsgPack;
using QuavoTo;

namespace QuavoTo
{
	/// <summary>
	/// TOP画面取得レスポンス
	/// </summary>
	public class ProductPageResponse : ApiResponse
	{
		public DramaMasterData drama { get; set; }

		public static ProductPageResponse Unpack(MessagePackObject obj)
		{
			var result = new ProductPageResponse();

			MessagePackObjectDictionary dic = obj.AsDictionary();
			foreach (var pair in dic) {
				var paramName = pair.Key.AsString();
				var dataObj = pair.Value;
				if (paramName.Equals("020001")) {
					result.drama = DramaMasterData.Unpack(dataObj);
					continue;
				}
			}
			return result;
		}
	}
}
