// Stand-in for the Unity engine (UnityEngine.WWW): a legacy web request over WebTransport, yielded as a nested routine until done.
using System;
using System.Collections;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : IEnumerator, IDisposable
    {
        private readonly string m_Url;
        private readonly WebResponse m_Response;

        public WWW(string url)
        {
            m_Url = url;
            m_Response = WebTransport.Send("GET", url, null, null);
        }

        // A POST of the raw bytes, as Unity's (form content type).
        public WWW(string url, byte[] postData)
        {
            m_Url = url;
            m_Response = postData == null
                ? WebTransport.Send("GET", url, null, null)
                : WebTransport.Send("POST", url, postData, "application/x-www-form-urlencoded");
        }

        public string url { get { return m_Url; } }

        // The request finishes when it is made (see WebTransport.Send).
        public bool isDone { get { return true; } }

        // As Unity's WWW: "404 Not Found" for an HTTP error (UnityWebRequest's has "HTTP/1.1 " before).
        public string error
        {
            get
            {
                string e = m_Response.m_Error;
                return e != null && e.StartsWith("HTTP/1.1 ", StringComparison.Ordinal) ? e.Substring(9) : e;
            }
        }

        public byte[] bytes { get { return m_Response.m_Error == null ? m_Response.m_Body : new byte[0]; } }

        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        // A new texture of the downloaded image's size each time (null while there is an error).
        public Texture2D texture
        {
            get
            {
                if (m_Response.m_Error != null) return null;
                Texture2D t = new Texture2D(2, 2);
                LoadImageIntoTexture(t);
                return t;
            }
        }

        public void LoadImageIntoTexture(Texture2D texture)
        {
            if (texture == null || m_Response.m_Error != null) return;
            // Unity leaves an 8x8 placeholder when the data is no PNG or JPEG.
            if (!texture.LoadImage(m_Response.m_Body)) texture.Reinitialize(8, 8);
        }

        public void Dispose() { }

        // Yielded in a coroutine: runs until done.
        object IEnumerator.Current { get { return null; } }
        bool IEnumerator.MoveNext() { return !isDone; }
        void IEnumerator.Reset() { }
    }
}
