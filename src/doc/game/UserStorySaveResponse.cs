/*
 * Walks the entries of the response map, converting each key to a string, and stores nothing.
 */
using MsgPack;
using QuavoTo;

namespace QuavoTo
{
	/// <summary>
	/// ユーザセーブデータ取得
	/// </summary>
	public class UserStorySaveResponse : ApiResponse
	{
		public static void Unpack(MessagePackObject obj)
		{
			MessagePackObjectDictionary dic = obj.AsDictionary();
			foreach (var pair in dic)
			{
				var paramName = pair.Key.AsString();
				var dataObj = pair.Value;
			}
		}
	}
}
