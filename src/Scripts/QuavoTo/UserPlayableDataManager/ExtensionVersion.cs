namespace QuavoTo
{
	/// <summary>
	/// セーブデータ形式のバージョン
	/// </summary>
	public enum ExtensionVersion
	{
		SAVEDATA_4 = 4,
	}
}
