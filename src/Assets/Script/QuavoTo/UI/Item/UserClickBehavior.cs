namespace QuavoTo
{
    /// <summary>
    /// 分析データ：ドラマのサムネイルをタップした
    /// </summary>
    public class UserClickBehavior
    {
        public int did;         // ドラマID
        public int eid;         // エピソードID
        public int thtype;      // サムネイル種別
        public string group;    // ドラマグループ名
        public int order;       // グループ内の位置
    }
}
