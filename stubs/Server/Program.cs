// Stand-in for the servers the game calls (asset bundle server, game server save.php/main.php, media portal), on 127.0.0.1 only.
//
//   dotnet run --project stubs/Server -- <port> [servedDir] [storeDir]
//
// servedDir (default: the Assets/ServerData folder found walking up from the working folder):
// GET answers a file's bytes by URL path, HEAD its Content-Length; a missing file is 404.
// api/getcontent answers only the catalogue items whose contentType the query's contentType lists.
// Any path ending in save.php or main.php: the request is stored in storeDir (default:
// ./server-store) as <n>-<save|main>.body (the body) and <n>-<save|main>.query (method, path and
// query), and the answer is computed from the request:
// - main.php (DRAVATRO.ServerRequestManager): body "request=" + JSON, or, with ?binary=N, N bytes of
//   attachments then the JSON. JSON {"action","device_id","data"[,"objs"]}. Answer
//   {"result":1,"data":{"action":<action>,"device_id":<device_id>}} when it parses with an action,
//   else {"result":-1,"data":{"error_id":64,"error_info":...}}. With ?binary=N the answer is in the
//   binary framing (4-byte big-endian JSON length, then the JSON); without, plain JSON text.
// - save.php (DRAVATRO.SaveGameManager): ?binary=N, N bytes of save files back to back, then JSON
//   {"action":"save","data":{"id","flag","version","objs":[{"name","slen"}]}}. The files are also
//   written to storeDir/saves/<id>/<name>. Answer {"result":1,"data":{"id":<id>,"files":<count>}},
//   or result -1 when the body does not split as its JSON says.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

internal static class Program
{
    private static string s_Served;
    private static string s_Store;
    private static int s_Sequence;
    private static readonly object s_StoreLock = new object();

    private static int Main(string[] args)
    {
        int port;
        if (args.Length < 1 || !int.TryParse(args[0], out port))
        {
            Console.Error.WriteLine("usage: Server <port> [servedDir] [storeDir]");
            return 2;
        }
        s_Served = Path.GetFullPath(args.Length > 1 ? args[1] : FindServerData());
        s_Store = Path.GetFullPath(args.Length > 2 ? args[2] : "server-store");
        Directory.CreateDirectory(s_Store);
        s_Sequence = Directory.GetFiles(s_Store, "*.body").Length;

        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Console.WriteLine("serving " + s_Served + " on http://127.0.0.1:" + port + "/, storing in " + s_Store);
        Console.Out.Flush();

        while (listener.IsListening)
        {
            HttpListenerContext ctx;
            try { ctx = listener.GetContext(); }
            catch (HttpListenerException) { break; }
            ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
        }
        return 0;
    }

    private static string FindServerData()
    {
        for (DirectoryInfo d = new DirectoryInfo(Directory.GetCurrentDirectory()); d != null; d = d.Parent)
        {
            string p = Path.Combine(d.FullName, "Assets", "ServerData");
            if (Directory.Exists(p)) return p;
        }
        return Path.Combine(Directory.GetCurrentDirectory(), "Assets", "ServerData");
    }

    private static void Handle(HttpListenerContext ctx)
    {
        HttpListenerRequest req = ctx.Request;
        HttpListenerResponse res = ctx.Response;
        try
        {
            string path = Uri.UnescapeDataString(req.Url.AbsolutePath);
            byte[] answer;
            int status = 200;
            string type = "application/octet-stream";

            if (path.EndsWith("main.php", StringComparison.Ordinal) || path.EndsWith("save.php", StringComparison.Ordinal))
            {
                byte[] body = ReadAll(req.InputStream);
                bool isSave = path.EndsWith("save.php", StringComparison.Ordinal);
                int binary = BinaryLength(req.Url.Query);
                string stored = Store(isSave ? "save" : "main", req.HttpMethod, req.Url.PathAndQuery, body);
                answer = isSave ? AnswerSave(body, binary) : AnswerMain(body, binary);
                type = isSave || binary < 0 ? "application/json" : "application/octet-stream";
                Console.WriteLine(req.HttpMethod + " " + req.Url.PathAndQuery + " -> stored " + stored);
            }
            else
            {
                string file = Path.GetFullPath(Path.Combine(s_Served, path.TrimStart('/')));
                bool inside = file.StartsWith(s_Served.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.Ordinal);
                if (inside && File.Exists(file) && (req.HttpMethod == "GET" || req.HttpMethod == "HEAD"))
                {
                    answer = File.ReadAllBytes(file);
                    type = ContentType(file);
                    if (path.EndsWith("api/getcontent", StringComparison.Ordinal))
                        answer = AnswerContent(answer, req.QueryString["contentType"]);
                }
                else
                {
                    status = inside && File.Exists(file) ? 405 : 404;
                    answer = Encoding.UTF8.GetBytes(status == 404 ? "not found" : "method not allowed");
                    type = "text/plain";
                }
            }

            res.StatusCode = status;
            res.ContentType = type;
            res.ContentLength64 = answer.Length;
            if (req.HttpMethod != "HEAD") res.OutputStream.Write(answer, 0, answer.Length);
        }
        catch (Exception e)
        {
            Console.Error.WriteLine(e.Message);
            try { res.StatusCode = 500; } catch (InvalidOperationException) { }
        }
        finally
        {
            try { res.Close(); } catch (Exception) { }
        }
    }

    private static byte[] ReadAll(Stream s)
    {
        using (MemoryStream ms = new MemoryStream())
        {
            s.CopyTo(ms);
            return ms.ToArray();
        }
    }

    private static string ContentType(string file)
    {
        switch (Path.GetExtension(file).ToLowerInvariant())
        {
            case ".json": return "application/json";
            case ".png": return "image/png";
            case ".jpg":
            case ".jpeg": return "image/jpeg";
            case ".mp4": return "video/mp4";
            default: return "application/octet-stream";
        }
    }

    // The ?binary=N of the query, or -1.
    private static int BinaryLength(string query)
    {
        foreach (string part in (query ?? "").TrimStart('?').Split('&'))
        {
            int n;
            if (part.StartsWith("binary=", StringComparison.Ordinal) && int.TryParse(part.Substring(7), out n) && n >= 0) return n;
        }
        return -1;
    }

    private static string Store(string kind, string method, string pathAndQuery, byte[] body)
    {
        lock (s_StoreLock)
        {
            string name = (++s_Sequence).ToString("D6") + "-" + kind;
            File.WriteAllBytes(Path.Combine(s_Store, name + ".body"), body);
            File.WriteAllText(Path.Combine(s_Store, name + ".query"), method + " " + pathAndQuery + "\n");
            return name;
        }
    }

    // The JSON after the attachments (binary=N) or after "request=" (none); null when it does not parse.
    private static JsonObject RequestJson(byte[] body, int binary)
    {
        if (binary > body.Length) return null;
        string text = Encoding.UTF8.GetString(body, Math.Max(0, binary), body.Length - Math.Max(0, binary));
        if (binary < 0 && text.StartsWith("request=", StringComparison.Ordinal)) text = text.Substring("request=".Length);
        try { return JsonNode.Parse(text) as JsonObject; }
        catch (JsonException) { return null; }
    }

    private static string Str(JsonObject o, string key)
    {
        JsonNode n = o != null ? o[key] : null;
        JsonValue v = n as JsonValue;
        string s;
        return v != null && v.TryGetValue(out s) ? s : null;
    }

    // The media portal's api/getcontent: the catalogue's items whose contentType is one the query asks for.
    private static byte[] AnswerContent(byte[] catalogue, string types)
    {
        HashSet<string> asked = new HashSet<string>((types ?? "").Split(','), StringComparer.OrdinalIgnoreCase);
        JsonObject o = JsonNode.Parse(catalogue).AsObject();
        JsonArray items = new JsonArray();
        foreach (JsonNode item in o["items"].AsArray())
            if (asked.Contains(Str(item.AsObject(), "contentType"))) items.Add(item.DeepClone());
        o["items"] = items;
        return Encoding.UTF8.GetBytes(o.ToJsonString());
    }

    private static byte[] AnswerMain(byte[] body, int binary)
    {
        JsonObject request = RequestJson(body, binary);
        string action = Str(request, "action");
        JsonObject answer = new JsonObject();
        if (!string.IsNullOrEmpty(action))
        {
            answer["result"] = 1;
            answer["data"] = new JsonObject { ["action"] = action, ["device_id"] = Str(request, "device_id") ?? "" };
        }
        else
        {
            answer["result"] = -1;
            answer["data"] = new JsonObject { ["error_id"] = 0x40, ["error_info"] = "invalid request" };
        }
        byte[] json = Encoding.UTF8.GetBytes(answer.ToJsonString());
        if (binary < 0) return json;

        byte[] framed = new byte[4 + json.Length];
        framed[0] = (byte)(json.Length >> 24);
        framed[1] = (byte)(json.Length >> 16);
        framed[2] = (byte)(json.Length >> 8);
        framed[3] = (byte)json.Length;
        Array.Copy(json, 0, framed, 4, json.Length);
        return framed;
    }

    private static byte[] AnswerSave(byte[] body, int binary)
    {
        JsonObject request = RequestJson(body, binary);
        JsonObject data = request != null ? request["data"] as JsonObject : null;
        string id = Str(data, "id");
        JsonArray objs = data != null ? data["objs"] as JsonArray : null;
        JsonObject answer = new JsonObject();

        int files = 0;
        bool ok = id != null && objs != null && binary >= 0 && IsSafeName(id);
        if (ok)
        {
            // The files lie back to back before the JSON, in the order of "objs".
            List<KeyValuePair<string, byte[]>> parts = new List<KeyValuePair<string, byte[]>>();
            int pos = 0;
            foreach (JsonNode o in objs)
            {
                string name = Str(o as JsonObject, "name");
                long len;
                JsonValue slen = (o as JsonObject)?["slen"] as JsonValue;
                if (name == null || slen == null || !IsSafeName(name) || !TryLong(slen, out len) || len < 0 || pos + len > binary)
                {
                    ok = false;
                    break;
                }
                byte[] part = new byte[len];
                Array.Copy(body, pos, part, 0, len);
                parts.Add(new KeyValuePair<string, byte[]>(name, part));
                pos += (int)len;
            }
            if (ok)
            {
                string dir = Path.Combine(s_Store, "saves", id);
                Directory.CreateDirectory(dir);
                foreach (KeyValuePair<string, byte[]> p in parts) File.WriteAllBytes(Path.Combine(dir, p.Key), p.Value);
                files = parts.Count;
            }
        }

        if (ok)
        {
            answer["result"] = 1;
            answer["data"] = new JsonObject { ["id"] = id, ["files"] = files };
        }
        else
        {
            answer["result"] = -1;
            answer["data"] = new JsonObject { ["error_id"] = 0x41, ["error_info"] = "invalid data" };
        }
        return Encoding.UTF8.GetBytes(answer.ToJsonString());
    }

    private static bool TryLong(JsonValue v, out long n)
    {
        string s;
        if (v.TryGetValue(out n)) return true;
        return v.TryGetValue(out s) && long.TryParse(s, out n);
    }

    private static bool IsSafeName(string name)
    {
        return name.Length > 0 && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && name != "." && name != "..";
    }
}
