// Stand-in for UnityEngine.WWW and WWWForm: real HTTP with HttpClient on a background task, sent to QUAVOTO_SERVER (never to the code's own hosts); done on a frame boundary.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWWForm
    {
        private readonly StringBuilder m_Body = new StringBuilder();

        public void AddField(string fieldName, string value)
        {
            if (m_Body.Length > 0) m_Body.Append('&');
            m_Body.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value ?? ""));
        }

        public byte[] data { get { return Encoding.UTF8.GetBytes(m_Body.ToString()); } }
    }

    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(30) };
        private readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        private readonly Task m_Task;
        private byte[] m_Bytes = new byte[0];
        private string m_Error;
        private Dictionary<string, string> m_Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private bool m_Published;
        private int m_Polls;

        public WWW(string url) : this(url, (byte[])null, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            var sent = new Dictionary<string, string>(headers ?? new Dictionary<string, string>());
            Host.Track(this);
            m_Task = Task.Run(() => Send(url, postData, sent));
        }

        /// <summary>True once the request has ended and a frame boundary has passed (see Host.Frame); a loop that only polls waits for the end itself.</summary>
        public bool isDone
        {
            get
            {
                if (!m_Published && ++m_Polls > 100000 && m_Task.Wait(30000)) Publish();
                return m_Published;
            }
        }

        public override bool keepWaiting { get { return !isDone; } }
        public float progress { get { return m_Published ? 1f : 0f; } }
        public string error { get { return m_Published ? m_Error : null; } }
        public byte[] bytes { get { return m_Published ? m_Bytes : new byte[0]; } }
        public Dictionary<string, string> responseHeaders { get { return m_Published ? m_Headers : new Dictionary<string, string>(); } }

        public string text
        {
            get
            {
                byte[] b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }

        internal bool Wait(int milliseconds)
        {
            try { return m_Task.Wait(milliseconds); } catch (AggregateException) { return true; }
        }

        internal void Publish()
        {
            m_Published = true;
            Host.Untrack(this);
        }

        public void Dispose()
        {
            m_Cancel.Cancel();
            Host.Untrack(this);
        }

        /// <summary>With QUAVOTO_SERVER its scheme, host and port replace the URL's; without it only local files can be read.</summary>
        private async Task Send(string address, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                var uri = new Uri(address);
                if (uri.IsFile)
                {
                    m_Bytes = File.ReadAllBytes(uri.LocalPath);
                    return;
                }
                if (Host.s_Server == null)
                {
                    m_Error = "Cannot resolve destination host";
                    return;
                }
                var target = new Uri(Host.s_Server + uri.PathAndQuery);
                var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, target);
                string contentType = "application/x-www-form-urlencoded";
                foreach (var h in headers)
                {
                    if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
                    else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                if (postData != null)
                {
                    request.Content = new ByteArrayContent(postData);
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                }
                using (HttpResponseMessage response = await s_Client.SendAsync(request, m_Cancel.Token))
                {
                    var found = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    found["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
                    foreach (var h in response.Headers) found[h.Key] = string.Join(", ", h.Value);
                    foreach (var h in response.Content.Headers) found[h.Key] = string.Join(", ", h.Value);
                    m_Headers = found;
                    m_Bytes = await response.Content.ReadAsByteArrayAsync();
                    if ((int)response.StatusCode >= 400) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                m_Error = e is TaskCanceledException ? "Request timeout" : e.Message;
            }
        }
    }
}
