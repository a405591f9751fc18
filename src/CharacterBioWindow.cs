/*
 * Shows one character's biography, chosen from a data dictionary. Setup stores the data, and
 * LoadPicture matches its "title" text against CHARACTER_NAMES to set the picture, the localized
 * name and description, and to play that character's voice line. After one yield, DelayScrollSetup
 * measures the rendered text and turns on scrolling only if it is taller than the view. Update
 * then toggles the arrows and replays the voice line every 20 seconds. One character key drives
 * three parallel switches, for name, description and voice IDs.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CharacterBioWindow : DRAVATRO.BaseWindow
{
    [SerializeField]
    private Image m_Picture;
    [SerializeField]
    private TextMeshProUGUI m_TitleLabel;
    [SerializeField]
    private TextMeshProUGUI m_DescriptionLabel;
    [SerializeField]
    private Image m_DownArrow;
    [SerializeField]
    private Image m_UpArrow;
    [SerializeField]
    private ScrollRect m_ScrollRect;
    /// <summary>
    /// Indexed in parallel with CHARACTER_NAMES, so sprite i must be the picture for name i, and
    /// the list needs at least as many entries.
    /// </summary>
    [SerializeField]
    private List<Sprite> m_CharacterSprites = new List<Sprite>();

    /// <summary>
    /// These strings are both the title substrings searched for and the keys of the three switches
    /// below.
    /// </summary>
    public static readonly string[] CHARACTER_NAMES = { "Selbevel", "Shaggy", "Velma", "Daphne", "Fred","Mystery" };
    private string m_CurrentBio;
    private const float TIME_BETWEEN_VOS = 20f;
    private float m_VOTimer;
    private Dictionary<string, object> m_Data;
    /// <summary>
    /// Set only by DelayScrollSetup once the text overflows. Until then Update leaves the arrows
    /// hidden.
    /// </summary>
    private bool m_Scrollable;

    public string Name
    {
        get { return DRAVATRO.Singleton<DRAVATRO.LocalizationManager>.Instance.GetString(GetNameLocID(m_CurrentBio)); }
    }
    public string Description
    {
        get { return DRAVATRO.Singleton<DRAVATRO.LocalizationManager>.Instance.GetString(GetDescLocID()); }
    }


    protected override void Awake()
    {
        base.Awake();
        m_UpArrow.enabled = false;
        m_DownArrow.enabled = false;
        m_ScrollRect.enabled = false;
    }

    protected override void Update()
    {
        base.Update();

        if (m_Scrollable)
        {
            // A normalized position of 1 is the top. The up arrow shows unless the view is near
            // the top, the down arrow unless it is near the bottom, and in between both show.
            m_UpArrow.enabled = (m_ScrollRect.verticalNormalizedPosition < 0.95f);
            m_DownArrow.enabled = (m_ScrollRect.verticalNormalizedPosition > 0.05f);
        }

        // Setup does not reset the timer, so the first repeat comes 20 seconds after updates
        // begin. While no character matches, the lookup gives NONE and nothing plays.
        m_VOTimer += Time.deltaTime;
        RenneVan.AudioID_Global charVOToPlay = GetVOToPlay();
        if (m_VOTimer >= TIME_BETWEEN_VOS)
        {
            m_VOTimer = 0;
            if (charVOToPlay != RenneVan.AudioID_Global.NONE)
            {
                DRAVATRO.Singleton<VOManager>.Instance.Play(charVOToPlay, VOManager.PlayMode.Interrupt);
            }
        }
    }

    public void Setup(Dictionary<string, object> i_Data)
    {
        m_Data = i_Data;
        UpdateBio();
    }

    /// <summary>
    /// Maps a character key to its full-name string ID. Any other string, including empty, yields
    /// LocID.NONE.
    /// </summary>
    public static LocID GetNameLocID(string i_CharName)
    {
        LocID locID = LocID.NONE;
        switch (i_CharName)
        {
            case "Selbevel":
                locID = LocID.id_FullName_Selbevel;
                break;

            case "Shaggy":
                locID = LocID.id_FullName_Shaggy;
                break;

            case "Velma":
                locID = LocID.id_FullName_Velma;
                break;

            case "Daphne":
                locID = LocID.id_FullName_Daphne;
                break;

            case "Fred":
                locID = LocID.id_FullName_Fred;
                break;

            case "Mystery":
                locID = LocID.id_FullName_MysteryVan;
                break;
        }
        return locID;
    }

        /// <summary>
        /// Returns the bio voice line for m_CurrentBio, or NONE when it matches no character, which
        /// Update uses to skip playback.
        /// </summary>
        private RenneVan.AudioID_Global GetVOToPlay()
    {

      RenneVan.AudioID_Global charVOToPlay = new RenneVan.AudioID_Global();

        charVOToPlay = RenneVan.AudioID_Global.NONE;

           switch (m_CurrentBio)
            {
                case "Selbevel":
                charVOToPlay = RenneVan.AudioID_Global.vo_various_characterbio_selbevel;
                    break;
 
                 case "Shaggy":
                charVOToPlay = RenneVan.AudioID_Global.vo_various_characterbio_shaggy;
                     break;

                    case "Velma":
                charVOToPlay = RenneVan.AudioID_Global.vo_various_characterbio_velma;
                    break;
 
                    case "Daphne":
                charVOToPlay = RenneVan.AudioID_Global.vo_various_characterbio_daphne;
                     break;

                    case "Fred":
                charVOToPlay = RenneVan.AudioID_Global.vo_various_characterbio_fred;
                    break;

                case "Mystery":
                charVOToPlay = RenneVan.AudioID_Global.vo_various_characterbio_mysterymachine;
                    break;
            }

        return charVOToPlay;
    }


    /// <summary>
    /// Uses the same keys as GetNameLocID but returns the bio text ID. Unmatched keys give
    /// LocID.NONE.
    /// </summary>
    private LocID GetDescLocID()
    {
        LocID locID = LocID.NONE;
        switch (m_CurrentBio)
        {
            case "Selbevel":
                locID = LocID.id_CharacterBio_Selbevel;
                break;

            case "Shaggy":
                locID = LocID.id_CharacterBio_Shaggy;
                break;

            case "Velma":
                locID = LocID.id_CharacterBio_Velma;
                break;

            case "Daphne":
                locID = LocID.id_CharacterBio_Daphne;
                break;

            case "Fred":
                locID = LocID.id_CharacterBio_Fred;
                break;

            case "Mystery":
                locID = LocID.id_CharacterBio_MysteryVan;
                break;
        }
        return locID;
    }

    private void UpdateBio()
    {
        LoadPicture();
        StartCoroutine(DelayScrollSetup());
    }

    private IEnumerator DelayScrollSetup()
    {
        // Waiting once lets the text layout update, so renderedHeight reflects the new description
        // before it is compared.
        yield return new WaitForSeconds(0);
        float size = m_DescriptionLabel.renderedHeight;
        // The content and label heights are stretched to the text height only when it exceeds the
        // view's height. Shorter text leaves scrolling off.
        if (size > m_ScrollRect.GetComponent<RectTransform>().sizeDelta.y)
        {
            m_ScrollRect.content.sizeDelta = new Vector2(m_ScrollRect.content.sizeDelta.x, size);
            m_DescriptionLabel.rectTransform.sizeDelta = new Vector2(m_DescriptionLabel.rectTransform.sizeDelta.x, size);
            m_Scrollable = true;
            m_ScrollRect.enabled = true;
        }
    }

    private void LoadPicture()
    {
        // The loop does not stop at the first match. A title such as "Fred and Daphne" sets and
        // voices Daphne (index 3), then Fred (index 4), and ends on Fred.
        for (int i = 0; i < CHARACTER_NAMES.Length; ++i)
        {
            if (m_Data["title"].ToString().Contains(CHARACTER_NAMES[i]))
            {
                m_Picture.sprite = m_CharacterSprites[i];
                m_CurrentBio = CHARACTER_NAMES[i];
                m_TitleLabel.text = Name;
                m_DescriptionLabel.text = Description;
                DRAVATRO.Singleton<VOManager>.Instance.Play(GetVOToPlay(), VOManager.PlayMode.Interrupt);
            }
        }
    }

    public void OnClick_Close()
    {
        Close(false);
        // Cleared so any later voice lookup returns NONE.
        m_CurrentBio = string.Empty;
    }
}
