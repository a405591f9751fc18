/*
 * Shows one media entry from a dictionary as a tappable tile with a title and a downloaded
 * thumbnail, and opens a video, comic or character window when tapped. Components are fetched once
 * by RetreiveComponents, from Init or Start, whichever runs first, and FeedMediaData, Clear and
 * the Title setter need that done. FeedMediaData stores the entry, starts the thumbnail download
 * coroutine, picks the media type and then raises OnMediaUpdated. A tap goes through a connection
 * check to OpenMedia, which raises OnItemTap and then links the opened window's outro to
 * OnBackFromMedia.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DRAVATRO;
using DRAVATRO.Audio;
using TMPro;
using RenneVan;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(FingerInput))]
public class MediaData : MonoBehaviour
{
    private RawImage m_MediaImage = null;
    private Texture2D m_NoThumbnailTex = null;
    /// <summary>
    /// Keeps the last downloaded thumbnail so it can be destroyed when a newer one replaces it.
    /// </summary>
    private Texture2D m_LoadedTex = null;
    private TextMeshProUGUI m_TitleText = null;
    private FingerInput m_Input = null;
    /// <summary>
    /// Set once RetreiveComponents has run, so calling it from both Init and Start subscribes to
    /// taps only once.
    /// </summary>
    private bool m_IsReady = false;

    /// <summary>
    /// Null after Clear; the scroller reads null as "this tile holds no entry" when it moves data
    /// into its overflow lists.
    /// </summary>
    public Dictionary<string, System.Object> RawMediaData { get { return m_RawMediaData; } }

    public delegate void OnMediaFed();
    /// <summary>
    /// Raised only at the end of FeedMediaData, not by Clear, so listeners such as MediaDataIcon
    /// are not told when a tile is emptied.
    /// </summary>
    public OnMediaFed OnMediaUpdated = null;
    public enum eMediaType { VIDEO, COMIC_BOOK, CHARACTER_BIO, NONE }
    public eMediaType m_MediaType = eMediaType.NONE;
    public DateTime m_StartDate = DateTime.MinValue;
    public DateTime m_EndDate = DateTime.MaxValue;
    public string m_ID = string.Empty;
    public string m_Title = string.Empty;
    /// <summary>
    /// Writes both the field and the label, so it throws if RetreiveComponents has not run yet;
    /// there is no getter, so read m_Title instead.
    /// </summary>
    public string Title
    {
        set
        {
            m_Title = value;
            m_TitleText.text = m_Title;
        }
    }
    public string m_ThumbnailLink = string.Empty;
    public string m_ContentLink = string.Empty;
    private Dictionary<string, System.Object> m_RawMediaData = null;

    public delegate void ItemTap(MediaData i_MediaData);
    public ItemTap OnItemTap = null;

    public Action OnBackFromMedia = null;

    protected void Start()
    {
        RetreiveComponents();
    }

    /// <summary>
    /// The fallback texture is set before components are fetched, so the first LoadThumbnail shows
    /// it rather than null.
    /// </summary>
    public void Init(NewMediaExplorer i_MediaExplorer)
    {
        m_NoThumbnailTex = i_MediaExplorer.NoThumbnailTexture;

        RetreiveComponents();
    }

    /// <summary>
    /// The "id", "title", "thumbnails" and "contentType" keys are read with the indexer, so a
    /// missing key throws, and a "thumbnails" value that is not a dictionary gives null and throws
    /// at ContainsKey.
    /// </summary>
    public void FeedMediaData(Dictionary<string, System.Object> i_RawMediaData, bool i_Featured = false)
    {
        m_RawMediaData = i_RawMediaData;

        m_ID = i_RawMediaData["id"].ToString();
        m_Title = i_RawMediaData["title"].ToString();
        m_TitleText.text = m_Title;

        Dictionary<string, System.Object> thumbnailsSizes = i_RawMediaData["thumbnails"] as Dictionary<string, System.Object>;
        // A featured tile prefers "6x12" and falls back to "6x4"; if neither key exists, the
        // previous link stays, which is empty after Clear.
        if (i_Featured && thumbnailsSizes.ContainsKey("6x12"))
            m_ThumbnailLink = thumbnailsSizes["6x12"].ToString();
        else if (thumbnailsSizes.ContainsKey("6x4"))
            m_ThumbnailLink = thumbnailsSizes["6x4"].ToString();
        // Everything before the coroutine's first yield runs now, so the fallback texture is shown
        // right away.
        StartCoroutine(LoadThumbnail());

        switch (i_RawMediaData["contentType"].ToString())
        {
            case "Video":
                m_MediaType = eMediaType.VIDEO;
                // A video without a usable videoId empties the tile, and OnMediaUpdated still
                // fires afterwards. The download just started is discarded, because Clear empties
                // m_ThumbnailLink and the link check in LoadThumbnail then fails.
                if (i_RawMediaData.ContainsKey("videoId") && i_RawMediaData["videoId"] != null)
                    m_ContentLink = i_RawMediaData["videoId"].ToString();
                else
                    Clear();
                break;

            case "ComicBook":
                m_MediaType = eMediaType.COMIC_BOOK;
                break;

            case "Character":
                m_MediaType = eMediaType.CHARACTER_BIO;
                break;

            // An unknown contentType leaves the type as it was, which is NONE on a cleared tile,
            // so the scroller still treats the tile as free.
            default:
                break;
        }

        if (OnMediaUpdated != null)
            OnMediaUpdated();
    }

    /// <summary>
    /// Setting the type to NONE marks the tile as free for MediaExplorerScroller.FeedMediaData, and
    /// dropping the data keeps the scroller from moving it into an overflow list again.
    /// This needs RetreiveComponents to have run, because the image and label are touched.
    /// </summary>
    public void Clear()
    {
        m_MediaType = eMediaType.NONE;
        m_RawMediaData = null;
        m_StartDate = DateTime.MinValue;
        m_EndDate = DateTime.MaxValue;
        m_ID = string.Empty;
        m_Title = string.Empty;
        m_ThumbnailLink = string.Empty;
        m_ContentLink = string.Empty;
        m_MediaImage.texture = m_NoThumbnailTex;
        m_TitleText.text = string.Empty;
    }

    /// <summary>
    /// Fetches components and subscribes to taps once. Instantiating the material gives this tile
    /// its own copy, so changes to it do not reach other images that share the asset. The label
    /// shows the localized loading text until an entry is fed.
    /// </summary>
    private void RetreiveComponents()
    {
        if (m_IsReady)
            return;

        m_Input = GetComponent<FingerInput>();
        m_Input.Tap_Evt += new FingerInput.CallbackEvent(OnTap);
        m_MediaImage = GetComponentInChildren<RawImage>(true);
        m_MediaImage.material = Instantiate(m_MediaImage.material);
        m_MediaImage.texture = new Texture();
        m_TitleText = GetComponentInChildren<TextMeshProUGUI>(true);
        m_TitleText.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Loading);

        m_IsReady = true;
    }

    /// <summary>
    /// Captures the link before downloading and compares it afterwards, so a response for an entry
    /// that was re-fed or cleared in the meantime is dropped. The previous downloaded texture is
    /// destroyed first, which keeps at most one loaded texture per tile.
    /// </summary>
    private IEnumerator LoadThumbnail()
    {
        m_MediaImage.texture = m_NoThumbnailTex;

        if (string.IsNullOrEmpty(m_ThumbnailLink))
            yield break;

        string link = m_ThumbnailLink;
        WWW www = new WWW(NewMediaExplorer.m_SelbevelURLPrefix + link);

        yield return www;

        if (string.IsNullOrEmpty(www.error) && link == m_ThumbnailLink)
        {
            Texture2D newTex = new Texture2D(256, 192); //Note: Can't use www.texture. Causes leak.
            www.LoadImageIntoTexture(newTex);
            if (m_LoadedTex != null)
                Destroy(m_LoadedTex);
            m_LoadedTex = newTex;
            m_MediaImage.texture = newTex;
        }
    }

    /// <summary>
    /// Undoes OpenMedia's video setup: it closes the cutscene window and restarts the menu music
    /// stopped there.
    /// </summary>
    private void OnVideo_Ended()
    {
        Singleton<WindowManager>.Instance.RemoveWindow(WindowID.ID.CutsceneWindow, false);
        Singleton<AudioManager>.Instance.Play(AudioID_Global.mus_menu);
    }

    //------------------- Input ----------------------
    private void OnTap(UnityEngine.EventSystems.PointerEventData i_Event)
    {
        // OpenMedia runs only when the connection check calls it back; otherwise the no-internet
        // popup is shown.
        Singleton<AssetbundleManager>.Instance.CheckConnection(new System.Action(OpenMedia), GenericFunctions.ShowNoInternetPopup);
    }
    /// <summary>
    /// OnItemTap fires before the window opens, even for a NONE tile, for which the switch opens
    /// nothing.
    /// </summary>
    private void OpenMedia()
    {
        if (OnItemTap != null)
            OnItemTap(this);

        switch (m_MediaType)
        {
            case eMediaType.VIDEO:
                Singleton<AudioManager>.Instance.Stop(AudioID_Global.mus_menu);
                Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.CutsceneWindow);
                CutsceneWindow vidWindow = (CutsceneWindow)Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.CutsceneWindow);
                // When the window's outro begins, OnBackFromMedia lets the scroller re-enable tile
                // input that was turned off through OnItemTap.
                vidWindow.OnOutroEnter += OnBackFromMedia;
                vidWindow.ShowVideo(m_ContentLink, string.Empty, true, true);
                vidWindow.OnVideoHidden += OnVideo_Ended;
                break;

            case eMediaType.COMIC_BOOK:
                Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.ComicBookReaderWindow);
                ComicBookReaderWindow comicWindow = (ComicBookReaderWindow)Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.ComicBookReaderWindow);
                if (comicWindow != null)
                {
                    comicWindow.OnOutroEnter += OnBackFromMedia;
                    comicWindow.Setup(m_RawMediaData);
                }
                break;

            case eMediaType.CHARACTER_BIO:
                Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.CharacterBioWindow);
                CharacterBioWindow characterBioWindow = (CharacterBioWindow)Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.CharacterBioWindow);
                if (characterBioWindow != null)
                {
                    characterBioWindow.OnOutroEnter += OnBackFromMedia;
                    characterBioWindow.Setup(m_RawMediaData);
                }
                break;
        }
    }
}
