using System;

namespace QuavoTo
{
    /// <summary>
    /// 時刻のユーティリティ
    /// </summary>
    public static class TimeUtil
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// UNIX時間（秒）
        /// </summary>
        public static double SecondsSinceEpoch
        {
            get { return (DateTime.UtcNow - Epoch).TotalSeconds; }
        }
    }
}
