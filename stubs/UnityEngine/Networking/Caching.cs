// Stand-in for the Unity engine (UnityEngine.Caching): the asset bundle cache, as files under Application.persistentDataPath/UnityCache/<name>/<hash>.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Caching
    {
        // The bundle name of a URL (its last path segment) or of a bare name.
        internal static string BundleName(string urlOrName)
        {
            string s = urlOrName ?? "";
            int q = s.IndexOfAny(new[] { '?', '#' });
            if (q >= 0) s = s.Substring(0, q);
            return s.Substring(s.LastIndexOf('/') + 1);
        }

        internal static string CachePath(string name, Hash128 hash)
        {
            return Path.Combine(Application.persistentDataPath, "UnityCache", BundleName(name), hash.ToString());
        }

        internal static void Store(string name, Hash128 hash, byte[] data)
        {
            string path = CachePath(name, hash);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, data);
        }

        public static bool IsVersionCached(string url, Hash128 hash)
        {
            return File.Exists(CachePath(url, hash));
        }
    }
}
