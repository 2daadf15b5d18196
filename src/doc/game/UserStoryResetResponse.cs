/*
 * Walks the entries of the response map, converting each key to a string, but applies none of the
 * values.
 */
using MsgPack;
using QuavoTo;

namespace QuavoTo
{
	/// <summary>
	/// ユーザーストーリーリセット取得
	/// </summary>
	public class UserStoryResetResponse : ApiResponse
	{
		/// <summary>
		/// パース
		/// </summary>
		/// <param name="obj">MessagePackObject</param>
		public static void Unpack(MessagePackObject obj)
		{
			MessagePackObjectDictionary dic = obj.AsDictionary();
			foreach (var pair in dic) {
				var paramName = pair.Key.AsString();
				var dataObj = pair.Value;
				// 項目が多くて＆ローカルのストーリーデータを見にいきたいためスルー
			}
		}
	}
}
