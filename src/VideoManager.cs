using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.IO;
using DRAVATRO;

public class VideoManager : Singleton<VideoManager>
{
    #region Fields

    string m_PersistentPath;
    string m_ServerPath;
    const string m_VideoFormat = ".mp4";
    const string m_VideoDirectory = "Videos/";
    [SerializeField] List<string> m_VideosNames = new List<string>();

    Dictionary<string, VideoInfo> m_Video = new Dictionary<string, VideoInfo>();

    #endregion
    #region ClassAndMethods

    private class VideoInfo
    {
        public bool m_Downloaded = false;
        public string m_Path = string.Empty;

        public VideoInfo(string i_Path, bool i_Downloaded = false)
        {
            m_Downloaded = i_Downloaded;
            m_Path = i_Path;
        }
    }

    public override void Awake()
    {
        base.Awake();
        // Paths are built first because CreateDirectory and InitDictionary both use
        // m_PersistentPath.
        Initialize();
        CreateDirectory();
        InitDictionary();
    }

    public void Initialize()
    {
        string platformStr = string.Empty;

        platformStr = "android";
        string version = ApplicationSettings.GetSVNVersion();
        string bundleName = ApplicationSettings.GetBundleName();

        // The server folder is keyed by the version string from ApplicationSettings and the
        // platform name.
        m_ServerPath = string.Format("https://downloads.example/assetbundles/{0}/{1}/", version, platformStr);
        m_PersistentPath = ApplicationManager.GetApplicationPersistentDirectory()+ m_VideoDirectory;
    }

    public void DownloadVideos()
    {
        StartCoroutine(DownloadAllVideos());
    }

    void InitDictionary()
    {
        for( int i = 0; i < m_VideosNames.Count; i++ )
        {
            if (File.Exists(m_PersistentPath+ m_VideosNames[i] + m_VideoFormat))
            {
                VideoInfo info = new VideoInfo(m_PersistentPath + m_VideosNames[i] + m_VideoFormat, true);
                // Dictionary.Add throws if m_VideosNames holds the same name twice.
                m_Video.Add(m_VideosNames[i], info);
            }
            else
            {
                m_Video.Add(m_VideosNames[i], new VideoInfo(m_ServerPath + m_VideosNames[i] + m_VideoFormat));
            }
        }
    }

    public string GetVideoUrl(string i_Name)
    {
        // A name that is not in m_VideosNames makes the indexer throw KeyNotFoundException.
        if (!m_Video[i_Name].m_Downloaded)
            return m_Video[i_Name].m_Path;

        return "file://" + m_Video[i_Name].m_Path;
    }

    void CreateDirectory()
    {
        if (!Directory.Exists(m_PersistentPath))
        {
            Directory.CreateDirectory(m_PersistentPath);
        }
    }

    IEnumerator DownloadAllVideos()
    {
        foreach( KeyValuePair<string, VideoInfo> info in m_Video )
        {
            if (!info.Value.m_Downloaded)
            {
                using (UnityWebRequest www = UnityWebRequest.Get(m_ServerPath+info.Key+ m_VideoFormat))
                {
                    yield return www.SendWebRequest();
                    // On a network or HTTP error the entry is left as it is, so it still points at
                    // the server and a later DownloadVideos call tries it again.
                    if (www.isNetworkError || www.isHttpError)
                    {
                    }
                    else
                    {
                        // The whole response is held in memory and written in one call. The entry
                        // changes only after the write succeeds.
                        File.WriteAllBytes(m_PersistentPath + info.Key + m_VideoFormat, www.downloadHandler.data);
                        m_Video[info.Key].m_Downloaded = true;
                        m_Video[info.Key].m_Path = m_PersistentPath + info.Key + m_VideoFormat;
                    }
                }

            }
        }
    }

#endregion

}
