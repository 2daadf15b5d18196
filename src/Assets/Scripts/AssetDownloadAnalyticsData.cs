namespace QuavoTo
{
    /// <summary>
    /// 分析データ：チャプター開始時のアセットダウンロード時間
    /// </summary>
    public class AssetDownloadAnalyticsData
    {
        public int drama_id;
        public int episode_id;
        public int chapter_id;
        public int asset_num;
        public double ms;
    }
}
