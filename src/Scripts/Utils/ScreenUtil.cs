using UnityEngine;

namespace QuavoTo
{
    /// <summary>
    /// 画面サイズのユーティリティ
    /// </summary>
    public static class ScreenUtil
    {
        public static int width
        {
            get { return Screen.width; }
        }

        public static int height
        {
            get { return Screen.height; }
        }

        public static float aspect
        {
            get { return (float)width / height; }
        }
    }
}
