// Stand-in for Unity 4's UnityEngine (not the real engine): WWW, a web fetch running in the background from construction.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public sealed class WWW : IDisposable
    {
        private readonly string m_Url;
        private readonly object m_Lock = new object();
        private volatile bool m_IsDone;
        private string m_Error;
        private byte[] m_Bytes = new byte[0];
        private volatile HttpWebRequest m_Request;

        // Starts the GET at once on a background thread; isDone turns true when it ends either way.
        public WWW(string url)
        {
            m_Url = url;
            Thread worker = new Thread(Fetch);
            worker.IsBackground = true;
            worker.Name = "WWW " + url;
            worker.Start();
        }

        public bool isDone
        {
            get { return m_IsDone; }
        }

        // null on success; a message when the request failed or the answer was not 2xx.
        public string error
        {
            get
            {
                lock (m_Lock)
                {
                    return m_Error;
                }
            }
        }

        public byte[] bytes
        {
            get
            {
                lock (m_Lock)
                {
                    return m_Bytes;
                }
            }
        }

        // The body as UTF-8 ("" until done).
        public string text
        {
            get
            {
                byte[] data = bytes;
                if (!m_IsDone || data == null || data.Length == 0)
                {
                    return string.Empty;
                }
                string s = Encoding.UTF8.GetString(data);
                if (s.Length > 0 && s[0] == '\uFEFF')
                {
                    s = s.Substring(1);
                }
                return s;
            }
        }

        public void Dispose()
        {
            HttpWebRequest request = m_Request;
            if (request != null && !m_IsDone)
            {
                try
                {
                    request.Abort();
                }
                catch (Exception)
                {
                }
            }
        }

        // Like Uri.EscapeDataString over UTF-8, but a space becomes '+': "Fish & Chips" -> "Fish+%26+Chips".
        public static string EscapeURL(string s)
        {
            return EscapeURL(s, Encoding.UTF8);
        }

        public static string EscapeURL(string s, Encoding e)
        {
            if (s == null)
            {
                return null;
            }
            StringBuilder sb = new StringBuilder();
            foreach (byte b in e.GetBytes(s))
            {
                char c = (char)b;
                if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9')
                    || c == '-' || c == '_' || c == '.' || c == '~')
                {
                    sb.Append(c);
                }
                else if (c == ' ')
                {
                    sb.Append('+');
                }
                else
                {
                    sb.Append('%').Append(((int)b).ToString("X2"));
                }
            }
            return sb.ToString();
        }

        private void Fetch()
        {
            string error = null;
            byte[] body = new byte[0];
            try
            {
                Uri uri = new Uri(m_Url);
                IWebProxy proxy = WebRequest.DefaultWebProxy;
                bool viaProxy = proxy != null && !proxy.IsBypassed(uri);
                // An https URL that goes through a proxy is fetched here as plain http. Unity's
                // WWW keeps the request on https.
                if (viaProxy && uri.Scheme == Uri.UriSchemeHttps)
                {
                    // Through a proxy the request goes out as plain HTTP in absolute form
                    // (GET http://host/path); the proxy answers by host and path.
                    UriBuilder plain = new UriBuilder(uri);
                    plain.Scheme = Uri.UriSchemeHttp;
                    plain.Port = uri.IsDefaultPort ? -1 : uri.Port;
                    uri = plain.Uri;
                }
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                request.Method = "GET";
                request.Proxy = viaProxy ? proxy : null;
                request.Timeout = 30000;
                request.ReadWriteTimeout = 30000;
                request.AllowAutoRedirect = true;
                m_Request = request;
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    body = ReadAll(response);
                    int code = (int)response.StatusCode;
                    if (code < 200 || code > 299)
                    {
                        error = code + " " + response.StatusDescription;
                    }
                }
            }
            catch (WebException ex)
            {
                HttpWebResponse response = ex.Response as HttpWebResponse;
                if (response != null)
                {
                    using (response)
                    {
                        try
                        {
                            body = ReadAll(response);
                        }
                        catch (Exception)
                        {
                            body = new byte[0];
                        }
                        error = (int)response.StatusCode + " " + response.StatusDescription;
                    }
                }
                else
                {
                    error = ex.Message;
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            if (error != null && error.Length == 0)
            {
                error = "Request failed";
            }
            lock (m_Lock)
            {
                m_Bytes = body;
                m_Error = error;
            }
            m_IsDone = true;
        }

        private static byte[] ReadAll(HttpWebResponse response)
        {
            using (Stream stream = response.GetResponseStream())
            using (MemoryStream buffer = new MemoryStream())
            {
                if (stream != null)
                {
                    stream.CopyTo(buffer);
                }
                return buffer.ToArray();
            }
        }
    }
}
