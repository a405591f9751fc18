/*
 * Shows five costume-preview characters, lets the player drag costume cards onto them, and draws
 * three bonus stats (time, hints, snacks) as rows of icons. Init must run first: it instantiates
 * each character prefab under its anchor transform and totals the bonuses of the costumes
 * CostumeManager reports as used. While a card is dragged, OnDragging finds the character whose
 * box collider holds the card (or, for a character-exclusive costume, the character named in it),
 * puts a glow effect on that character and recomputes a preview total that shows gained and lost
 * stat points. OnDragged clears the glow, equips the costume through the CostumePanel, plays a
 * fashion animation and rebuilds the equipped totals. The hovered-character name, the glow
 * instance and the six stat counters are state shared by all these calls.
 */
using System.Collections.Generic;
using CostumeSystem;
using CutsceneSystem;
using DRAVATRO;
using UnityEngine;
using UnityEngine.UI;

public class CostumeCharacterPanel : MonoBehaviour
{
    /// <summary>
    /// Icons for one stat slot: empty, filled in both totals, gained only in the preview (More), or
    /// held now but lost in the preview (Less); UpdateStat chooses among them.
    /// </summary>
    [SerializeField]
    private Sprite m_IcoStatEmpty;
    [SerializeField]
    private Sprite m_IcoStatFull;
    [SerializeField]
    private Sprite m_IcoStatMore;
    [SerializeField]
    private Sprite m_IcoStatLess;

    /// <summary>
    /// One row of icons per stat; slot i is filled when the total is above i, and totals beyond the
    /// row length are cut off at it.
    /// </summary>
    [SerializeField]
    private Image[] m_StatTimeImgs;
    [SerializeField]
    private Image[] m_StatHintImgs;
    [SerializeField]
    private Image[] m_StatSnackImgs;

    /// <summary>
    /// Anchors that the character instances are parented to in InitCharacters; the instances' local
    /// position is reset to zero, so these anchors set where each character stands.
    /// </summary>
    [SerializeField]
    private Transform m_SelbevelTransform;
    [SerializeField]
    private Transform m_ShaggyTransform;
    [SerializeField]
    private Transform m_DaphneTransform;
    [SerializeField]
    private Transform m_FredTransform;
    [SerializeField]
    private Transform m_VelmaTransform;

    /// <summary>
    /// Drop zones tested by IsInside; only their world bounds in x and y decide a hit, because the
    /// card position is moved onto each collider's z.
    /// </summary>
    [SerializeField]
    private BoxCollider m_SelbevelInteractivePanel;
    [SerializeField]
    private BoxCollider m_ShaggyInteractivePanel;
    [SerializeField]
    private BoxCollider m_VelmaInteractivePanel;
    [SerializeField]
    private BoxCollider m_FredInteractivePanel;
    [SerializeField]
    private BoxCollider m_DaphneInteractivePanel;
    /// <summary>
    /// Instantiated under each direct child of every character's FashionRoot.
    /// </summary>
    [SerializeField]
    private GameObject m_CostumeFingerInputPrefab;

    /// <summary>
    /// Glow effect placed on the character that a dragged card is over.
    /// </summary>
    [Header("FX")]
    [SerializeField]
    private ResourcesAsset m_HoverFX;

    /// <summary>
    /// Scene instances made in InitCharacters; null until Init runs.
    /// </summary>
    private CostumeCharacter m_SelbevelCharacter;
    private CostumeCharacter m_ShaggyCharacter;
    private CostumeCharacter m_DaphneCharacter;
    private CostumeCharacter m_FredCharacter;
    private CostumeCharacter m_VelmaCharacter;

    /// <summary>
    /// Name of the character currently glowing from a drag, using the same strings passed to
    /// CostumeManager and EquipTo; empty means no character.
    /// </summary>
    private string m_CharacterHovering = string.Empty;
    /// <summary>
    /// Current glow instance; it is destroyed before any new one is made, so at most one exists.
    /// </summary>
    private GameObject m_CharacterHoverFXHover = null;

    /// <summary>
    /// Local scale given to every character instance; Velma's x is then negated to mirror her.
    /// </summary>
    private readonly Vector3 CHARACTER_SCALE = new Vector3(0.85f, 0.85f, 0.8f);

    /// <summary>
    /// Bonus totals of the costumes equipped now, set only by UpdateInitialStats.
    /// </summary>
    private int m_InitialStatTime = 0;
    private int m_InitialStatHint = 0;
    private int m_InitialStatSnack = 0;
    /// <summary>
    /// Preview totals for the card being dragged; equal to the initial totals when no preview is
    /// active.
    /// </summary>
    private int m_CurrentStatTime = 0;
    private int m_CurrentStatHint = 0;
    private int m_CurrentStatSnack = 0;

    /// <summary>
    /// These instances exist only after Init.
    /// </summary>
    public CostumeCharacter SelbevelCharacter { get { return m_SelbevelCharacter; } }
    public CostumeCharacter ShaggyCharacter { get { return m_ShaggyCharacter; } }
    public CostumeCharacter DaphneCharacter { get { return m_DaphneCharacter; } }
    public CostumeCharacter FredCharacter { get { return m_FredCharacter; } }
    public CostumeCharacter VelmaCharacter { get { return m_VelmaCharacter; } }

    public Transform SelbevelTransform { get { return m_SelbevelTransform; } }
    public Transform ShaggyTransform { get { return m_ShaggyTransform; } }
    public Transform DaphneTransform { get { return m_DaphneTransform; } }
    public Transform FredTransform { get { return m_FredTransform; } }
    public Transform VelmaTransform { get { return m_VelmaTransform; } }

    /// <summary>
    /// Builds the characters, then draws the stat rows from the equipped costumes; the drag
    /// handlers and glow methods use the instances created here.
    /// </summary>
    public void Init()
    {
        InitCharacters();

        UpdateInitialStats();
    }

    /// <summary>
    /// Totals each bonus type over all used costumes, then copies the totals into the preview
    /// counters, so every slot shows as Full or Empty and never as More or Less.
    /// </summary>
    private void UpdateInitialStats()
    {
        m_InitialStatTime = 0;
        m_InitialStatHint = 0;
        m_InitialStatSnack = 0;

        List<Costume> activeCostumes = new List<Costume>();
        // Costumes are looked up by name first and summed afterwards; a name listed twice is
        // counted twice.
        foreach (string costumeName in CostumeManager.Instance.GetAllCostumesUsedNames())
        {
            activeCostumes.Add(CostumeManager.Instance.GetCostume(costumeName));
        }

        foreach (Costume costume in activeCostumes)
        {
            // m_BonusType must be the exact name of a CostumeBonusType member, otherwise
            // Enum.Parse throws; bonus types other than the three below add nothing.
            CostumeBonusType bonus = (CostumeBonusType)System.Enum.Parse(typeof(CostumeBonusType), costume.Data.m_BonusType);
            switch (bonus)
            {
                case CostumeBonusType.IncreaseSelbevelSnacksReward:
                    {
                        m_InitialStatSnack += costume.Data.m_BonusValue;
                        break;
                    }
                case CostumeBonusType.IncreaseTimer:
                    {
                        m_InitialStatTime += costume.Data.m_BonusValue;
                        break;
                    }
                case CostumeBonusType.MoreHints:
                    {
                        m_InitialStatHint += costume.Data.m_BonusValue;
                        break;
                    }
                default:
                    break;
            }
        }

        m_CurrentStatTime = m_InitialStatTime;
        m_CurrentStatSnack = m_InitialStatSnack;
        m_CurrentStatHint = m_InitialStatHint;

        UpdateStatsDisplay();
    }

    /// <summary>
    /// Each row compares its equipped total with its preview total.
    /// </summary>
    private void UpdateStatsDisplay()
    {
        UpdateStat(m_InitialStatHint, m_CurrentStatHint, m_StatHintImgs);
        UpdateStat(m_InitialStatTime, m_CurrentStatTime, m_StatTimeImgs);
        UpdateStat(m_InitialStatSnack, m_CurrentStatSnack, m_StatSnackImgs);
    }

    /// <summary>
    /// Builds the preview totals for placing i_NewCostume on i_CurrentCharacter. It sums every
    /// character's owned costumes, except those the new costume would replace, then adds the new
    /// costume's own bonus. With i_Remove true, the slot-match exclusion is off and the new bonus
    /// is left out. A null costume leaves all three previews at zero.
    /// </summary>
    private void UpdateCurrentStat(CostumeData i_NewCostume, string i_CurrentCharacter, bool i_Remove)
    {
        m_CurrentStatTime = 0;
        m_CurrentStatSnack = 0;
        m_CurrentStatHint = 0;

        if (i_NewCostume != null)
        {
            // The slot type passed is the one the new costume takes on the hovered character, so
            // the same type is compared in all five calls; only the call whose name matches the
            // hovered character can drop a costume by slot.
            UpdateCurrentStatsForCharacter(i_NewCostume, i_CurrentCharacter, "SelbevelDoo", i_NewCostume.GetType(i_CurrentCharacter), i_Remove);
            UpdateCurrentStatsForCharacter(i_NewCostume, i_CurrentCharacter, "Shaggy", i_NewCostume.GetType(i_CurrentCharacter), i_Remove);
            UpdateCurrentStatsForCharacter(i_NewCostume, i_CurrentCharacter, "Daphne", i_NewCostume.GetType(i_CurrentCharacter), i_Remove);
            UpdateCurrentStatsForCharacter(i_NewCostume, i_CurrentCharacter, "Fred", i_NewCostume.GetType(i_CurrentCharacter), i_Remove);
            UpdateCurrentStatsForCharacter(i_NewCostume, i_CurrentCharacter, "Velma", i_NewCostume.GetType(i_CurrentCharacter), i_Remove);
        }

        // Example: if the hovered character's same-slot costume gave +2 hints and the new one
        // gives +3 time, the preview shows 2 fewer hints and 3 more time than counting every owned
        // costume would.
        if (i_NewCostume != null && !i_Remove)
        {
            CostumeBonusType bonus = (CostumeBonusType)System.Enum.Parse(typeof(CostumeBonusType), i_NewCostume.m_BonusType);

            switch (bonus)
            {
                case CostumeBonusType.IncreaseSelbevelSnacksReward:
                    {
                        m_CurrentStatSnack += i_NewCostume.m_BonusValue;
                        break;
                    }
                case CostumeBonusType.IncreaseTimer:
                    {
                        m_CurrentStatTime += i_NewCostume.m_BonusValue;
                        break;
                    }
                case CostumeBonusType.MoreHints:
                    {
                        m_CurrentStatHint += i_NewCostume.m_BonusValue;
                        break;
                    }
                default:
                    break;
            }
        }

        UpdateStatsDisplay();
    }

    /// <summary>
    /// Adds the bonuses of the costumes CostumeManager lists for i_CharacterName to the preview
    /// counters, skipping those the new costume would replace. The two early returns do not depend
    /// on the loop index, so they fire on the first pass and drop all of that character's costumes.
    /// A character with no costumes adds nothing either way.
    /// </summary>
    private void UpdateCurrentStatsForCharacter(
        CostumeData i_NewCostume,
        string i_CurrentCharacterName,
        string i_CharacterName,
        CostumeType i_CostumeType,
        bool i_Remove)
    {
        List<Costume> characterCostumes = CostumeManager.Instance.GetCharacterCostumes(i_CharacterName);

        for (int i = 0; i < characterCostumes.Count; i++)
        {
            CostumeType costumeType = characterCostumes[i].Data.GetType(i_CharacterName);

            // A character-exclusive costume whose m_CostumeName contains this character's name
            // replaces all of that character's costumes; this holds even when i_Remove is true.
            if (i_NewCostume.m_CharacterExclusive)
            {
                if (i_NewCostume.m_CostumeName.Contains(i_CharacterName))
                {
                    return;
                }
            }

            // A costume of type All on the hovered character likewise replaces everything that
            // character wears.
            if (i_CostumeType == CostumeType.All)
            {
                if (i_CurrentCharacterName == i_CharacterName)
                {
                    return;
                }
            }

            // Otherwise a costume is counted unless it belongs to the hovered character and has
            // the new costume's slot type during a non-remove preview. Costumes of other
            // characters always pass this test.
            if (i_CurrentCharacterName != i_CharacterName || costumeType != i_CostumeType || i_Remove)
            {
                CostumeBonusType bonus = (CostumeBonusType)System.Enum.Parse(typeof(CostumeBonusType), characterCostumes[i].Data.m_BonusType);

                switch (bonus)
                {
                    case CostumeBonusType.IncreaseSelbevelSnacksReward:
                        {
                            m_CurrentStatSnack += characterCostumes[i].Data.m_BonusValue;
                            break;
                        }
                    case CostumeBonusType.IncreaseTimer:
                        {
                            m_CurrentStatTime += characterCostumes[i].Data.m_BonusValue;
                            break;
                        }
                    case CostumeBonusType.MoreHints:
                        {
                            m_CurrentStatHint += characterCostumes[i].Data.m_BonusValue;
                            break;
                        }
                    default:
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Draws one row by comparing slot indexes with both totals. For example, initial 2 and current
    /// 4 over five images give Full, Full, More, More, Empty, while initial 3 and current 1 give
    /// Full, Less, Less, Empty, Empty.
    /// </summary>
    private void UpdateStat(int i_Initial, int i_Current, Image[] i_Imgs)
    {
        // Turning each total into the index of its last filled slot lets the tests use > and <=; a
        // total of zero or less becomes -1 or lower, so no slot counts as filled for it.
        i_Initial = i_Initial - 1;
        i_Current = i_Current - 1;

        for (int i = 0; i < i_Imgs.Length; ++i)
        {
            if (i > i_Initial && i > i_Current)
            {
                i_Imgs[i].sprite = m_IcoStatEmpty;
            }
            else if (i <= i_Initial && i > i_Current)
            {
                i_Imgs[i].sprite = m_IcoStatLess;
            }
            else if (i > i_Initial && i <= i_Current)
            {
                i_Imgs[i].sprite = m_IcoStatMore;
            }
            else
            {
                i_Imgs[i].sprite = m_IcoStatFull;
            }
        }
    }

    /// <summary>
    /// Repeats the same setup for five characters looked up by name in CutsceneManager's resources,
    /// using the same name strings as the drag handlers.
    /// </summary>
    private void InitCharacters()
    {
        CostumeCharacter prefab;
        
        prefab = DRAVATRO.Singleton<CutsceneManager>.Instance.Resources.GetCharacter("SelbevelDoo").GetComponent<CostumeCharacter>();
        // worldPositionStays is true, but local position and scale are overwritten right after, so
        // the instance sits on the anchor at CHARACTER_SCALE whatever the prefab's own transform
        // was.
        m_SelbevelCharacter = Instantiate(prefab, m_SelbevelTransform, true);
        m_SelbevelCharacter.transform.localPosition = Vector3.zero;
        m_SelbevelCharacter.transform.localScale = CHARACTER_SCALE;
        // Each character starts on the Fashion animator trigger with its CutsceneCharacter
        // collider switched off; drop detection here uses the separate panel colliders instead.
        m_SelbevelCharacter.Animator.SetTrigger("Fashion");
        m_SelbevelCharacter.GetComponent<CutsceneCharacter>().ActivateCollider(false);
        m_SelbevelCharacter.OnUnequip += OnCostume_Unequip;
        // Only direct children of FashionRoot get a finger-input instance, not deeper descendants.
        for (int i = 0; i < m_SelbevelCharacter.FashionRoot.transform.childCount; i++)
        {
            Instantiate(m_CostumeFingerInputPrefab, m_SelbevelCharacter.FashionRoot.transform.GetChild(i));
        }

        prefab = DRAVATRO.Singleton<CutsceneManager>.Instance.Resources.GetCharacter("Shaggy").GetComponent<CostumeCharacter>();
        m_ShaggyCharacter = Instantiate(prefab, m_ShaggyTransform, true);
        m_ShaggyCharacter.transform.localPosition = Vector3.zero;
        m_ShaggyCharacter.transform.localScale = CHARACTER_SCALE;
        m_ShaggyCharacter.Animator.SetTrigger("Fashion");
        m_ShaggyCharacter.GetComponent<CutsceneCharacter>().ActivateCollider(false);
        m_ShaggyCharacter.OnUnequip += OnCostume_Unequip;
        for (int i = 0; i < m_ShaggyCharacter.FashionRoot.transform.childCount; i++)
        {
            Instantiate(m_CostumeFingerInputPrefab, m_ShaggyCharacter.FashionRoot.transform.GetChild(i));
        }

        prefab = DRAVATRO.Singleton<CutsceneManager>.Instance.Resources.GetCharacter("Daphne").GetComponent<CostumeCharacter>();
        m_DaphneCharacter = Instantiate(prefab, m_DaphneTransform, true);
        m_DaphneCharacter.transform.localPosition = Vector3.zero;
        m_DaphneCharacter.transform.localScale = CHARACTER_SCALE;
        m_DaphneCharacter.Animator.SetTrigger("Fashion");
        m_DaphneCharacter.GetComponent<CutsceneCharacter>().ActivateCollider(false);
        m_DaphneCharacter.OnUnequip += OnCostume_Unequip;
        for (int i = 0; i < m_DaphneCharacter.FashionRoot.transform.childCount; i++)
        {
            Instantiate(m_CostumeFingerInputPrefab, m_DaphneCharacter.FashionRoot.transform.GetChild(i));
        }

        prefab = DRAVATRO.Singleton<CutsceneManager>.Instance.Resources.GetCharacter("Fred").GetComponent<CostumeCharacter>();
        m_FredCharacter = Instantiate(prefab, m_FredTransform, true);
        m_FredCharacter.transform.localPosition = Vector3.zero;
        m_FredCharacter.transform.localScale = CHARACTER_SCALE;
        m_FredCharacter.Animator.SetTrigger("Fashion");
        m_FredCharacter.GetComponent<CutsceneCharacter>().ActivateCollider(false);
        m_FredCharacter.OnUnequip += OnCostume_Unequip;
        for (int i = 0; i < m_FredCharacter.FashionRoot.transform.childCount; i++)
        {
            Instantiate(m_CostumeFingerInputPrefab, m_FredCharacter.FashionRoot.transform.GetChild(i));
        }

        prefab = DRAVATRO.Singleton<CutsceneManager>.Instance.Resources.GetCharacter("Velma").GetComponent<CostumeCharacter>();
        m_VelmaCharacter = Instantiate(prefab, m_VelmaTransform, true);
        m_VelmaCharacter.transform.localPosition = Vector3.zero;
        m_VelmaCharacter.transform.localScale = CHARACTER_SCALE;
        // Negating x mirrors Velma; SetCharacterHover reads the sign of this value to flip her
        // glow back.
        m_VelmaCharacter.transform.localScale = new Vector3(-m_VelmaCharacter.transform.localScale.x, m_VelmaCharacter.transform.localScale.y, m_VelmaCharacter.transform.localScale.z);
        m_VelmaCharacter.Animator.SetTrigger("Fashion");
        m_VelmaCharacter.GetComponent<CutsceneCharacter>().ActivateCollider(false);
        m_VelmaCharacter.OnUnequip += OnCostume_Unequip;
        for (int i = 0; i < m_VelmaCharacter.FashionRoot.transform.childCount; i++)
        {
            Instantiate(m_CostumeFingerInputPrefab, m_VelmaCharacter.FashionRoot.transform.GetChild(i));
        }
    }

    /// <summary>
    /// Replaces the glow: any existing instance is destroyed, then for a non-null character a new
    /// one is parented under it at a fixed local offset and moved to the UI layer. Passing null
    /// only clears the glow.
    /// </summary>
    private void SetCharacterHover(CostumeCharacter i_HoveredCharacter)
    {
        if (m_CharacterHoverFXHover != null)
        {
            Destroy(m_CharacterHoverFXHover);
        }

        if (i_HoveredCharacter != null)
        {
            m_CharacterHoverFXHover = m_HoverFX.Instantiate<GameObject>(i_HoveredCharacter.transform, true);
            // The 0.01 scale takes the sign of the character's x scale, so under Velma's negated x
            // the product is positive and the effect is not mirrored.
            float scale = i_HoveredCharacter.transform.localScale.x > 0 ? 0.01f : -0.01f;
            m_CharacterHoverFXHover.transform.localScale = new Vector3(scale, 0.01f, 0.01f);
            m_CharacterHoverFXHover.transform.localPosition = new Vector3(0f, 2.45f, 10f);

            GenericFunctions.SetLayerRecursively(m_CharacterHoverFXHover, "UI");
        }
    }

    /// <summary>
    /// Checks whether the card's pivot lies in the collider's axis-aligned world bounds. Copying
    /// the collider's z into the point makes the test depend only on x and y, so a UI card at
    /// another depth can still hit.
    /// </summary>
    private bool IsInside(RectTransform i_Sender, Collider i_Receiver)
    {
        Vector3 pivot = i_Sender.position;
        pivot.z = i_Receiver.transform.position.z;
        return i_Receiver.bounds.Contains(pivot);
    }

    /// <summary>
    /// Shows the glow without a drag and without setting m_CharacterHovering, so a later drag
    /// treats no character as hovered.
    /// </summary>
    public void ForceSelbevelGlowFX()
    {
        SetCharacterHover(m_SelbevelCharacter);
    }

    public void ForceShaggyGlowFX()
    {
        SetCharacterHover(m_ShaggyCharacter);
    }

    /// <summary>
    /// Clears only the glow; m_CharacterHovering is left unchanged.
    /// </summary>
    public void CancelGlowFX()
    {
        SetCharacterHover(null);
    }

    public void OnCostume_Unequip(CostumeCharacter i_Character)
    {
    }

    /// <summary>
    /// Called repeatedly during a drag. The helper sets m_CharacterHovering and the preview when
    /// the card reaches a new character, then returns that name. The result therefore differs from
    /// m_CharacterHovering only when a standard card has left every panel, and that case drops the
    /// glow and recomputes the preview with i_Remove true.
    /// </summary>
    public void OnDragging(CostumePanel i_CostumePanel)
    {
        CostumeData costume = i_CostumePanel.CostumeObject;
        RectTransform rect = costume.GetComponent<RectTransform>();

        string newHovered = string.Empty;
        if (costume.m_CharacterExclusive)
        {
            newHovered = OnDraggingExclusiveCostume(rect, costume);
        }
        else
        {
            newHovered = OnDraggingStandardCostume(rect, costume);
        }

        if (newHovered != m_CharacterHovering)
        {
            SetCharacterHover(null);
            m_CharacterHovering = string.Empty;
            // m_CharacterHovering is already empty here, so the recomputation treats no character
            // as hovered.
            UpdateCurrentStat(costume, m_CharacterHovering, true);
        }
    }

    /// <summary>
    /// Tests the panels in a fixed order and stops at the first hit, so where colliders overlap the
    /// earlier character wins. The glow and preview change only when the hit character changes,
    /// which avoids recreating the glow on every call.
    /// </summary>
    private string OnDraggingStandardCostume(RectTransform rect, CostumeData costumeData)
    {
        if (IsInside(rect, m_SelbevelInteractivePanel))
        {
            if (m_CharacterHovering != "SelbevelDoo")
            {
                SetCharacterHover(m_SelbevelCharacter);
                m_CharacterHovering = "SelbevelDoo";
                UpdateCurrentStat(costumeData, "SelbevelDoo", false);
            }

            return "SelbevelDoo";
        }

        if (IsInside(rect, m_ShaggyInteractivePanel))
        {
            if (m_CharacterHovering != "Shaggy")
            {
                SetCharacterHover(m_ShaggyCharacter);
                m_CharacterHovering = "Shaggy";
                UpdateCurrentStat(costumeData, "Shaggy", false);
            }

            return "Shaggy";
        }

        if (IsInside(rect, m_FredInteractivePanel))
        {
            if (m_CharacterHovering != "Fred")
            {
                SetCharacterHover(m_FredCharacter);
                m_CharacterHovering = "Fred";
                UpdateCurrentStat(costumeData, "Fred", false);
            }

            return "Fred";
        }

        if (IsInside(rect, m_DaphneInteractivePanel))
        {
            if (m_CharacterHovering != "Daphne")
            {
                SetCharacterHover(m_DaphneCharacter);
                m_CharacterHovering = "Daphne";
                UpdateCurrentStat(costumeData, "Daphne", false);
            }

            return "Daphne";
        }

        if (IsInside(rect, m_VelmaInteractivePanel))
        {
            if (m_CharacterHovering != "Velma")
            {
                SetCharacterHover(m_VelmaCharacter);
                m_CharacterHovering = "Velma";
                UpdateCurrentStat(costumeData, "Velma", false);
            }

            return "Velma";
        }

       // The card is outside every panel; OnDragging uses this empty result to clear the hover.
       return string.Empty;
    }

    /// <summary>
    /// Ignores the card position: on the first call, the glow goes to the character whose name
    /// appears in the Unity object name of costumeData. After that, every check fails on the
    /// m_CharacterHovering test and the current name is returned, so the glow stays for the whole
    /// drag.
    /// </summary>
    private string OnDraggingExclusiveCostume(RectTransform rect, CostumeData costumeData)
    {
        if (costumeData.name.Contains("SelbevelDoo") && m_CharacterHovering != "SelbevelDoo")
        {
            SetCharacterHover(m_SelbevelCharacter);
            m_CharacterHovering = "SelbevelDoo";
            UpdateCurrentStat(costumeData, "SelbevelDoo", false);
            return "SelbevelDoo";
        }

        if (costumeData.name.Contains("Shaggy") && m_CharacterHovering != "Shaggy")
        {
            SetCharacterHover(m_ShaggyCharacter);
            m_CharacterHovering = "Shaggy";
            UpdateCurrentStat(costumeData, "Shaggy", false);
            return "Shaggy";
        }

        if (costumeData.name.Contains("Fred") && m_CharacterHovering != "Fred")
        {
            SetCharacterHover(m_FredCharacter);
            m_CharacterHovering = "Fred";
            UpdateCurrentStat(costumeData, "Fred", false);
            return "Fred";
        }

        if (costumeData.name.Contains("Daphne") && m_CharacterHovering != "Daphne")
        {
            SetCharacterHover(m_DaphneCharacter);
            m_CharacterHovering = "Daphne";
            UpdateCurrentStat(costumeData, "Daphne", false);
            return "Daphne";
        }

        if (costumeData.name.Contains("Velma") && m_CharacterHovering != "Velma")
        {
            SetCharacterHover(m_VelmaCharacter);
            m_CharacterHovering = "Velma";
            UpdateCurrentStat(costumeData, "Velma", false);
            return "Velma";
        }

        // With no new match, returning the current name stops OnDragging from clearing the hover;
        // if nothing ever matched, this value is empty.
        return m_CharacterHovering;
    }

    /// <summary>
    /// Ends a drag. The glow and hover name are cleared before equipping. UpdateInitialStats then
    /// re-reads the used costumes from CostumeManager and resets the preview, removing any More or
    /// Less icons. Returns null when the card was dropped outside every panel.
    /// </summary>
    public CostumeData OnDragged(CostumePanel i_CostumePanel)
    {
        SetCharacterHover(null);
        m_CharacterHovering = string.Empty;

        CostumeData costume = i_CostumePanel.CostumeObject;
        RectTransform rect = costume.GetComponent<RectTransform>();
        CostumeData equippedcostume = null;

        equippedcostume = costume.m_CharacterExclusive
            ? OnDraggedExclusiveCostume(rect, costume, i_CostumePanel)
            : OnDraggedStandardCostume(rect, i_CostumePanel);

        UpdateInitialStats();
        return equippedcostume;
    }

    /// <summary>
    /// The five checks are separate ifs with no early exit, so where colliders overlap the card is
    /// equipped to each containing character and the result of the last one is returned. The
    /// trigger name is Fashion. followed by the m_Type text of costumePanel.Costume, not of the
    /// dragged object.
    /// </summary>
    private CostumeData OnDraggedStandardCostume(RectTransform rect, CostumePanel costumePanel)
    {
        CostumeData costume = null;

        if (IsInside(rect, m_SelbevelInteractivePanel))
        {
            costume = costumePanel.EquipTo("SelbevelDoo");
            m_SelbevelCharacter.Animator.SetTrigger("Fashion." + costumePanel.Costume.Data.m_Type);
        }

        if (IsInside(rect, m_ShaggyInteractivePanel))
        {
            costume = costumePanel.EquipTo("Shaggy");
            m_ShaggyCharacter.Animator.SetTrigger("Fashion." + costumePanel.Costume.Data.m_Type);
        }

        if (IsInside(rect, m_VelmaInteractivePanel))
        {
            costume = costumePanel.EquipTo("Velma");
            m_VelmaCharacter.Animator.SetTrigger("Fashion." + costumePanel.Costume.Data.m_Type);
        }

        if (IsInside(rect, m_FredInteractivePanel))
        {
            costume = costumePanel.EquipTo("Fred");
            m_FredCharacter.Animator.SetTrigger("Fashion." + costumePanel.Costume.Data.m_Type);
        }

        if (IsInside(rect, m_DaphneInteractivePanel))
        {
            costume = costumePanel.EquipTo("Daphne");
            m_DaphneCharacter.Animator.SetTrigger("Fashion." + costumePanel.Costume.Data.m_Type);
        }

        return costume;
    }

    /// <summary>
    /// A drop on any of the five panels counts. The card goes to the character whose name appears
    /// in m_CostumeName, not to the panel that was hit, and that character always plays the
    /// Fashion.Body trigger.
    /// </summary>
    private CostumeData OnDraggedExclusiveCostume(RectTransform rect, CostumeData costume, CostumePanel costumePanel)
    {
        if (IsInside(rect, m_SelbevelInteractivePanel) || IsInside(rect, m_ShaggyInteractivePanel) || 
            IsInside(rect, m_FredInteractivePanel) || IsInside(rect, m_DaphneInteractivePanel) || IsInside(rect, m_VelmaInteractivePanel))
        {
            // Each later check reads m_CostumeName from the value EquipTo returned, because
            // costume is reassigned on every match.
            if (costume.m_CostumeName.Contains("SelbevelDoo"))
            {
                costume = costumePanel.EquipTo("SelbevelDoo");
                m_SelbevelCharacter.Animator.SetTrigger("Fashion.Body");
            }

            if (costume.m_CostumeName.Contains("Shaggy"))
            {
                costume = costumePanel.EquipTo("Shaggy");
                m_ShaggyCharacter.Animator.SetTrigger("Fashion.Body");
            }

            if (costume.m_CostumeName.Contains("Fred"))
            {
                costume = costumePanel.EquipTo("Fred");
                m_FredCharacter.Animator.SetTrigger("Fashion.Body");
            }

            if (costume.m_CostumeName.Contains("Daphne"))
            {
                costume = costumePanel.EquipTo("Daphne");
                m_DaphneCharacter.Animator.SetTrigger("Fashion.Body");
            }

            if (costume.m_CostumeName.Contains("Velma"))
            {
                costume = costumePanel.EquipTo("Velma");
                m_VelmaCharacter.Animator.SetTrigger("Fashion.Body");
            }
        }
        else
        {
            // Outside all panels nothing is equipped, and OnDragged passes null back.
            return null;
        }

        return costume;
    }
}
