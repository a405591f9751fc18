// Stand-in for the Unity engine (UnityEngine.AssetBundle, AssetBundleCreateRequest, AssetBundleManifest): bundles as JSON files of assets, built by the JSON asset loader.
//
// Bundle file:   { "assets": { "<asset name>": <asset JSON, as Assets/Resources/*.json>, ... } }
// Manifest file (the bundle named after the platform folder, e.g. "android_manifest"):
//                { "manifest": { "<bundle>": { "hash": "<32 hex>", "dependencies": [ "<bundle>", ... ] }, ... } }
// LoadAsset<AssetBundleManifest>("AssetBundleManifest") of the manifest file gives the manifest.
// An art asset (Sprite, Texture, AudioClip, Material, ...) not in "assets" is a blank placeholder
// named after the file (no folder, no extension); a missing GameObject or ScriptableObject is null.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private JsonElement m_Assets;
        private bool m_HasAssets;
        private AssetBundleManifest m_Manifest;
        private readonly Dictionary<string, Object> m_Loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        private bool m_Unloaded;

        private AssetBundle() { }

        // Null when the bytes are not a bundle file.
        internal static AssetBundle FromBytes(byte[] data, string name)
        {
            JsonDocument doc;
            try { doc = JsonDocument.Parse(data, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }); }
            catch (JsonException) { return null; }
            JsonElement root = doc.RootElement;
            if (root.ValueKind != JsonValueKind.Object) return null;

            AssetBundle b = new AssetBundle();
            b.name = name;
            JsonElement e;
            if (root.TryGetProperty("assets", out e) && e.ValueKind == JsonValueKind.Object)
            {
                b.m_Assets = e;
                b.m_HasAssets = true;
            }
            if (root.TryGetProperty("manifest", out e) && e.ValueKind == JsonValueKind.Object)
            {
                b.m_Manifest = AssetBundleManifest.FromJson(e);
            }
            if (!b.m_HasAssets && b.m_Manifest == null) return null;
            return b;
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            AssetBundleCreateRequest req = new AssetBundleCreateRequest();
            // A missing or unreadable file gives a null bundle with no logged error, while Unity
            // also logs an error.
            if (File.Exists(path))
                req.m_AssetBundle = FromBytes(File.ReadAllBytes(path), Path.GetFileName(path));
            return req;
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return LoadAsset(name, typeof(T)) as T;
        }

        public Object LoadAsset(string name, Type type)
        {
            // A null or empty name just gives null here, while Unity throws for both.
            if (m_Unloaded || string.IsNullOrEmpty(name)) return null;
            if (m_Manifest != null && typeof(AssetBundleManifest).IsAssignableFrom(type) && name == "AssetBundleManifest")
                return m_Manifest;

            JsonElement json;
            string found;
            bool inBundle = FindAsset(name, out found, out json);
            string key = (inBundle ? found : AssetName(name)) + "|" + type.FullName;
            Object cached;
            if (m_Loaded.TryGetValue(key, out cached) && cached != null) return cached;

            Object built = inBundle ? AssetLoader.Build(json, type, AssetName(found)) : AssetLoader.Placeholder(type, AssetName(name));

            if (built != null) m_Loaded[key] = built;
            return built;
        }

        // By full name, then ignoring case, then by file name without extension (as Unity).
        private bool FindAsset(string name, out string found, out JsonElement json)
        {
            found = name;
            json = default(JsonElement);
            if (!m_HasAssets) return false;
            if (m_Assets.TryGetProperty(name, out json)) return true;
            string shortName = AssetName(name);
            foreach (JsonProperty p in m_Assets.EnumerateObject())
            {
                if (string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(AssetName(p.Name), shortName, StringComparison.OrdinalIgnoreCase))
                {
                    found = p.Name;
                    json = p.Value;
                    return true;
                }
            }
            return false;
        }

        private static string AssetName(string path)
        {
            return Path.GetFileNameWithoutExtension(path.Replace('\\', '/'));
        }

        // Loaded assets are let go; with true, destroyed too (as Unity: copies made from them stay).
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
                foreach (Object o in m_Loaded.Values) MarkDestroyed(o);
            m_Loaded.Clear();
            // The bundle object itself is not marked destroyed, so it still compares non-null
            // afterwards, whereas Unity's unloaded bundle compares equal to null.
            m_Unloaded = true;
        }

        private static void MarkDestroyed(Object o)
        {
            if (Object.IsNull(o)) return;
            GameObject go = o as GameObject;
            if (go == null && o is Component) go = ((Component)o).gameObject;
            if (go == null) { o.m_Destroyed = true; return; }
            foreach (GameObject g in World.Subtree(go, false))
            {
                g.m_Destroyed = true;
                foreach (Component c in g.m_Components) c.m_Destroyed = true;
            }
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundle m_AssetBundle;

        /// <summary>
        /// Done as soon as it is made, since the file is read inside LoadFromFileAsync, while
        /// Unity's request loads in the background and can still be running when returned.
        /// </summary>
        public AssetBundleCreateRequest() { MarkDone(); }

        public AssetBundle assetBundle { get { return m_AssetBundle; } }
    }

    public class AssetBundleManifest : Object
    {
        private readonly Dictionary<string, Hash128> m_Hashes = new Dictionary<string, Hash128>();
        private readonly Dictionary<string, string[]> m_Dependencies = new Dictionary<string, string[]>();
        private readonly List<string> m_Names = new List<string>();

        private AssetBundleManifest() { }

        internal static AssetBundleManifest FromJson(JsonElement manifest)
        {
            AssetBundleManifest m = new AssetBundleManifest();
            m.name = "AssetBundleManifest";
            foreach (JsonProperty p in manifest.EnumerateObject())
            {
                string hash = "";
                List<string> deps = new List<string>();
                JsonElement e;
                if (p.Value.ValueKind == JsonValueKind.Object)
                {
                    if (p.Value.TryGetProperty("hash", out e) && e.ValueKind == JsonValueKind.String) hash = e.GetString();
                    if (p.Value.TryGetProperty("dependencies", out e) && e.ValueKind == JsonValueKind.Array)
                        foreach (JsonElement d in e.EnumerateArray())
                            if (d.ValueKind == JsonValueKind.String) deps.Add(d.GetString());
                }
                m.m_Names.Add(p.Name);
                m.m_Hashes[p.Name] = Hash128.Parse(hash);
                m.m_Dependencies[p.Name] = deps.ToArray();
            }
            return m;
        }

        public string[] GetAllAssetBundles() { return m_Names.ToArray(); }

        public Hash128 GetAssetBundleHash(string assetBundleName)
        {
            Hash128 h;
            return assetBundleName != null && m_Hashes.TryGetValue(assetBundleName, out h) ? h : default(Hash128);
        }

        public string[] GetDirectDependencies(string assetBundleName)
        {
            string[] d;
            return assetBundleName != null && m_Dependencies.TryGetValue(assetBundleName, out d) ? (string[])d.Clone() : new string[0];
        }
    }
}
