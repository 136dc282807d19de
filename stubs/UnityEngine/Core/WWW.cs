// Stand-in for UnityEngine.WWW and WWWForm: real HTTP through HttpClient; a coroutine that yields a WWW waits
// until it is done.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        private readonly StringBuilder m_data = new StringBuilder();

        public void AddField(string fieldName, string value)
        {
            if (m_data.Length > 0)
            {
                m_data.Append('&');
            }
            m_data.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value ?? string.Empty));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }

        public Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> result = new Dictionary<string, string>();
                result["Content-Type"] = "application/x-www-form-urlencoded";
                return result;
            }
        }

        public byte[] data
        {
            get { return Encoding.UTF8.GetBytes(m_data.ToString()); }
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient s_client = new HttpClient();
        private readonly string m_url;
        private readonly Task m_task;
        private byte[] m_bytes = new byte[0];
        private string m_error;
        private Dictionary<string, string> m_responseHeaders = new Dictionary<string, string>();

        public WWW(string url) : this(url, null, null)
        {
        }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
        {
        }

        public WWW(string url, byte[] postData) : this(url, postData, null)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_url = url;
            m_task = Send(postData, headers);
        }

        private async Task Send(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                HttpRequestMessage request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, m_url);
                if (postData != null)
                {
                    request.Content = new ByteArrayContent(postData);
                }
                if (headers != null)
                {
                    foreach (KeyValuePair<string, string> header in headers)
                    {
                        if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
                        {
                            request.Content.Headers.Remove(header.Key);
                            request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        }
                    }
                }
                using (HttpResponseMessage response = await s_client.SendAsync(request).ConfigureAwait(false))
                {
                    Dictionary<string, string> responseHeaders = new Dictionary<string, string>();
                    responseHeaders["STATUS"] = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
                    // Reads only response.Headers, so content headers such as Content-Type and
                    // Content-Length never reach responseHeaders, whereas Unity lists them there
                    // too.
                    foreach (KeyValuePair<string, IEnumerable<string>> header in response.Headers)
                    {
                        responseHeaders[header.Key.ToUpperInvariant()] = string.Join(",", header.Value);
                    }
                    m_bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    m_responseHeaders = responseHeaders;
                    if (!response.IsSuccessStatusCode)
                    {
                        m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                m_error = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
        }

        public override bool keepWaiting { get { return !isDone; } }
        public bool isDone { get { return m_task.IsCompleted; } }
        public string url { get { return m_url; } }
        public string error { get { return isDone ? m_error : null; } }
        public byte[] bytes { get { return isDone ? m_bytes : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public Dictionary<string, string> responseHeaders { get { return m_responseHeaders; } }

        // No image decoder here: an answer with bytes gives a blank placeholder texture.
        public Texture2D texture
        {
            get { return isDone && m_error == null && m_bytes.Length > 0 ? new Texture2D(2, 2) : null; }
        }

        /// <summary>
        /// Leaves tex unchanged, whereas Unity fills it with the downloaded image.
        /// </summary>
        public void LoadImageIntoTexture(Texture2D tex)
        {
        }

        /// <summary>
        /// Does nothing, so a request still in flight keeps running, whereas Unity's Dispose aborts
        /// the download.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
