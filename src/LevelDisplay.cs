/*
 * Draws one level node of the current mystery's map. Init reads the location at the given index;
 * sets the minigame icon, bonanza coin marker and number labels; then calls UpdateDisplay to show
 * the locked or active look, evidence, stars and snack box. ShowStars both reads and advances the
 * location's progress state, and raises OnProgress when something new was found. Init must run
 * before UpdateDisplay, Enable or ShowStars, since those use m_Location and m_LevelAnimator.
 * TriggerGolden and TriggerBoxFound play the matching entry animations on request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DRAVATRO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using RenneVan;

public class LevelDisplay : MonoBehaviour
{
    [SerializeField] private List<TextMeshProUGUI> m_IndexLabels = new List<TextMeshProUGUI>();

    [SerializeField] private Sprite m_CompletedSprite;
    [SerializeField] private TextMeshProUGUI m_TypeLabel;
    [SerializeField] private ResultStarDisplay[] m_Stars;
    [SerializeField] private Image m_Box;

    [SerializeField] private GameObject m_ActiveLevelObject;
    [SerializeField] private GameObject m_LockedLevelObject;

    [SerializeField] private Animator m_SelbevelBoxAnimator;
    [SerializeField] private GameObject m_SelbevelBoxFX;
    [SerializeField] private GameObject m_SelbevelSnackPanel;
    [SerializeField] private GameObject m_StarsPanel;
    [SerializeField] private Image m_MinigameIcon;

    [SerializeField] private Image m_Picture;
    [SerializeField] private Image m_LockedPicture;

    [SerializeField] private GameObject m_TitleObject;

    [SerializeField] private RectTransform m_Rope;
    [SerializeField] private Animator m_PinAnimator;
    /// <summary>
    /// Mirrors the last Enable call: UNLOCKED when the active object is shown, LOCKED otherwise.
    /// </summary>
    [SerializeField] private LevelDisplay.eLevelLockState m_LockState = eLevelLockState.LOCKED;

    [SerializeField] private Image[] m_Evidences = new Image[0];
    [SerializeField] private Animator[] m_EvidencesAnimators = new Animator[0];
    [SerializeField] private GameObject m_BonanzaCoinObject;
    
    // Sprites of the Minigames Icons
    [SerializeField, Header("Minigames Icons")]
    private Sprite m_CutsceneIcon;
    [SerializeField] private Sprite m_HiddenObjectIcon;
    [SerializeField] private Sprite m_FlashlightSearchIcon;
    [SerializeField] private Sprite m_SnackTimeIcon;
    [SerializeField] private Sprite m_PuzzleIcon;
    [SerializeField] private Sprite m_FredsTrapIcon;
    [SerializeField] private Sprite m_CupsShuffleIcon;
    [SerializeField] private Sprite m_SandwichTowerIcon;
    
    /// <summary>
    /// Stays -1 until Init. It indexes the mystery's Locations list and is shown 1-based in the
    /// labels.
    /// </summary>
    [HideInInspector] public int m_LevelIndex = -1;
    /// <summary>
    /// Rebuilt on each ShowStars call with the star displays whose stars were just unlocked.
    /// </summary>
    [HideInInspector] public List<ResultStarDisplay> m_StarsUnlocked = new List<ResultStarDisplay>();
    
    /// <summary>
    /// Set by ShowStars when every star is unlocked and at least one of them is new in that call.
    /// </summary>
    [HideInInspector] public bool m_BoxUnlocked;
    /// <summary>
    /// Set by ShowStars when it consumes the box feedback state; nothing here resets it.
    /// </summary>
    [HideInInspector] public bool m_BoxFound;

    private Location m_Location;
    private Animator m_LevelAnimator;
    /// <summary>
    /// Limits Unlock to a single effect per display instance.
    /// </summary>
    private bool m_JustUnlocked;

    public Action<LevelDisplay> OnClicked;
    /// <summary>
    /// Raised by UpdateDisplay when the location was flagged to unlock.
    /// </summary>
    public Action<LevelDisplay> OnNeedUnlock;
    /// <summary>
    /// Raised by ShowStars when new stars, a newly completed star set or a newly found box should
    /// be shown.
    /// </summary>
    public Action<LevelDisplay> OnProgress;

    public Image[] Evidences
    {
        get
        {
            return m_Evidences;
        }
    }

    public Animator[] EvidencesAnimators
    {
        get
        {
            return m_EvidencesAnimators;
        }
    }

    public Location Location
    {
        get
        {
            return m_Location;
        }
    }

    public RectTransform Rope
    {
        get
        {
            return m_Rope;
        }
    }

    public GameObject TitleObject
    {
        get
        {
            return m_TitleObject;
        }
    }

    public LevelDisplay.eLevelLockState LockState
    {
        get
        {
            return m_LockState;
        }
    }

    public void Init(int i_LevelIndex)
    {
        this.m_LevelIndex = i_LevelIndex;
        m_Location = MysteryManager.Instance.CurrentMystery.Locations[m_LevelIndex];
        // The location type is text parsed by enum name; Enum.Parse throws if it matches no
        // eMinigameType member.
        MysteryUtility.eMinigameType gameType = (MysteryUtility.eMinigameType) System.Enum.Parse(typeof(MysteryUtility.eMinigameType), m_Location.Data.m_Type);
        m_MinigameIcon.sprite = GetMinigameSprite(gameType);
        ShowBonanzaIcons(gameType);
        for (int i = 0; i < m_IndexLabels.Count; i++)
        {
            // Every index label shows the same 1-based number; for example, index 0 shows 1.
            m_IndexLabels[i].text = (i_LevelIndex + 1).ToString();
        }
        // The animator lives on the active object and must be fetched before UpdateDisplay, which
        // can trigger it through Enable.
        this.m_LevelAnimator = this.m_ActiveLevelObject.GetComponent<Animator>();
        this.UpdateDisplay();
    }

    /// <summary>
    /// Copies the evidence images, picture and title from another display, then destroys that
    /// display's GameObject; a null source does nothing. This display's Evidences is indexed by the
    /// source's count, so it needs at least as many entries.
    /// </summary>
    public void CloneFrom(LevelDisplay i_Display)
    {
        if (i_Display != null)
        {
            // Evidences
            for (int i = 0; i < i_Display.Evidences.Length; i++)
            {
                this.Evidences[i].gameObject.SetActive(i_Display.Evidences[i].gameObject.activeSelf);
                if (this.Evidences[i].gameObject.activeSelf)
                    CloneImage(i_Display.Evidences[i], this.Evidences[i]);
            }

            // Pic
            if (i_Display.m_Picture != null && i_Display.m_Picture.gameObject.activeSelf)
            {
                // The same picture goes into both the active and the locked picture, so the level
                // shows it in either lock state.
                CloneImage(i_Display.m_Picture, m_Picture);
                CloneImage(i_Display.m_Picture, m_LockedPicture);
                m_Picture.gameObject.SetActive(true);
                m_LockedPicture.gameObject.SetActive(true);
            }

            if (i_Display.TitleObject != null && i_Display.TitleObject.activeSelf)
            {
                // The title is a new copy under the active object, with the source's local scale,
                // position and rotation copied over. m_TitleObject now refers to this copy.
                m_TitleObject = Instantiate(i_Display.TitleObject);
                m_TitleObject.transform.SetParent(m_ActiveLevelObject.transform);
                m_TitleObject.transform.localScale = i_Display.TitleObject.transform.localScale;
                m_TitleObject.transform.localPosition = i_Display.TitleObject.transform.localPosition;
                m_TitleObject.transform.localRotation = i_Display.TitleObject.transform.localRotation;
            }


            Destroy(i_Display.gameObject);
        }
    }

    /// <summary>
    /// Copies size, sprite, local position and local rotation; colour and scale are left unchanged.
    /// </summary>
    private void CloneImage(Image i_Source, Image i_Destination)
    {
        float x = i_Source.rectTransform.sizeDelta.x;
        float y = i_Source.rectTransform.sizeDelta.y;
        i_Destination.rectTransform.sizeDelta = new Vector2(x, y);
        i_Destination.sprite = i_Source.sprite;
        i_Destination.transform.localPosition = i_Source.transform.localPosition;
        i_Destination.transform.localRotation = i_Source.transform.localRotation;
    }

    public void UpdateDisplay()
    {
        if (this.m_TypeLabel != null)
            this.m_TypeLabel.text = this.m_Location.Data.m_Type;

        this.Enable(!this.m_Location.m_Locked);
        this.ShowEvidences(this.m_Location.m_Completed);
        this.ShowStars();
        // A location that is unlocked but not yet completed is marked as the current level.
        if (!this.m_Location.m_Locked && !this.m_Location.m_Completed)
        {
            this.SetAsCurrentLevel();
        }

        // Consumes a pending unlock by clearing the flag, marking the location unlocked and
        // raising OnNeedUnlock. Enable already ran above, so a location that was still locked
        // keeps its locked look until something such as Unlock redraws it.
        if(this.m_Location.m_ToUnlock)
        {
            this.m_Location.m_ToUnlock = false;
            this.m_Location.m_Locked = false;

            if (this.OnNeedUnlock != null)
                this.OnNeedUnlock(this);
        }
    }

    public void OnClick()
    {
        if (OnClicked != null)
            OnClicked(this);
    }

    /// <summary>
    /// Switches between the active and locked objects. Enabling always sets the IN trigger, even
    /// when the level was already enabled.
    /// </summary>
    public void Enable(bool i_Enabled = true)
    {
        this.m_ActiveLevelObject.SetActive(i_Enabled);
        this.m_LockedLevelObject.SetActive(!i_Enabled);
        if (i_Enabled)
        {
            this.m_LockState = eLevelLockState.UNLOCKED;
            this.m_LevelAnimator.SetTrigger("IN");
        }
        else
            this.m_LockState = eLevelLockState.LOCKED;
    }
    
    /// <summary>
    /// Hidden evidence is made transparent with Color.clear rather than deactivated. Triggers are
    /// set only when both the active object and that evidence's animator object are active.
    /// m_EvidencesAnimators must be at least as long as m_Evidences.
    /// </summary>
    public void ShowEvidences(bool i_Show = true)
    {
        for (int i = 0; i < m_Evidences.Length; i++)
        {
            if (i_Show)
            {
                this.m_Evidences[i].color = Color.white;
                if (m_ActiveLevelObject.activeSelf && m_EvidencesAnimators[i].gameObject.activeSelf)
                    m_EvidencesAnimators[i].SetTrigger("IDLEIN");
            }
            else
            {
                this.m_Evidences[i].color = Color.clear;
                if (m_ActiveLevelObject.activeSelf && m_EvidencesAnimators[i].gameObject.activeSelf)
                    m_EvidencesAnimators[i].SetTrigger("IDLEOUT");
            }
        }
    }

    public void ShowStars()
    {
        // A location whose first star type parses to Empty has no stars: only the stars panel is
        // hidden, and the box handling and OnProgress are skipped.
        if ((StarType)(System.Enum.Parse(typeof(StarType), this.m_Location.Data.m_Star1.m_Type)) ==
            StarType.Empty)
        {
            this.m_StarsPanel.SetActive(false);
            return;
        }
        
        bool shouldProgress = false;
        m_StarsUnlocked = new List<ResultStarDisplay>();
        int starsUnlocked = 0;
        
        for (int i = 0; i < this.m_Stars.Length; i++)
        {
            // State 1 means unlocked but not yet shown, and 2 means shown. Changing 1 to 2 here
            // reports each new star only on the first ShowStars call that sees it.
            if (this.m_Location.m_Stars[i] == 1) // Star Just Unlocked
            {
                this.m_StarsUnlocked.Add(this.m_Stars[i]);
                this.m_Location.m_Stars[i] = 2;
                shouldProgress = true;
            }
            else if (this.m_Location.m_Stars[i] == 2) // Already Unlocked Star
            {
                if(m_ActiveLevelObject.activeSelf)
                    this.m_Stars[i].m_Animator.SetTrigger("IDLEIN");
            }

            // The total comes from the location's own IsStarUnlocked, counted separately from the
            // 1 and 2 states above.
            if (this.m_Location.IsStarUnlocked(i)) // Already Unlocked Star
            {    
                starsUnlocked++;
            }
        }

        // The golden idle is used only when every star was already shown before this call. For
        // example, with three stars per level in states 2, 2, 1, the count is 3 but one star is
        // new, so IdleIncomplete plays and m_BoxUnlocked becomes true instead.
        if (starsUnlocked == Location.STARS_PER_LEVEL && m_StarsUnlocked.Count == 0)
        {
            if (m_ActiveLevelObject.activeSelf)
                this.m_LevelAnimator.SetTrigger("IdleGolden");
        }
        else
        {
            if (m_ActiveLevelObject.activeSelf)
                this.m_LevelAnimator.SetTrigger("IdleIncomplete");
        }

        this.m_BoxUnlocked = starsUnlocked == Location.STARS_PER_LEVEL && this.m_StarsUnlocked.Count > 0;
        shouldProgress |= this.m_BoxUnlocked;

        if (starsUnlocked == Location.STARS_PER_LEVEL && m_StarsUnlocked.Count == 0)
        {
            if (this.m_Location.m_SelbevelSnackMode == Location.SelbevelSnackMode.REWARD || this.m_Location.m_SelbevelSnackMode == Location.SelbevelSnackMode.MINIGAME_FEEDBACK)
            {
                // Box Is already unlocked
                if (m_ActiveLevelObject.activeSelf)
                {
                    m_SelbevelBoxAnimator.SetTrigger("UnlockedIDLE");
                    m_SelbevelBoxFX.SetActive(true);
                }
            }

        }

        // MINIGAME_FEEDBACK is consumed here by moving the location to MINIGAME_SNACK and setting
        // m_BoxFound, so the newly found box is reported once.
        if (this.m_Location.m_SelbevelSnackMode == Location.SelbevelSnackMode.MINIGAME_FEEDBACK) // Box Just Found
        {
            this.m_BoxFound = true;
            shouldProgress = true;
            this.m_Location.m_SelbevelSnackMode = Location.SelbevelSnackMode.MINIGAME_SNACK;
        }

        // m_BoxFound has just been set in the case above, so the static found idle appears only
        // for a box found on an earlier pass.
        if (this.m_Location.m_SelbevelSnackMode == Location.SelbevelSnackMode.MINIGAME_SNACK && !this.m_BoxFound)
        {
            // Box is already found
            if (m_ActiveLevelObject.activeSelf)
                this.m_SelbevelBoxAnimator.SetTrigger("FoundIDLE");
        }

        if (shouldProgress)
        {
            if (this.OnProgress != null)
                this.OnProgress(this);
        }
    }

    /// <summary>
    /// Plays the golden and box-unlocked entry animations and turns the box effect on. Unlike the
    /// idle triggers in ShowStars, it does not check whether the active object is shown.
    /// </summary>
    public void TriggerGolden()
    {
        this.m_LevelAnimator.SetTrigger("Golden");
        this.m_SelbevelBoxAnimator.SetTrigger("UnlockedIN");
        this.m_SelbevelBoxFX.SetActive(true);
    }

    /// <summary>
    /// Hides the box effect and starts StopSelbevelBoxFX, which sets OUT on the effect's Animator
    /// after three seconds.
    /// </summary>
    public void TriggerBoxFound()
    {
        this.m_SelbevelBoxAnimator.SetTrigger("FoundIN");
        this.m_SelbevelBoxFX.SetActive(false);
        StartCoroutine(StopSelbevelBoxFX());
    }

    /// <summary>
    /// Clears both lock flags on the location, shows the active object and plays the pin
    /// activation. Does nothing before Init or after the first successful call.
    /// </summary>
    public void Unlock()
    {
        if (m_Location != null && !this.m_JustUnlocked)
        {
            this.m_Location.m_ToUnlock = false;
            this.m_Location.m_Locked = false;

            this.Enable();
            this.m_PinAnimator.SetTrigger("Activate");
            this.m_JustUnlocked = true;
        }
    }

    public void SetAsCurrentLevel()
    {
        this.m_PinAnimator.SetTrigger("CurrentLevel");
    }

    /// <summary>
    /// Both door-shuffle types share the cups shuffle icon. Any type without a case returns null,
    /// which leaves the icon image without a sprite.
    /// </summary>
    private Sprite GetMinigameSprite(MysteryUtility.eMinigameType i_Type)
    {
        if (i_Type == MysteryUtility.eMinigameType.CUTSCENE)
        {
            return m_CutsceneIcon;
        }
        if (i_Type == MysteryUtility.eMinigameType.DOOR_SHUFFLE ||
            i_Type == MysteryUtility.eMinigameType.BATMAN_DOOR_SHUFFLE)
        {
            return m_CupsShuffleIcon;
        }
        if (i_Type == MysteryUtility.eMinigameType.FLASHLIGHT_SEARCH)
        {
            return m_FlashlightSearchIcon;
        }
        if (i_Type == MysteryUtility.eMinigameType.HIDDEN_OBJECTS)
        {
            return m_HiddenObjectIcon;
        }
        if (i_Type == MysteryUtility.eMinigameType.PUZZLE)
        {
            return m_PuzzleIcon;
        }
        if (i_Type == MysteryUtility.eMinigameType.SANDWICH_TOWER)
        {
            return m_SandwichTowerIcon;
        }
        if (i_Type == MysteryUtility.eMinigameType.SNACK_TIME)
        {
            return m_SnackTimeIcon;
        }
        if (i_Type == MysteryUtility.eMinigameType.TRAP)
        {
            return m_FredsTrapIcon;
        }
        return null;
    }

    private IEnumerator StopSelbevelBoxFX()
    {
        yield return new WaitForSeconds(3.0f);

        m_SelbevelBoxFX.GetComponent<Animator>().SetTrigger("OUT");
    }

    /// <summary>
    /// The coin marker starts hidden. It shows only for hidden-object levels during a bonanza event
    /// whose minigame data has hidden bonanza coins not yet earned at this location. The cast
    /// expects hidden-object locations to carry HiddenObjectsMinigameData.
    /// </summary>
    private void ShowBonanzaIcons(MysteryUtility.eMinigameType i_GameType)
    {
        m_BonanzaCoinObject.SetActive(false);

        if (i_GameType == MysteryUtility.eMinigameType.HIDDEN_OBJECTS)
        {
            HiddenObjectsMinigameData hiddenObjsData = (HiddenObjectsMinigameData) m_Location.Data.m_Minigame;
            m_BonanzaCoinObject.SetActive(CostumeBonanzaManager.IsDuringBonanzaEvent() && hiddenObjsData.NumberOfHiddenBonanzaCoins > 0 && !m_Location.m_BonanzaCoinsEarned);
        }

    }
    
    
    public enum eLevelLockState
    {
        UNLOCKED,
        LOCKED,
    }
}
