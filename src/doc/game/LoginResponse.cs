/*
 * Handles the combined login response by forwarding each known key's data to the master-data or
 * user-data singleton and ignoring other keys. After every key has been dispatched, it starts a
 * banner texture download for each entry in the master data's recommended drama list.
 */
using System;
using MsgPack;
using QuavoTo;

namespace QuavoTo
{
	/// <summary>
	/// ログインレスポンス（統合版）
	///   * マスター取得リクエスト
	///   * ログインボーナス取得リクエスト
	///   * ユーザステータス取得リクエスト
	/// </summary>
	public class LoginResponse : ApiResponse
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
				// This one key feeds two handlers: the recommended drama list and the login bonus.
				if (paramName.Equals("010001")) {
					SingletonMonoBehaviour<MasterDataManager>.Instance.ResponseRecommendDramaList(dataObj);
					SingletonMonoBehaviour<UserDataManager>.Instance.ResponseLoginBonus(dataObj);
					continue;
				}
				else if (paramName.Equals("020004")) {
					SingletonMonoBehaviour<MasterDataManager>.Instance.ResponseDramaList(dataObj);
					continue;
				}
				else if (paramName.Equals("050001")) {
					SingletonMonoBehaviour<UserDataManager>.Instance.ResponseUserStatusRequest(dataObj);
					continue;
				}
				else if (paramName.Equals("070001")) {
					SingletonMonoBehaviour<MasterDataManager>.Instance.ResponseLanguageList(dataObj);
					continue;
				}
			}

			// 画像取得
			if (SingletonMonoBehaviour<MasterDataManager>.Instance.RecommendDramaList.Count > 0) {
                // This runs after the loop, so it sees whatever ResponseRecommendDramaList stored;
                // each DramaId must resolve in the master data, because drama is used without a
                // null check.
                foreach (var recommend in SingletonMonoBehaviour<MasterDataManager>.Instance.RecommendDramaList)
                {
					// ドラマインフォ
					var drama = SingletonMonoBehaviour<MasterDataManager>.Instance.GetDramaMasterData(recommend.DramaId);
					var uri = drama.GetUrl(DramaMasterData.ImageType.DramaBanner);
					var headers = new System.Collections.Generic.Dictionary<string, object>();
					SingletonMonoBehaviour<DownloadManager>.Instance.DownloadTexture(uri, headers, null, null, null);
				}
            }
		}
	}
}
