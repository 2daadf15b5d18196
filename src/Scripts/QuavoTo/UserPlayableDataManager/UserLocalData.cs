/*
 * Keeps device-local state: last login and review-popup times, whether a review was done, the
 * dev-server flag, the default name, the in-game flag, the last played drama and episode, and the
 * list of dramas to download without a Wi-Fi check. The class is serialisable by Unity and is
 * converted to and from JSON with LitJson. ToJson and FromJson catch every exception and report
 * failure by returning false, with an empty string or null as the output.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using LitJson;
using UnityEngine;

namespace QuavoTo
{

[Serializable]
public class UserLocalData
{
	[SerializeField]
	private double		lastLoginAt;			//最後のログイン時間
	public double LastLoginAt{ get { return lastLoginAt; } set { lastLoginAt = value; } }

	[SerializeField]
	private double		lastPopupReviewAt;		//直近でレビューをポップアップさせた日付
	public double LastPopupReviewAt{ get { return lastPopupReviewAt; } set { lastPopupReviewAt = value; } }

	[SerializeField]
	private bool		isReviewed;				//直近でレビューをしたか
	public bool IsReviewed{ get { return isReviewed; } set { isReviewed = value; } }

	[SerializeField]
	private bool		useDev;					//サーバーに開発サーバー使うか
	/// <summary>
	/// The getter is true only in a debug build, whatever value was stored; the setter stores the
	/// raw value.
	/// </summary>
	public bool UseDev{ get { return useDev && Debug.isDebugBuild; } set { useDev = value; } }

	[SerializeField]
	private string		defaultName;			//デフォルトの名前(起動時に決定)
	public string DefaultName{ get { return defaultName; } set { defaultName = value; } }

	[SerializeField]
	private bool inGameFlg;
	public bool InGame{ get { return inGameFlg; } set { inGameFlg = value; } }

	[SerializeField]
	private int		lastPlayedDramaId;
	public int LastPlayedDramaId { get { return lastPlayedDramaId; } set { lastPlayedDramaId = value; } }

	[SerializeField]
	private int		lastPlayedEpisodeId;
	public int LastPlayedEpisodeId { get { return lastPlayedEpisodeId; } set{ lastPlayedEpisodeId = value; } }

	[SerializeField]
	private List<int> downloadFirstList;						// リストにドラマIDを登録していたら Wi-Fi 接続時に確認しないでダウンロードする
	public List<int> DownloadFirstList { get { return downloadFirstList; } set { downloadFirstList = value; } }

	public UserLocalData(){
		downloadFirstList = new List<int>();
		inGameFlg = false;
		lastPlayedDramaId = 0;
		LastPlayedEpisodeId = 0;
		lastPopupReviewAt = 0.0;
		defaultName = string.Empty;
	}

	/// <summary>
	/// ダウンロードファーストリストに含まれているか
	/// </summary>
	/// <returns><c>true</c>, if download first was ised, <c>false</c> otherwise.</returns>
	/// <param name="dramaId">Drama identifier.</param>
	public bool IsDownloadFirst(int dramaId){
		// Linear scan over the list.
		return downloadFirstList.Any (v => v == dramaId);
	}
	
	/// <summary>
	/// ダウンロードファーストリストに追加する
	/// </summary>
	/// <param name="dramaId">Drama identifier.</param>
	/// <param name="flg">If set to <c>true</c> flg.</param>
	public void SetDownloadFirstFlg(int dramaId, bool flg){
		// An id is added only when it is absent and removed only when it is present, so this
		// method never adds a duplicate and asking for the current state changes nothing.
		if (IsDownloadFirst (dramaId) && !flg) {
			downloadFirstList.Remove(dramaId);
		} else if(!IsDownloadFirst(dramaId) && flg) {
			downloadFirstList.Add(dramaId);
		}
	}
	
	/// <summary>
	/// JSONへ変換
	/// </summary>
	/// <param name="json">一時JSON文字列出力用引数</param>
	public bool ToJson(out string json)
	{
		try {
			// These exporters are registered globally on every call, so they affect all later
			// LitJson exports: floats are written as doubles and decimals as strings.
			JsonMapper.RegisterExporter<float>((obj, writer) => writer.Write(Convert.ToDouble(obj)));
			JsonMapper.RegisterExporter<decimal>((obj, writer) => writer.Write(Convert.ToString(obj)));
			
			// JSONへ変換
			json = JsonMapper.ToJson(this);
			
			return true;
		}
		catch(System.Exception) {
			json = string.Empty;
			return false;
		}
	}
	
	/// <summary>
	/// JSONから変換
	/// </summary>
	/// <param name="json">変換したいJSON文字列</param>
	/// <param name="uld">出力先</param>
	public static bool FromJson(string json, out UserLocalData uld)
	{
		try {
			// JSON numbers parsed as double are converted to float for float members.
			JsonMapper.RegisterImporter<double, float>(Convert.ToSingle);
			JsonMapper.RegisterImporter<double, float>(Convert.ToSingle);
			
			// JSONから変換
			uld = JsonMapper.ToObject<UserLocalData>(json);
			
			return true;
		}
		catch(System.Exception) {
			uld = null;
			return false;
		}
	}
	
}
}
