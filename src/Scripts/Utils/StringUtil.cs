namespace QuavoTo
{
    /// <summary>
    /// 文字列のユーティリティ
    /// </summary>
    public static class StringUtil
    {
        private const int NICKNAME_MAX_LENGTH = 12;

        /// <summary>
        /// ニックネームとして使えるか（空白だけでない、長すぎない、制御文字やテキストのタグ記号を含まない）
        /// </summary>
        public static bool NickNameValidate(string name)
        {
            if (string.IsNullOrEmpty(name) || name.Trim().Length == 0 || name.Length > NICKNAME_MAX_LENGTH)
            {
                return false;
            }
            foreach (char c in name)
            {
                if (char.IsControl(c) || c == '<' || c == '>' || c == '[' || c == ']')
                {
                    return false;
                }
            }
            return true;
        }
    }
}
