using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace DRAVATRO
{
    public sealed class AssetbundleManager : Singleton<AssetbundleManager>
    {
        private string m_ServerPath;
        private string m_LocalPath;
        private string m_Platform;
        private bool m_IsReady;
        private bool m_InitLaunched;
        private bool m_DoNotUpdateProgress;
        private float m_RequestTimeout = 0;

        private UnityWebRequest m_WebRequest;
        private AssetBundleManifest m_Manifest;
        private System.Action<float> m_OnBundleLoadingProgression;
        private System.Action<AssetBundle> m_OnBundleLoaded;
        private System.Action<AssetBundle> m_OnBundleUnloaded;
        private bool m_SavedConnectivityFlag = true;
        private List<string> m_DependenciesUnloader = new List<string>();
        private Dictionary<string, LoadedAssetbundle> m_Bundles = new Dictionary<string, LoadedAssetbundle>();
        public class LoadedAssetbundle
        {
            public AssetBundle m_AssetBundle;
            public bool m_IsLoaded;
            public int m_ReferencedCount;

            /// <summary>
            ///  Constructor for the Class LoadedAssetbundle
            /// </summary>
            /// <param name="assetBundle">AssetBundle to set.</param>
            public LoadedAssetbundle(AssetBundle assetBundle)
            {
                m_AssetBundle = assetBundle;
                m_ReferencedCount = 1;
                m_IsLoaded = (assetBundle != null);
            }
        }
        public Dictionary<string, LoadedAssetbundle> Bundles { get { return m_Bundles; } }

        /// <summary>
        /// Initialisation of the Asset bundles.
        /// </summary>
        public override void Awake()
        {
            m_DontDestroyOnLoad = true;

            base.Awake();
            
            Initialize();
        }

        private void Update()
        {
            if (m_WebRequest != null && m_OnBundleLoadingProgression != null && !m_DoNotUpdateProgress)
            {
                m_OnBundleLoadingProgression(m_WebRequest.downloadProgress);
            }
            
            // More than 20 seconds and connection unavailable, show the popup
            if (m_RequestTimeout > 20)
            {
                if (WindowManager.Instance.GetWindow(WindowID.ID.MessagePopup) == null || WindowManager.Instance.GetWindow(WindowID.ID.NoInternetPopup) == null)
                {
                    FailurePopup();
                }
            }
        }
        /// <summary>
        /// Get Manifest file for the AssetBundle on the server and store it locally.
        /// </summary>
        /// <param name="serverPath"> Server Path of the AssetBundles.</param>
        public void Initialize(string serverPath = null)
        {
            if (m_IsReady || m_InitLaunched)
            {
                return;
            }
            m_InitLaunched = true;
            m_LocalPath = "file:///" + Application.streamingAssetsPath + "/";
            m_LocalPath = ApplicationManager.GetApplicationPersistentDirectory() + "/";

            m_Platform = "android";
#if UNITY_EDITOR
            Debug.Log("#AssetBundle# EditorMode - No path set for assets");
#elif UNITY_IOS
        m_Platform = "ios";
#elif UNITY_ANDROID
        m_Platform = "android";
#endif
            if (!string.IsNullOrEmpty(serverPath))
            {
                m_ServerPath = serverPath;
            }
            else
            {
                string svn = ApplicationSettings.GetSVNVersion();
                string env = ApplicationSettings.GetBundleName();
                string folder = "final";
                m_ServerPath = string.Format("https://assetbundles.example/{0}/{1}/", svn, m_Platform);
            }
            m_Platform = m_Platform +"_manifest";
            StartCoroutine(LoadManifest());
        }

        private IEnumerator LoadManifest()
        {
            m_IsReady = false;
            using (m_WebRequest = UnityWebRequest.Get(m_ServerPath + m_Platform))
            {
                yield return m_WebRequest.SendWebRequest();
                if (!m_WebRequest.isNetworkError && !m_WebRequest.isHttpError)
                {
                    File.WriteAllBytes(m_LocalPath + m_Platform, m_WebRequest.downloadHandler.data);
                }
                m_WebRequest = null;
            }

            bool isSaved = File.Exists(m_LocalPath + m_Platform);
            if (isSaved)
            {
                AssetBundleCreateRequest bundleLoadRequest = AssetBundle.LoadFromFileAsync(m_LocalPath + m_Platform);
                yield return bundleLoadRequest;
                var myLoadedAssetBundle = bundleLoadRequest.assetBundle;
                m_Manifest = myLoadedAssetBundle != null ? myLoadedAssetBundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest") : null;
                if (m_Manifest == null)
                {
                    FailurePopup();
                }
                else
                {
                    m_IsReady = true;
                }
                if (myLoadedAssetBundle != null)
                {
                    myLoadedAssetBundle.Unload(false);
                }
            }
            else
            {
                FailurePopup();
            }
            m_InitLaunched = false;
        }


        /// <summary>
        /// returns the Asset bundle requested.
        /// </summary>
        /// <param name="bundleName">Name of asset bundle.</param>
        /// <returns></returns>
        public AssetBundle GetAssetBundle(string bundleName)
        {
            if (m_Bundles.ContainsKey(bundleName) && m_Bundles[bundleName].m_IsLoaded)
            {
                return m_Bundles[bundleName].m_AssetBundle;
            }
            return null;
        }
        /// <summary>
        /// Checks the connection.
        /// </summary>
        /// <param name="onConnectionAvailable">Call back if Connection is available.</param>
        /// <param name="onConnectionUnavailable">Call back if Connection is unavailable.</param>
        public void CheckConnection(System.Action onConnectionAvailable = null, System.Action onConnectionUnavailable = null)
        {
            StartCoroutine(CheckConnectionInternal(onConnectionAvailable, onConnectionUnavailable));
        }
        private IEnumerator CheckConnectionInternal(System.Action onConnectionAvailable, System.Action onConnectionUnavailable)
        {
            if (!m_IsReady)
            {
                yield return new WaitForSeconds(.2f);
                Initialize();
            }

            // Check connection only for the m_ServerPath link 
            UnityWebRequest uwr = UnityWebRequest.Head(m_ServerPath + "generic");
            yield return uwr.SendWebRequest();
            string size = uwr.GetResponseHeader("Content-Length");

            if (uwr.isNetworkError || uwr.isHttpError)
            {
#if UNITY_EDITOR || SKIP_CONNECTIVITY_CHECK
                if (onConnectionAvailable != null)
                {
                    onConnectionAvailable.Invoke();
                }
#else
                if (onConnectionUnavailable != null)
                {
                    onConnectionUnavailable.Invoke();
                }
#endif
            }
            else
            {
                if (onConnectionAvailable != null)
                {
                    onConnectionAvailable.Invoke();
                }
            }

            yield break;
        }

        /// <summary>
        /// Get the size of an asset bundle on the server.
        /// </summary>
        /// <param name="bundleName">Asset bundle Name </param>
        /// <param name="onBundleSizeReceived">call back for Asset bundle size.</param>
        public void GetAssetBundleSize(string bundleName, System.Action<int> onBundleSizeReceived)
        {
            StartCoroutine(GetAssetBundleSizeInternal(bundleName, onBundleSizeReceived));
        }
        private IEnumerator GetAssetBundleSizeInternal(string bundleName, System.Action<int> onBundleSizeReceived)
        {
            if (!m_IsReady)
            {
                yield return new WaitForSeconds(.2f);
                Initialize();
            }

            if (m_Manifest != null && Caching.IsVersionCached(bundleName, m_Manifest.GetAssetBundleHash(bundleName)))
            {
                onBundleSizeReceived(0);
                yield break;
            }

            UnityWebRequest uwr = UnityWebRequest.Head(m_ServerPath + bundleName);
            yield return uwr.SendWebRequest();
            string size = uwr.GetResponseHeader("Content-Length");

            if (uwr.isNetworkError || uwr.isHttpError)
            {
                onBundleSizeReceived(-1);
            }
            else
            {
                onBundleSizeReceived(int.Parse(size));
            }

            yield break;
        }
        /// <summary>
        /// Unload the Asset bundles.
        /// </summary>
        /// <param name="bundleName"></param>
        /// <param name="forceUnload"></param>
        /// <returns></returns>
        public Coroutine UnloadAssetBundle(string bundleName, bool forceUnload)
        {
            return StartCoroutine(UnloadAssetBundleCoroutine(bundleName, forceUnload));
        }
        /// <summary>
        /// Load the Assetbundle
        /// </summary>
        /// <param name="bundleName"></param>
        /// <returns></returns>
        public Coroutine LoadAssetBundle(string bundleName, System.Action i_OnFailure = null)
        {
            return StartCoroutine(LoadAssetbundleCoroutine(bundleName, i_OnFailure));
        }
        /// <summary>
        /// Checks if the bundle exists.
        /// </summary>
        /// <param name="i_Bundle"></param>
        /// <returns></returns>
        public bool CheckIfAssetBundleExists(string i_Bundle)
        {
            if (m_Manifest == null)
            {
                return false;
            }

            var t_AllAssetBundles = m_Manifest.GetAllAssetBundles();
            foreach (var t_AssetBundle in t_AllAssetBundles)
            {
                if (t_AssetBundle == i_Bundle)
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Return whether or not the input parameter bundle was already in the device cache.
        /// </summary>
        /// <param name="i_AssetBundleName">The input AssetBundle name to be validated</param>
        /// <returns>True if the input param was already in the device cache</returns>
        public bool IsAssetBundleCached(string i_AssetBundleName)
        {
            return m_Manifest != null && Caching.IsVersionCached(i_AssetBundleName, m_Manifest.GetAssetBundleHash(i_AssetBundleName));
        }

        private IEnumerator LoadAssetbundleCoroutine(string bundleName, System.Action i_OnFailure = null)
        {
            if (!m_IsReady)
            {
                if (i_OnFailure != null)
                {
                    i_OnFailure();
                }
                FailurePopup();
                yield break;
            }
            // Get dependecies from the AssetBundleManifest object..
            List<string> dependencies = new List<string> {bundleName };
            var dependenciesCount = dependencies.Count;
            int i = 0;
            while (i < dependenciesCount)
            {
                string dependency = dependencies[i];
                bool hasOnlyLoadedDependencies = false;
                var iDependenciesOfTheDependency = m_Manifest.GetDirectDependencies(dependency); 
                foreach (var directDependency in iDependenciesOfTheDependency)
                {
                    if (!dependencies.Contains(directDependency))
                    {
                        hasOnlyLoadedDependencies = true;
                        dependencies.Insert(i, directDependency);
                        dependenciesCount++;
                    }
                }

                if (hasOnlyLoadedDependencies)
                {
                    continue;
                }
                ++i;
                // Bundle not currently loaded so load it from the server
                if (!m_Bundles.ContainsKey(dependency))
                {
                    m_Bundles.Add(dependency, new LoadedAssetbundle(null));
                    string urlDep = m_ServerPath + dependency;
                    // Background download.
                    while (m_WebRequest != null)
                    {
                        yield return null;
                    }
                    yield return StartCoroutine(DownloadAssetBundle(urlDep, m_Manifest.GetAssetBundleHash(dependency)));
                    
                    m_Bundles[dependency].m_AssetBundle = DownloadHandlerAssetBundle.GetContent(m_WebRequest);
                    if (m_Bundles[dependency].m_AssetBundle != null)
                    {
                        m_Bundles[dependency].m_IsLoaded = true;
                        if (m_OnBundleLoaded != null)
                        {
                            m_OnBundleLoaded(m_Bundles[dependency].m_AssetBundle);
                        }
                    }
                    else
                    {
                        m_Bundles[dependency].m_AssetBundle = null;
                        m_Bundles[dependency].m_IsLoaded = false;
                        m_Bundles.Remove(dependency);
                    }
                    m_WebRequest = null;
                }
                else
                {
                    ++m_Bundles[dependency].m_ReferencedCount;
                    while (m_Bundles.ContainsKey(dependency) && !m_Bundles[dependency].m_IsLoaded)
                    {
                        yield return null;
                    }
                }
            }
            yield break;
        }

        private IEnumerator DownloadAssetBundle(string i_BundleUrl, Hash128 i_BundleHash, System.Action i_OnFailure = null)
        {
            m_WebRequest = UnityWebRequest.GetAssetBundle(i_BundleUrl, i_BundleHash, 0);
            m_DoNotUpdateProgress = false;
            yield return m_WebRequest.SendWebRequest();
            if (m_WebRequest.isHttpError || m_WebRequest.isNetworkError)
            {
                var t_LoadingWindow = WindowManager.Instance.GetWindow(WindowID.ID.IntroLoadingWindow) as LoadingWindow;
                if (t_LoadingWindow == null)
                {
                    t_LoadingWindow = WindowManager.Instance.GetWindow(WindowID.ID.LoadingWindow) as LoadingWindow;
                }

                // If we're actually loading an assestbundle, and any windows are open...
                if (t_LoadingWindow != null)
                {
                    // If the popup not open, open it.
                    if (WindowManager.Instance.GetWindow(WindowID.ID.MessagePopup) == null || WindowManager.Instance.GetWindow(WindowID.ID.NoInternetPopup) == null)
                    {
                        FailurePopup();
                        while (WindowManager.Instance.ActiveWindows.Contains(WindowID.ID.NoInternetPopup))
                        {
                            yield return new WaitForSeconds(1f);
                        }
                    }
                }
            }
            else
            {
                m_RequestTimeout = 0f;
            }
            var downloaded = DownloadHandlerAssetBundle.GetContent(m_WebRequest);

            if (!downloaded)
            {
                Retry();
            }

            if (m_WebRequest.isDone && downloaded != null)
            {
               yield return null;
            }
        }

        private IEnumerator UnloadAssetBundleCoroutine(string bundleName, bool forceUnload)
        {
            if (m_Bundles.ContainsKey(bundleName))
            {
                m_DependenciesUnloader.Clear();
                m_DependenciesUnloader.Add(bundleName);
                var dependenciesCount = m_DependenciesUnloader.Count;
                // Get dependecies from the AssetBundleManifest object..
                int i = 0;
                while (i < dependenciesCount)
                {
                    string dependency = m_DependenciesUnloader[i];
                    bool hasLoadedDependencies = false;
                    var tIteratorDependencies = m_Manifest.GetDirectDependencies(dependency);
                    foreach (var directDependency in tIteratorDependencies)
                    {
                        if (!m_DependenciesUnloader.Contains(directDependency))
                        {
                            hasLoadedDependencies = true;
                            m_DependenciesUnloader.Insert(i, directDependency);
                            dependenciesCount++;
                        }
                    }

                    if (hasLoadedDependencies)
                    {
                        continue;
                    }
                    ++i;
                    if (m_Bundles.ContainsKey(dependency) && --m_Bundles[dependency].m_ReferencedCount == 0)
                    {
                        while (!m_Bundles[dependency].m_IsLoaded)
                        {
                            yield return null;
                        }
                        m_Bundles[dependency].m_AssetBundle.Unload(forceUnload);
                        if (m_OnBundleUnloaded != null)
                        {
                            m_OnBundleUnloaded(m_Bundles[dependency].m_AssetBundle);
                        }
                        m_Bundles.Remove(dependency);
                    }
                }
            }
        }

        private void FailurePopup()
        {
            if (!WindowManager.Instance.ActiveWindows.Contains(WindowID.ID.NoInternetPopup))
            {
                WindowManager.Instance.AddWindow(WindowID.ID.NoInternetPopup, null);
                var failPopup = WindowManager.Instance.GetWindow(WindowID.ID.NoInternetPopup) as MessagePopup;
                failPopup.callbackEnd += Retry;
            }

        }


        private void Retry()
        {
            if (m_WebRequest != null)
            {
                m_WebRequest.Abort();
                m_WebRequest.Dispose();
                m_WebRequest = null;
            }
            StopAllCoroutines();
            var t_Pending = new List<string>();
            foreach (var t_Pair in m_Bundles)
            {
                if (!t_Pair.Value.m_IsLoaded)
                {
                    t_Pending.Add(t_Pair.Key);
                }
            }
            foreach (var t_Key in t_Pending)
            {
                m_Bundles.Remove(t_Key);
            }
            m_InitLaunched = false;
            m_IsReady = false;
            Initialize();
            m_RequestTimeout = 0f;
            var loadingWindow =  WindowManager.Instance.GetWindow(WindowID.ID.IntroLoadingWindow) as LoadingWindow;
            if (loadingWindow != null)
            {
                loadingWindow.Retry();
            }
        }

        /// <summary>
        /// Registers the On bundle loading progression.
        /// </summary>
        /// <param name="m_Action"></param>
        public void RegisterOnBundleLoadingProgression(System.Action<float> m_Action)
        {
            m_OnBundleLoadingProgression += m_Action;
        }

        /// <summary>
        /// Unregisters the On bundle loading progression.
        /// </summary>
        /// <param name="m_Action"></param>
        public void UnregisterOnBundleLoadingProgression(System.Action<float> m_Action)
        {
            m_OnBundleLoadingProgression -= m_Action;
        }

        /// <summary>
        /// Registers the On bundle Loaded Action
        /// </summary>
        /// <param name="m_Action">Action to register.</param>
        public void RegisterOnBundleLoaded(System.Action<AssetBundle> m_Action)
        {
            m_OnBundleLoaded += m_Action;
        }
        /// <summary>
        /// Unregisters the On bundle loaded action.
        /// </summary>
        /// <param name="m_Action">Action to unregister.</param>
        public void UnregisterOnBundleLoaded(System.Action<AssetBundle> m_Action)
        {
            m_OnBundleLoaded -= m_Action;
        }
        /// <summary>
        /// Regiter the On Bundle Unloaded action.
        /// </summary>
        /// <param name="m_Action">action to register.</param>
        public void RegisterOnBundleUnloaded(System.Action<AssetBundle> m_Action)
        {
            m_OnBundleUnloaded += m_Action;
        }
        /// <summary>
        /// Unregisters the ON bundle unloaded action.
        /// </summary>
        /// <param name="m_Action">Action Name</param>
        public void UnregisterOnBundleUnloaded(System.Action<AssetBundle> m_Action)
        {
            m_OnBundleUnloaded -= m_Action;
        }
    }
}
