using MsgPack;

namespace QuavoTo
{
	/// <summary>
	/// 分析データを貯めておき、次のAPI通信（011002）に載せて送る
	/// </summary>
	public static class AnalyticsHelper
	{
		private const string API_ID = "011002";
		private const int MAX_DATA_NUM = 500;

		private static bool m_active = true;

		// 送信中のデータ件数（先頭から）
		private static int m_syncCount;

		private static UserDataManager Manager
		{
			get { return SingletonMonoBehaviour<UserDataManager>.Instance; }
		}

		/// <summary>
		/// サーバーから止められた（X-analytics: 0）
		/// </summary>
		public static void Deactivate()
		{
			m_active = false;
		}

		/// <summary>
		/// データを積む。saveがtrueならすぐにファイルへ書く
		/// </summary>
		public static void PushData(object data, bool save = true)
		{
			if (!m_active || data == null)
			{
				return;
			}

			AnalyticsData analytics = Manager.Analytics;
			analytics.list.Add("{\"type\":\"" + data.GetType().Name + "\",\"at\":" + (long)TimeUtil.SecondsSinceEpoch + ",\"data\":" + JsonHelper.ToJson(data) + "}");
			if (!ValidateSize(analytics))
			{
				// 送信中でない一番古いデータを捨てる
				analytics.list.RemoveAt(m_syncCount);
			}

			if (save)
			{
				Manager.SaveAnalyticsData();
			}
		}

		/// <summary>
		/// 送れるデータがあるか
		/// </summary>
		public static bool IsPickable()
		{
			return m_active && !Manager.IsAnalyticsSyncing && Manager.Analytics.list.Count > 0;
		}

		public static void SyncStart()
		{
			Manager.IsAnalyticsSyncing = true;
			m_syncCount = Manager.Analytics.list.Count;
		}

		/// <summary>
		/// 送信するデータのJSON
		/// </summary>
		public static string PickData()
		{
			string json;
			Manager.Analytics.ToJson(m_syncCount, out json);
			return json;
		}

		/// <summary>
		/// 送信結果。サーバーが拒否（false）しなければ送った分を消す
		/// </summary>
		public static void Unpack(MessagePackObject response)
		{
			foreach (var kv in response.AsDictionary())
			{
				if (string.Equals(API_ID, kv.Key.AsString()) && kv.Value == false)
				{
					return;
				}
			}

			AnalyticsData analytics = Manager.Analytics;
			analytics.list.RemoveRange(0, System.Math.Min(m_syncCount, analytics.list.Count));
			Manager.SaveAnalyticsData();
		}

		public static void SyncEnd()
		{
			Manager.IsAnalyticsSyncing = false;
			m_syncCount = 0;
		}

		/// <summary>
		/// 保存できる件数を超えていないか
		/// </summary>
		public static bool ValidateSize(AnalyticsData data)
		{
			return data.list.Count <= MAX_DATA_NUM;
		}
	}
}
