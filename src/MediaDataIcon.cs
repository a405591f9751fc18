/*
 * Sets an Image's sprite to the icon for the media type of the MediaData on this object or a
 * parent, each time that tile is fed.
 */
using UnityEngine;
using UnityEngine.UI;

public class MediaDataIcon : MonoBehaviour
{
    private Image           m_Icon = null;
    private NewMediaExplorer m_MediaExplorer = null;
    private MediaData       m_MediaData = null;

    private void Start()
    {
        // Finds the explorer by object name; if no object has that name, Find returns null and
        // this line throws.
        m_MediaExplorer = GameObject.Find("MediaExplorer").GetComponent<NewMediaExplorer>();

        m_Icon = GetComponent<Image>();

        m_MediaData = GetComponentInParent<MediaData>();

        // Without a parent MediaData the icon is never updated.
        if (m_MediaData != null)
            m_MediaData.OnMediaUpdated += UpdateIcon;
    }

    private void UpdateIcon()
    {
        // NONE is not handled, so a cleared tile keeps its last icon.
        switch (m_MediaData.m_MediaType)
        {
            case MediaData.eMediaType.VIDEO:
                m_Icon.sprite = m_MediaExplorer.VideoIcon;
                break;

            case MediaData.eMediaType.COMIC_BOOK:
                m_Icon.sprite = m_MediaExplorer.ComicBookIcon;
                break;

            case MediaData.eMediaType.CHARACTER_BIO:
                m_Icon.sprite = m_MediaExplorer.CharacterBioIcon;
                break;
        }
    }
}
