using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuavoTo
{
    /// <summary>
    /// DownloadManagerで使うWWWのラッパー
    /// file:// のURLは端末内のキャッシュを読む
    /// </summary>
    public class WWW2 : IDisposable
    {
        private readonly string m_url;
        private readonly byte[] m_postData;
        private readonly Dictionary<string, string> m_headers;

        public WWW2(string url) : this(url, null, null)
        {
        }

        public WWW2(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_url = url;
            m_postData = postData;
            m_headers = headers;
            Start();
        }

        /// <summary>
        /// 実際のリクエスト
        /// </summary>
        public WWW W3 { get; private set; }

        public bool Started { get; private set; }

        public bool isDone
        {
            get { return W3.isDone; }
        }

        public bool IsLocalFile
        {
            get { return m_url.StartsWith("file://", StringComparison.Ordinal); }
        }

        /// <summary>
        /// ダウンロードキューのキー
        /// </summary>
        public string Key
        {
            get { return m_url; }
        }

        public string UniqueName
        {
            get { return m_url; }
        }

        public void Start()
        {
            if (Started)
            {
                return;
            }
            Started = true;
            W3 = new WWW(m_url, m_postData, m_headers);
        }

        public void Dispose()
        {
            if (W3 != null)
            {
                W3.Dispose();
            }
        }
    }
}
