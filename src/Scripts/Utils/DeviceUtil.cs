using System;
using System.Globalization;
using UnityEngine;

namespace QuavoTo
{
    /// <summary>
    /// 端末情報のユーティリティ
    /// </summary>
    public static class DeviceUtil
    {
        private const string UUID_KEY = "uuid";
        private const string GUID_KEY = "guid";
        private const string REFERRER_KEY = "referrer";

        /// <summary>
        /// 端末ごとのID（初回に作って保存する）。OAuthのユーザー名
        /// </summary>
        public static string GetOrCreateUUID()
        {
            return GetOrCreate(UUID_KEY);
        }

        /// <summary>
        /// 端末ごとの秘密の値（初回に作って保存する）。OAuthのパスワード
        /// </summary>
        public static string GetOrCreateGUID()
        {
            return GetOrCreate(GUID_KEY);
        }

        private static string GetOrCreate(string key)
        {
            string value = PlayerPrefs.GetString(key);
            if (string.IsNullOrEmpty(value))
            {
                value = Guid.NewGuid().ToString();
                PlayerPrefs.SetString(key, value);
                PlayerPrefs.Save();
            }
            return value;
        }

        public static string GetAppVersion()
        {
            return Application.version;
        }

        public static string GetOSType()
        {
            return Application.platform == RuntimePlatform.IPhonePlayer ? "ios" : "android";
        }

        public static string GetLocalCountryCode()
        {
            return RegionInfo.CurrentRegion.TwoLetterISORegionName;
        }

        public static string GetDeviceName()
        {
            return SystemInfo.deviceModel;
        }

        /// <summary>
        /// インストール時の流入元（ネイティブ側が保存したもの。なければ空）
        /// </summary>
        public static string GetReferrer()
        {
            return PlayerPrefs.GetString(REFERRER_KEY);
        }

        /// <summary>
        /// UIのルートをセーフエリア（ノッチ等を除いた領域）に合わせる
        /// </summary>
        public static void ApplySafeArea(Transform t)
        {
            RectTransform rect = t as RectTransform;
            if (rect == null)
            {
                return;
            }

            Rect area = Screen.safeArea;
            rect.anchorMin = new Vector2(area.xMin / Screen.width, area.yMin / Screen.height);
            rect.anchorMax = new Vector2(area.xMax / Screen.width, area.yMax / Screen.height);
        }
    }
}
