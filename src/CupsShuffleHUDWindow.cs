/*
 * Drives the cups-shuffle minigame HUD from events raised by its manager. SetManager stores the
 * manager and subscribes seven handlers, and OnDestroy removes the same seven. A new round resets
 * the character card to a default face and "?". The search phase shows the bottom panel and the
 * running phase hides it. Each chosen character updates the face, localized name and polaroid
 * stack, and door results play polaroid animations and mark a success icon. m_CharactersFound
 * counts the characters chosen in the current round.
 */
using DRAVATRO;
using RenneVan;
using UnityEngine;
using UnityEngine.UI;

public class CupsShuffleHUDWindow : MinigameHUDWindow
{
    [SerializeField] GameObject m_BottomPanel;
    [SerializeField] GameObject m_CharacterCard;
    [SerializeField] Image m_CharacterFace;
    [SerializeField] TMPro.TextMeshProUGUI m_CharacterFaceText;
    [SerializeField] Sprite m_DefaultFaceSprite;
    [SerializeField] Animator m_PolaroidAnimator;
    [SerializeField] System.Collections.Generic.List<DoorShuffleIcon> m_SuccessIcons = new System.Collections.Generic.List<DoorShuffleIcon>();
    [SerializeField] System.Collections.Generic.List<GameObject> m_Polaroids = new System.Collections.Generic.List<GameObject>();
    /// <summary>
    /// Characters chosen so far this round; it is incremented after each OnNextCharacterChosen and
    /// reset to 0 in OnRoundEnded.
    /// </summary>
    private int m_CharactersFound;

    private CupsShuffleManager m_Manager;

    public GameObject CharacterCard
    {
        get { return m_CharacterCard; }
    }

    protected override void Awake()
    {
        base.Awake();
        m_BottomPanel.SetActive(false);
    }

    private void OnDestroy()
    {
        // Unsubscribes only if SetManager ran, so a window destroyed before being wired never
        // touches a null manager.
        if (m_Manager != null)
        {
            m_Manager.OnRoundStarted -= OnRoundStarted;
            m_Manager.OnRoundEnded -= OnRoundEnded;
            m_Manager.OnStartRunning -= OnStartRunning;
            m_Manager.OnStartSearching -= OnStartSearching;
            m_Manager.OnNextCharacterChosen -= OnNextCharacterChosen;
            m_Manager.OnCorrectDoor -= OnRightDoorChosen;
            m_Manager.OnWrongDoor -= OnWrongDoorChosen;
        }

    }

    /// <summary>
    /// Must run before the manager raises any event, and each call adds all seven handlers again.
    /// </summary>
    public void SetManager(CupsShuffleManager i_Manager)
    {
        m_Manager = i_Manager;
        SetMinigame(i_Manager);

        m_Manager.OnRoundStarted += OnRoundStarted;
        m_Manager.OnRoundEnded += OnRoundEnded;
        m_Manager.OnStartRunning += OnStartRunning;
        m_Manager.OnStartSearching += OnStartSearching;
        m_Manager.OnNextCharacterChosen += OnNextCharacterChosen;
        m_Manager.OnCorrectDoor += OnRightDoorChosen;
        m_Manager.OnWrongDoor += OnWrongDoorChosen;
    }
    void OnRoundStarted(int i_RoundIndex, CupsShuffleRoundInfo i_RoundInfo)
    {
        m_CharacterFace.sprite = m_DefaultFaceSprite;
        m_CharacterFaceText.text = "?";

    }

    void OnRoundEnded(int i_RoundIndex, CupsShuffleRoundInfo i_RoundInfo)
    {
        m_CharactersFound = 0;

    }

    void OnStartRunning()
    {
        m_BottomPanel.SetActive(false);
    }

    void OnStartSearching()
    {
        Singleton<DRAVATRO.Audio.AudioManager>.Instance.Play(AudioID_Global.mg_3cupsshuffle_find_character, null);
        m_BottomPanel.SetActive(true);
    }

    void OnNextCharacterChosen(CupsShuffleCharacter i_Character)
    {
        // Counts the characters still to find, including this one, before the increment below.
        // With CharactersToFind 3, the first pick gives 3 and shows both polaroids, the second
        // gives 2 and shows only index 1, and the third gives 1 and hides both.
        switch (m_Manager.CurrentRound.CharactersToFind - m_CharactersFound)
        {
            case 1:
                {
                    m_Polaroids[0].SetActive(false);
                    m_Polaroids[1].SetActive(false);
                    break;
                }

            case 2:
                {
                    m_Polaroids[0].SetActive(false);
                    m_Polaroids[1].SetActive(true);
                    break;
                }

            default:
                {
                    m_Polaroids[0].SetActive(true);
                    m_Polaroids[1].SetActive(true);
                    break;
                }
        }
        m_CharactersFound++;

        m_CharacterFace.sprite = i_Character.FaceSprite;
        // Instantiated objects carry a "(Clone)" suffix, which is stripped so the key matches the
        // base name; for example "Foo(Clone)" looks up "id_Character_Foo".
        m_CharacterFaceText.text = Singleton<LocalizationManager>.Instance.GetString("id_Character_" + i_Character.name.Replace("(Clone)", string.Empty)) + " ?";

        m_PolaroidAnimator.SetTrigger("IN");

        Singleton<DRAVATRO.Audio.AudioManager>.Instance.Play(AudioID_Global.mg_3cupsshuffle_find_character, null);
    }

    void OnRightDoorChosen()
    {
        m_PolaroidAnimator.SetTrigger("Right");

        // NumberOfCharactersFound is used as a 1-based position, so with 2 found the icon at index
        // 1 is marked. The check skips marking when there are fewer icons than that.
        if(m_SuccessIcons.Count >= m_Manager.NumberOfCharactersFound)
        {
            m_SuccessIcons[m_Manager.NumberOfCharactersFound - 1].Success();
        }
    }

    void OnWrongDoorChosen()
    {
        m_PolaroidAnimator.SetTrigger("Wrong");
    }

    protected override void OnGame_Ended()
    {
        Close(false);
    }
}
