// Stand-in for the Unity engine's network layer: real HTTP through one HttpClient, with the host map of the GAME_HOSTS setting; nothing else is contacted.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;

namespace UnityEngine.Networking
{
    // The result of one request.
    internal sealed class WebResponse
    {
        internal long m_Code;
        internal byte[] m_Body = new byte[0];
        internal string m_Error;            // null on success, also set for HTTP errors (status >= 400)
        internal bool m_NetworkError;       // no answer at all (unmapped host, refused, timeout)
        internal Dictionary<string, string> m_Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        internal static WebResponse NetworkFailure(string message)
        {
            WebResponse r = new WebResponse();
            r.m_NetworkError = true;
            r.m_Error = message;
            return r;
        }
    }

    internal static class WebTransport
    {
        // GAME_HOSTS: "host1=PORT,host2=PORT" or "*=PORT" (any host). Each named host is served by
        // http://127.0.0.1:PORT; URLs already on 127.0.0.1 or localhost are used as they are.
        internal const string HostsVariable = "GAME_HOSTS";

        private static readonly HttpClient s_Client = new HttpClient(new SocketsHttpHandler
        {
            UseProxy = false,
            AllowAutoRedirect = false,
        })
        {
            Timeout = TimeSpan.FromSeconds(30),
        };

        // The URL to contact for a URL the game names, or null when the host is not mapped.
        internal static Uri Resolve(string url)
        {
            Uri uri;
            if (string.IsNullOrEmpty(url) || !Uri.TryCreate(url, UriKind.Absolute, out uri)) return null;
            if (uri.Scheme != "http" && uri.Scheme != "https") return null;
            if (uri.Host == "127.0.0.1" || uri.Host == "localhost") return uri;

            string map = Environment.GetEnvironmentVariable(HostsVariable) ?? "";
            int port = -1;
            foreach (string entry in map.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = entry.IndexOf('=');
                if (eq <= 0) continue;
                string host = entry.Substring(0, eq).Trim();
                int p;
                if (!int.TryParse(entry.Substring(eq + 1).Trim(), out p)) continue;
                if (string.Equals(host, uri.Host, StringComparison.OrdinalIgnoreCase)) { port = p; break; }
                if (host == "*" && port < 0) port = p;
            }
            if (port < 0) return null;

            UriBuilder b = new UriBuilder(uri);
            b.Scheme = "http";
            b.Host = "127.0.0.1";
            b.Port = port;
            return b.Uri;
        }

        // One request, completed before it returns (the stand-in's requests finish within the
        // frame that sends them, so the frames a test steps are the same on every run).
        internal static WebResponse Send(string method, string url, byte[] body, string contentType)
        {
            if (url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                return ReadFile(url);

            Uri target = Resolve(url);
            if (target == null)
                return WebResponse.NetworkFailure("Cannot resolve destination host");

            try
            {
                using (HttpRequestMessage req = new HttpRequestMessage(new HttpMethod(method), target))
                {
                    if (body != null)
                    {
                        req.Content = new ByteArrayContent(body);
                        req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "application/octet-stream");
                    }
                    using (HttpResponseMessage res = s_Client.Send(req))
                    {
                        WebResponse r = new WebResponse();
                        r.m_Code = (long)res.StatusCode;
                        foreach (KeyValuePair<string, IEnumerable<string>> h in res.Headers)
                            r.m_Headers[h.Key] = string.Join(", ", h.Value);
                        foreach (KeyValuePair<string, IEnumerable<string>> h in res.Content.Headers)
                            r.m_Headers[h.Key] = string.Join(", ", h.Value);
                        using (MemoryStream ms = new MemoryStream())
                        {
                            res.Content.ReadAsStream().CopyTo(ms);
                            r.m_Body = ms.ToArray();
                        }
                        if (r.m_Code >= 400)
                            r.m_Error = "HTTP/1.1 " + r.m_Code + " " + res.ReasonPhrase;
                        return r;
                    }
                }
            }
            catch (Exception e)
            {
                return WebResponse.NetworkFailure(e is System.Threading.Tasks.TaskCanceledException ? "Request timeout" : "Cannot connect to destination host");
            }
        }

        private static WebResponse ReadFile(string url)
        {
            string path;
            try { path = new Uri(url).LocalPath; }
            catch (UriFormatException) { path = url.Substring("file://".Length); }
            if (!File.Exists(path)) return WebResponse.NetworkFailure("Cannot connect to destination host");
            WebResponse r = new WebResponse();
            r.m_Body = File.ReadAllBytes(path);
            r.m_Code = 0;
            r.m_Headers["Content-Length"] = r.m_Body.Length.ToString();
            return r;
        }
    }
}
