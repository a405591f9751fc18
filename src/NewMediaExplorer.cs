/*
 * Media browser screen that downloads a video-and-comic feed and a character feed as JSON, keeps
 * the items as dictionaries and fills one of three scrollers per tab. Start builds the request
 * URLs, initializes the scrollers and starts the download coroutine. A tab clicked before the data
 * arrives is stored in OnMediaDataDownloaded and run when the download completes, with the All tab
 * as the default. Each tab filters by contentType, then, except for bios, drops out-of-date items
 * and sorts newest first before feeding.
 */
using DRAVATRO;
using DRAVATRO.MiniJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class NewMediaExplorer : MonoBehaviour
{
    public delegate void MediaDataDownloaded();
    /// <summary>
    /// Interval after each voice-over attempt; the first attempt comes after m_TimeUntilVO's
    /// initial 15 seconds.
    /// </summary>
    private const float TIME_BETWEEN_VOS = 20.0f;

    [SerializeField] MediaExplorerScroller  m_VideosScroller;
    [SerializeField] MediaExplorerScroller  m_ComicsScroller;
    [SerializeField] MediaExplorerScroller  m_CharactersScroller;

    [SerializeField] SpriteRenderer         m_Background;
    [SerializeField] Image                  m_GlowImage;

    [Header("Media Icons")]
    [SerializeField] Sprite     m_VideoIcon;
    [SerializeField] Sprite     m_ComicBookIcon;
    [SerializeField] Sprite     m_CharacterBioIcon;

    [Header("Misc")]
    [SerializeField] Texture2D  m_NoThumbnailTexture;

    /// <summary>
    /// Holds the handler of the most recently clicked tab until the download finishes;
    /// RetreiveMediaRawData invokes it once.
    /// </summary>
    MediaDataDownloaded OnMediaDataDownloaded;
    bool m_IsMediaDataDownloaded = false;

    readonly Color COLOR_PURPLE = new Color(161.0f / 255.0f, 120.0f / 255.0f, 222.0f / 255.0f);
    readonly Color COLOR_GREEN = new Color(161.0f / 255.0f, 199.0f / 255.0f, 54.0f / 255.0f);
    readonly Color COLOR_YELLOW = new Color(254.0f / 255.0f, 202.0f / 255.0f, 18.0f / 255.0f);
    readonly Color COLOR_TURQUOISE = new Color(56.0f / 255.0f, 163.0f / 255.0f, 169.0f / 255.0f);
    
    /// <summary>
    /// Items from both feeds in arrival order; FilterMediaData fills blank dates in these
    /// dictionaries in place.
    /// </summary>
    List<Dictionary<string, object>> m_CleanMediaData = new List<Dictionary<string, object>>();
    string m_SourceURLVideoAndComics = String.Empty;
    string m_SourceURLCharacters = String.Empty;

    protected float m_TimeUntilVO = 15.0f;

    private string m_SourceURLPrefix = "https://stage.media-portal.example/api/getcontent?";
    private string m_SourceURLSuffix = "tags=Show%3A%20Selbevel-Doo!";
    public static string m_SelbevelURLPrefix = "https://www.kids-portal.example";

    public Sprite VideoIcon { get { return m_VideoIcon;  } }
    public Sprite ComicBookIcon { get { return m_ComicBookIcon; } }
    public Sprite CharacterBioIcon { get { return m_CharacterBioIcon; } }
    public Texture2D NoThumbnailTexture { get { return m_NoThumbnailTexture; } }

    public void Awake ()
    {
        // The float cast avoids integer division: 1024x768 gives 1.33 and 1920x1080 gives 1.7778,
        // both below 1.78, so both switch the touch canvas to ScreenSpaceCamera.
        if ((float)Screen.width / Screen.height < 1.78f)
        {
            GameObject touchCanvasObj = GameObject.Find("TouchCanvas");
            Canvas touchCanvas = touchCanvasObj.GetComponent<Canvas>();
            if (touchCanvas != null)
            {
                touchCanvas.renderMode = RenderMode.ScreenSpaceCamera;
            }
        }
    }

    public void	Start()
    {
        // Only the video and comic request carries the language parameter from the current
        // localization; the character request does not.
        m_SourceURLVideoAndComics = m_SourceURLPrefix + "contentType=video,comicbook&" + m_SourceURLSuffix + "&language=" +  GenericFunctions.GetWebLanguage(LocalizationManager.Instance.CurrentLang);
        m_SourceURLCharacters = m_SourceURLPrefix + "contentType=character&" + m_SourceURLSuffix;

        m_VideosScroller.Init(this);
        m_ComicsScroller.Init(this);
        m_CharactersScroller.Init(this);

        StartCoroutine(RetreiveMediaRawData());
    }
	
	private void	Update ()
	{
		// The timer resets on expiry even when a window is open, so a skipped voice-over waits a
		// full 20 seconds before the next try.
		m_TimeUntilVO -= Time.deltaTime;
        if ( m_TimeUntilVO < 0.0f )
        {
            m_TimeUntilVO = TIME_BETWEEN_VOS;
            if ( WindowManager.Instance.ActiveWindows.Count == 0 )
            {
                VOManager.Instance.Play(RenneVan.AudioID_Global.vo_various_video, VOManager.PlayMode.Ignorable);
            }
        }

        // Escape behaves as the back button, including its window checks.
        if ( Input.GetKeyDown(KeyCode.Escape) )
        {
            OnClick_Back();
        }
    }

    public void	OnClick_Back()
    {
        // Back is ignored while a cutscene or the comic reader window is open, so Escape there
        // does not navigate away.
        if ( !WindowManager.Instance.ActiveWindows.Contains(WindowID.ID.CutsceneWindow) &&
             !WindowManager.Instance.ActiveWindows.Contains(WindowID.ID.ComicBookReaderWindow) )
        {
            DRAVATRO.LoadingWindow.m_NextScene = SceneID.ID.Navigation;
            DRAVATRO.LoadingWindow.m_NextWindow = WindowID.ID.MysteryVanWindow;
            WindowManager.Instance.AddWindow(WindowID.ID.LoadingWindow);
        }
    }

    public void	OnClick_All()
    {
        if ( m_IsMediaDataDownloaded )
        {
            // An empty content type keeps every item except characters, so videos and comics share
            // the videos scroller, shuffled after the featured tile.
            List<Dictionary<string, object>> filteredMediaItems = FilterMediaData(String.Empty);
            filteredMediaItems = SortMediaData(filteredMediaItems);
            FeedMediaData(filteredMediaItems, true);

            m_Background.color = COLOR_TURQUOISE;
            m_GlowImage.color = COLOR_TURQUOISE;
        }
        else
        {
            // Before the download completes the click is only remembered; a later click on another
            // tab replaces it.
            OnMediaDataDownloaded = OnClick_All;
        }
    }

    public void	OnClick_Videos()
    {
        if ( m_IsMediaDataDownloaded )
        {
            List<Dictionary<string, object>> filteredMediaItems = FilterMediaData("Video");
            filteredMediaItems = SortMediaData(filteredMediaItems);
            FeedMediaData(filteredMediaItems);

            m_Background.color = COLOR_PURPLE;
            m_GlowImage.color = COLOR_PURPLE;
        }
        else
        {
            OnMediaDataDownloaded = OnClick_Videos;
        }
    }

    public void	OnClick_Comics()
    {
        if ( m_IsMediaDataDownloaded )
        {
            List<Dictionary<string, object>> filteredMediaItems = FilterMediaData("ComicBook");
            filteredMediaItems = SortMediaData(filteredMediaItems);
            // Comics go to their own scroller without a featured tile and keep the newest-first
            // order.
            FeedComicsData(filteredMediaItems);

            m_Background.color = COLOR_YELLOW;
            m_GlowImage.color = COLOR_YELLOW;
        }
        else
        {
            OnMediaDataDownloaded = OnClick_Comics;
        }
    }

    public void OnClick_Bios()
    {
        if ( m_IsMediaDataDownloaded )
        {
            // Bios skip SortMediaData, so character items are neither date-filtered nor reordered,
            // and only the background color changes.
            List<Dictionary<string, object>> filteredMediaItems = FilterMediaData("Character");
            FeedCharacterData(filteredMediaItems);

            m_Background.color = COLOR_GREEN;
        }
        else
        {
            OnMediaDataDownloaded = OnClick_Bios;
        }
    }

    private IEnumerator RetreiveMediaRawData()
    {
        // Defaults the pending handler to the All tab; any tab clicked during the download
        // overwrites it.
        OnMediaDataDownloaded = OnClick_All;

        m_CleanMediaData.Clear();
        WWW www = new WWW(m_SourceURLVideoAndComics);
        yield return www;

        // On a failed first request only the error popup appears; m_IsMediaDataDownloaded stays
        // false, so later tab clicks just store themselves.
        if (string.IsNullOrEmpty(www.error))
        {
            var rawMediaData = Json.Deserialize(www.text) as Dictionary<string, object>;
            // Each element of the items list is cast with as, so an element that is not a
            // dictionary is stored as null.
            var rawMediaItems = rawMediaData["items"] as List<object>;
            for (int i = 0; i < rawMediaItems.Count; ++i)
            {
                m_CleanMediaData.Add(rawMediaItems[i] as Dictionary<string, object>);
            }

            WWW charactersWww = new WWW(m_SourceURLCharacters);
            yield return charactersWww;

            // A failed character request is not reported: the flag is still set and tabs run with
            // video and comic items only.
            if (string.IsNullOrEmpty(charactersWww.error))
            {
                var rawCharacterData = Json.Deserialize(charactersWww.text) as Dictionary<string, object>;
                var rawCharacterItems = rawCharacterData["items"] as List<object>;
                for (int i = 0; i < rawCharacterItems.Count; ++i)
                {
                    m_CleanMediaData.Add(rawCharacterItems[i] as Dictionary<string, object>);
                }
            }

            m_IsMediaDataDownloaded = true;
            OnMediaDataDownloaded();
        }
        else
        {
            WindowManager.Instance.AddWindow(WindowID.ID.MessagePopup);
            MessagePopup popup = (MessagePopup)WindowManager.Instance.GetWindow(WindowID.ID.MessagePopup);
            popup.SetInfoPopup(LocalizationManager.Instance.GetString(LocID.id_DownloadError_Title), LocalizationManager.Instance.GetString(LocID.id_DownloadError_Description));
        }
    }

    private List<Dictionary<string, object>> FilterMediaData(string i_ContentType)
    {
        // Clearing is done here because every tab filters first.
        m_VideosScroller.Clear();
        m_ComicsScroller.Clear();
        m_CharactersScroller.Clear();

        List<Dictionary<string, object>> filteredMediaItems = new List<Dictionary<string, object>>();
        for ( int i = 0; i < m_CleanMediaData.Count; ++i )
        {
            // Empty i_ContentType matches everything but Character; otherwise contentType must
            // equal i_ContentType exactly, so "Video" excludes "ComicBook".
            if ( ( string.IsNullOrEmpty(i_ContentType) && m_CleanMediaData[i]["contentType"].ToString() != "Character" ) ||
                   ( m_CleanMediaData[i]["contentType"].ToString() == i_ContentType ) )
            {
                // Blank dates become DateTime.MinValue or MaxValue strings, so SortMediaData
                // treats an item without a start as already started and one without an end as
                // never ending; the change is written back into m_CleanMediaData.
                if ( string.IsNullOrEmpty(m_CleanMediaData[i]["startDate"].ToString()) )
                {
                    m_CleanMediaData[i]["startDate"] = DateTime.MinValue.ToString();
                }

                if ( string.IsNullOrEmpty(m_CleanMediaData[i]["endDate"].ToString()) )
                {
                    m_CleanMediaData[i]["endDate"] = DateTime.MaxValue.ToString();
                }

                filteredMediaItems.Add(m_CleanMediaData[i]);   
            }
        }

        return filteredMediaItems;
    }

    List<Dictionary<string, object>> SortMediaData(List<Dictionary<string, object>> i_FilteredMediaItems)
    {
        // Keeps only items whose start is not after now and whose end is not before now, comparing
        // against local DateTime.Now.
        i_FilteredMediaItems.RemoveAll(x => DateTimeUtil.Parse(x["startDate"]) > DateTime.Now || DateTimeUtil.Parse(x["endDate"]) < DateTime.Now);
        // Comparing y to x sorts descending, so an item started yesterday comes before one started
        // last week.
        i_FilteredMediaItems.Sort((x, y) => DateTimeUtil.Parse(y["startDate"]).CompareTo(DateTimeUtil.Parse(x["startDate"])));

        return i_FilteredMediaItems;
    }

    void FeedMediaData(List<Dictionary<string, object>> i_FilteredMediaItems, bool i_Shuffle = false)
    {
        m_VideosScroller.gameObject.SetActive(true);
        m_ComicsScroller.gameObject.SetActive(false);
        m_CharactersScroller.gameObject.SetActive(false);

        // Returns the item itself, or null when no item has a 6x12 thumbnail, in which case the
        // newest item stays first and is featured anyway.
        Dictionary<string, object> firstFeaturedIndex = GetFirstFeaturedIndex(i_FilteredMediaItems);
        if (firstFeaturedIndex != null)
        {
            i_FilteredMediaItems.Remove(firstFeaturedIndex);
            i_FilteredMediaItems.Insert(0, firstFeaturedIndex);
        }

        if (i_FilteredMediaItems.Count > 0)
        {
            // Index 0 always becomes the featured tile and the loop below starts at 1, so it is
            // not fed twice; an empty list feeds nothing.
            Dictionary<string, object> featuredItem = i_FilteredMediaItems[0];
            m_VideosScroller.FeedFeaturedMediaData(featuredItem);
            if (i_Shuffle)
            {
                // Shuffle happens after the featured tile is fed; the featured item is then moved
                // back to index 0 so it is not repeated in the rest.
                GenericFunctions.Shuffle(i_FilteredMediaItems);
                i_FilteredMediaItems.Remove(featuredItem);
                i_FilteredMediaItems.Insert(0, featuredItem);
            }

            for (int i = 1; i < i_FilteredMediaItems.Count; ++i)
            {
                m_VideosScroller.FeedMediaData(i_FilteredMediaItems[i]);
            }
        }
    }

    void FeedComicsData(List<Dictionary<string, object>> i_FilteredMediaItems, bool i_Shuffle = false)
    {
        m_VideosScroller.gameObject.SetActive(false);
        m_ComicsScroller.gameObject.SetActive(true);
        m_CharactersScroller.gameObject.SetActive(false);

        if ( i_Shuffle )
        {
            GenericFunctions.Shuffle(i_FilteredMediaItems);
        }

        for ( int i = 0; i < i_FilteredMediaItems.Count; ++i )
        {
            m_ComicsScroller.FeedMediaData(i_FilteredMediaItems[i]);
        }
    }

    void FeedCharacterData(List<Dictionary<string, object>> i_FilteredMediaItems)
    {
        m_VideosScroller.gameObject.SetActive(false);
        m_ComicsScroller.gameObject.SetActive(false);
        m_CharactersScroller.gameObject.SetActive(true);

        for ( int i = 0; i < i_FilteredMediaItems.Count; ++i)
        {
            // An item is fed once for each listed character name its title contains; titles
            // containing none are skipped.
            for ( int j = 0; j < CharacterBioWindow.CHARACTER_NAMES.Length; ++j )
            {
                if ( i_FilteredMediaItems[i]["title"].ToString().Contains(CharacterBioWindow.CHARACTER_NAMES[j]) )
                {
                    m_CharactersScroller.FeedMediaData(i_FilteredMediaItems[i]);
                }
            }
        }
    }

    Dictionary<string, object> GetFirstFeaturedIndex(List<Dictionary<string, object>> i_FilteredMediaItems)
    {
        List<Dictionary<string, object>> validItems = new List<Dictionary<string, object>>();
        foreach (var item in i_FilteredMediaItems)
        {
            // Only items whose thumbnails dictionary has a 6x12 entry can be featured.
            if (((Dictionary<string, object>)item["thumbnails"]).ContainsKey("6x12"))
            {
                validItems.Add(item);
            }
        }


        if (validItems.Count <= 0)
        {
            return null;
        }

        // highestPriority is the lowest priority value among the valid items.
        var orderedItems = validItems.OrderBy(x => Convert.ToDouble(x["priority"]));
        var highestPriority = Convert.ToDouble(orderedItems.First()["priority"]);

        // Compares priority values numerically, so every entry sharing that priority survives.
        validItems.RemoveAll(x => Convert.ToDouble(x["priority"]) != highestPriority);
        // At least one item remains here, since the item that gave highestPriority matches itself.
        if (validItems.Count <= 1)
        {
            return validItems[0];
        }


        // Ties on priority go to the newest startDate: priorities 2, 1, 1 keep the two items with
        // priority 1, and the later-starting one is returned.
        validItems.Sort((x, y) => DateTimeUtil.Parse(y["startDate"]).CompareTo(DateTimeUtil.Parse(x["startDate"])));
        return validItems[0];
    }
}
