// Stand-in for the Unity engine (UnityEngine.Networking.UnityWebRequest and its handlers): real HTTP via WebTransport, asset bundles cached as Unity does.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal byte[] m_Data;

        public byte[] data { get { return m_Data; } }
        public string text { get { return m_Data == null ? null : Encoding.UTF8.GetString(m_Data); } }

        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        internal string m_BundleName;
        internal Hash128 m_Hash;
        internal AssetBundle m_Bundle;
        internal bool m_Built;

        /// <summary>
        /// The crc is ignored, while Unity checks a nonzero crc against the downloaded bundle and
        /// fails the request on a mismatch.
        /// </summary>
        public DownloadHandlerAssetBundle(string url, Hash128 hash, uint crc)
        {
            m_BundleName = Caching.BundleName(url);
            m_Hash = hash;
        }

        // The bundle the request brought (the same object on every call); null when it failed.
        public AssetBundle assetBundle
        {
            get
            {
                if (!m_Built && m_Data != null)
                {
                    m_Built = true;
                    m_Bundle = AssetBundle.FromBytes(m_Data, m_BundleName);
                }
                return m_Bundle;
            }
        }

        public static AssetBundle GetContent(UnityWebRequest www)
        {
            if (www == null) return null;
            DownloadHandlerAssetBundle h = www.downloadHandler as DownloadHandlerAssetBundle;
            if (h == null || www.isNetworkError || www.isHttpError) return null;
            return h.assetBundle;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequest m_Request;

        public UnityWebRequest webRequest { get { return m_Request; } }

        protected internal override bool IsCompleted() { return m_Request.isDone; }
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbHEAD = "HEAD";

        private WebResponse m_Response;
        private bool m_Aborted;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }

        public static UnityWebRequest Get(string uri)
        {
            UnityWebRequest r = new UnityWebRequest(uri, kHttpVerbGET);
            r.downloadHandler = new DownloadHandlerBuffer();
            return r;
        }

        public static UnityWebRequest Head(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbHEAD);
        }

        public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc)
        {
            UnityWebRequest r = new UnityWebRequest(uri, kHttpVerbGET);
            r.downloadHandler = new DownloadHandlerAssetBundle(uri, hash, crc);
            return r;
        }

        // The request runs to its end here (see WebTransport.Send).
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            UnityWebRequestAsyncOperation op = new UnityWebRequestAsyncOperation();
            op.m_Request = this;
            // A request already sent or aborted just gets a new operation here, while Unity throws
            // InvalidOperationException when a request is sent twice.
            if (m_Response != null || m_Aborted) return op;

            DownloadHandlerAssetBundle bundle = downloadHandler as DownloadHandlerAssetBundle;
            if (bundle != null && Caching.IsVersionCached(bundle.m_BundleName, bundle.m_Hash))
            {
                // A cached version is read from the cache, with no HTTP.
                m_Response = new WebResponse();
                m_Response.m_Code = 200;
                m_Response.m_Body = File.ReadAllBytes(Caching.CachePath(bundle.m_BundleName, bundle.m_Hash));
            }
            else
            {
                m_Response = WebTransport.Send(method, url, null, null);
                if (bundle != null && m_Response.m_Error == null)
                    Caching.Store(bundle.m_BundleName, bundle.m_Hash, m_Response.m_Body);
            }
            // The body is dropped on any error, HTTP errors included, while Unity keeps an error
            // response's body in the download handler.
            if (downloadHandler != null && m_Response.m_Error == null) downloadHandler.m_Data = m_Response.m_Body;
            return op;
        }

        public bool isDone { get { return m_Response != null || m_Aborted; } }
        public bool isNetworkError { get { return m_Aborted || (m_Response != null && m_Response.m_NetworkError); } }
        public bool isHttpError { get { return m_Response != null && !m_Response.m_NetworkError && m_Response.m_Code >= 400; } }
        public long responseCode { get { return m_Response == null ? 0 : m_Response.m_Code; } }

        public string error
        {
            get
            {
                if (m_Aborted) return "Request aborted";
                return m_Response == null ? null : m_Response.m_Error;
            }
        }

        public float downloadProgress { get { return isDone ? 1f : (m_Response == null ? -1f : 0f); } }

        public string GetResponseHeader(string name)
        {
            string v;
            return m_Response != null && m_Response.m_Headers.TryGetValue(name, out v) ? v : null;
        }

        public void Abort()
        {
            if (m_Response == null) m_Aborted = true;
        }

        public void Dispose()
        {
            if (downloadHandler != null) downloadHandler.Dispose();
        }
    }
}
