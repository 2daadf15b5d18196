namespace QuavoTo
{
    /// <summary>
    /// 分析データ：レビューの星の数
    /// </summary>
    public class ReviewAnalyticsData
    {
        public int star;
    }
}
