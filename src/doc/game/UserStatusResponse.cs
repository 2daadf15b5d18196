/*
 * Forwards the data under key "050001" to UserDataManager's user status handler and ignores every
 * other key.
 */
using System;
using MsgPack;
using QuavoTo;

namespace QuavoTo
{
    /// <summary>
    ///  ユーザステータスデータ取得
    /// </summary>
    public class UserStatusResponse : ApiResponse
    {
        /// <summary>
        /// パース
        /// </summary>
        /// <param name="obj">MessagePackObject</param>
        public static void Unpack(MessagePackObject obj)
        {
            MessagePackObjectDictionary dic = obj.AsDictionary();
            foreach (var pair in dic)
            {
                var paramName = pair.Key.AsString();
                var dataObj = pair.Value;
                if (paramName.Equals("050001"))
                {
					SingletonMonoBehaviour<UserDataManager>.Instance.ResponseUserStatusRequest(dataObj);
					continue;
				}
            }
        }
    }
}
