namespace QuavoTo
{
    /// <summary>
    /// 通信先の定義
    /// </summary>
    public static class NetworkDefine
    {
        private const string ASSET_URL = "https://cdn.dramaapp.example/";

        /// <summary>
        /// アイコン・サムネイル等の配信元
        /// </summary>
        public static string GetAssetURL()
        {
            return ASSET_URL;
        }
    }
}
