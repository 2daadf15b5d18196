using System;
using System.Collections.Generic;
using System.IO;

namespace QuavoTo
{
	/// <summary>
	/// 未送信の分析データ（1件ずつJSON文字列）
	/// </summary>
	public class AnalyticsData
	{
		// Version
		const int V = 1;

		public List<string> list = new List<string>();

		public void Write(BinaryWriter writer)
		{
			writer.Write(V);
			writer.Write(list.Count);
			foreach (string item in list)
			{
				writer.Write(item);
			}
		}

		public void Read(BinaryReader reader)
		{
			var version = reader.ReadInt32();
			if (version != V)
			{
				throw new Exception("unkown version");
			}

			list.Clear();
			var num = reader.ReadInt32();
			for (int i = 0; i < num; i++)
			{
				list.Add(reader.ReadString());
			}
		}

		/// <summary>
		/// JSON配列へ変換
		/// </summary>
		public bool ToJson(out string json)
		{
			return ToJson(list.Count, out json);
		}

		/// <summary>
		/// 先頭からcount件をJSON配列へ変換
		/// </summary>
		public bool ToJson(int count, out string json)
		{
			json = "[" + string.Join(",", list.GetRange(0, Math.Min(count, list.Count))) + "]";
			return true;
		}
	}
}
