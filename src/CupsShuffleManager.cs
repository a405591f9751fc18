/*
 * Drives the door-shuffle minigame. It loads round and difficulty settings, taken from the current
 * mystery's data when present, and creates one hidden scene instance per distinct character
 * prefab. It then runs a state machine with intro, running, searching, outro and fail states,
 * starting in intro. During a round, StartNextRun and the pursuits it may chain send characters
 * from a door on one side to a door on the other, with speed and event timing shaped by Progress.
 * m_Doors lists every left door and then every right door, and the door lookups depend on that
 * order and on both sides having the same count. Door clicks are relayed through OnDoorChosen, and
 * the round after the last one leads to OnWin.
 */
using CutsceneSystem;
using DRAVATRO;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using TutorialSystem;
using UnityEngine;

/// <summary>
/// Manager for the cups shuffle minigame
/// </summary>
public class CupsShuffleManager : Minigame, ITutoriable
{
    /// <summary>
    /// Difficulty data
    /// </summary>
    [SerializeField]
    private CupsShuffleDifficultyData m_DifficultyData;

    /// <summary>
    /// 3D Audio transform
    /// </summary>
    [SerializeField]
    private Transform m_3DAudioTransform;

    /// <summary>
    /// Left and right doors pair up by index: left door i faces right door i, which GetOppositeDoor
    /// relies on.
    /// </summary>
    [SerializeField]
    private CupsShuffleDoor[] m_LeftDoors = { };

    [SerializeField]
    private CupsShuffleDoor[] m_RightDoors = { };

    /// <summary>
    /// Minigame round duration
    /// </summary>
    [SerializeField]
    private float m_RoundDuration;

    /// <summary>
    /// Delay before starting a round
    /// </summary>
    [SerializeField]
    private float m_StartDelayTime;

    /// <summary>
    /// Life in the minigame
    /// </summary>
    [SerializeField]
    private int m_Life = 3;

    /// <summary>
    /// Move type
    /// </summary>
    [SerializeField]
    private MoveType m_MoveType;

    /// <summary>
    /// Probabilities of a pursuit, which is two of characters running one after the other
    /// </summary>
    [Tooltip("Probabilities of a pursuit, which is two of characters running one after the other")]
    [SerializeField, Range(0, 1)]
    private float m_PursuitProbabilities = 0.2f;

    /// <summary>
    /// Distance between the start of two characters running one after the other
    /// </summary>
    [SerializeField, Range(50, 100)]
    private float m_PursuitDistance = 1;

    /// <summary>
    /// Rounds info
    /// </summary>
    [SerializeField]
    private CupsShuffleRoundInfo[] m_Rounds = { };

    /// <summary>
    /// States are registered under ids equal to the States enum values.
    /// </summary>
    public StateMachine m_SM = new StateMachine();

    /// <summary>
    /// Slot i holds the state for States value i, so the length matches the five enum members.
    /// </summary>
    private State<CupsShuffleManager>[] m_States = new State<CupsShuffleManager>[5];

    private CupsShuffleDifficultyInfo m_CurrentDifficulty;

    /// <summary>
    /// Keyed by instance name with "(Clone)" stripped, which equals the prefab name that
    /// StartNextRound looks up.
    /// </summary>
    private Dictionary<string, CupsShuffleCharacter> m_GameCharactersDictionary = new Dictionary<string, CupsShuffleCharacter>();

    /// <summary>
    /// Distinct character prefabs across all rounds; each one gets exactly one scene instance.
    /// </summary>
    private List<CupsShuffleCharacter> m_CharactersPrefab = new List<CupsShuffleCharacter>();

    /// <summary>
    /// Every instantiated character, used for shuffling and for pause forwarding whatever the
    /// round.
    /// </summary>
    private List<CupsShuffleCharacter> m_GameCharacters = new List<CupsShuffleCharacter>();

    /// <summary>
    /// Instances taking part in the current round, rebuilt by StartNextRound.
    /// </summary>
    private List<CupsShuffleCharacter> m_RoundCharacters = new List<CupsShuffleCharacter>();

    private List<CupsShuffleDoor> m_Doors = new List<CupsShuffleDoor>();

    /// <summary>
    /// Starts at -1 so that the first StartNextRound moves to round 0.
    /// </summary>
    private int m_CurrentRound = -1;

    /// <summary>
    /// Advances in Update and is reset at each round start; it is not clamped, so Progress can go
    /// above 1.
    /// </summary>
    private float m_RoundTimer;
    /// <summary>
    /// Incremented by StartRun and decremented when a run ends.
    /// </summary>
    private int m_CharactersRunningCount;
    private int m_NumberOfCharactersFound;
    private int m_CurrentLife;
    /// <summary>
    /// Captured at the first search so the tutorial can point at that character's door.
    /// </summary>
    private CupsShuffleCharacter m_TutorialCharacterToFind;

    public Action<int, CupsShuffleRoundInfo> OnRoundStarted;
    public Action<int, CupsShuffleRoundInfo> OnRoundEnded;
    public Action OnStartRunning;
    public Action OnStartSearching;
    public Action<CupsShuffleDoor> OnDoorChosen;
    public Action<CupsShuffleCharacter> OnNextCharacterChosen;
    public Action OnCorrectDoor;
    public Action OnWrongDoor;

    public enum States
    {
        INTRO,
        RUNNING,
        SEARCHING,
        OUTRO,
        FAIL
    }

    private enum MoveType
    {
        HorizontalsOnly,
        Diagonals
    }

    public List<CupsShuffleCharacter> RoundCharacters { get { return m_RoundCharacters; } }

    /// <summary>
    /// Fraction of the round elapsed: a timer of 15 with a duration of 30 gives 0.5. A zero
    /// duration returns 0 instead of dividing.
    /// </summary>
    public float Progress
    {
        get
        {
            if (m_RoundDuration != 0)
            {
                return m_RoundTimer / m_RoundDuration;
            }
            return 0;
        }
    }

    public List<CupsShuffleDoor> Doors { get { return m_Doors; } }

    /// <summary>
    /// Only valid between the first StartNextRound and the last round; at -1 or past the end the
    /// array index throws.
    /// </summary>
    public CupsShuffleRoundInfo CurrentRound { get { return m_Rounds[m_CurrentRound]; } }

    public int CurrentRoundIndex { get { return m_CurrentRound; } }

    public float StartDelayTime { get { return m_StartDelayTime; } }

    public float RoundDuration { get { return m_RoundDuration; } }

    public int CharactersRunningCount { get { return m_CharactersRunningCount; } }

    /// <summary>
    /// Example: a curve value of 0.5, a maximum of 5 and a minimum of 3 give 5 * 0.5 + 3 = 5.5.
    /// </summary>
    public float CurrentCharacterSpeed
    {
        get
        {
            float progress = m_CurrentDifficulty.CharacterSpeedProgression.Evaluate(Progress);
            return m_CurrentDifficulty.MaximumCharacterSpeed * progress + m_CurrentDifficulty.MinimumCharacterSpeed;
        }
    }

    /// <summary>
    /// Example: a curve value of 0.5, a maximum of 2 and a minimum of 1 give a base time of 2, and
    /// a margin of 0.3 then picks between 1.7 and 2.3. Each read draws a new random value.
    /// </summary>
    public float CurrentEventSpawnTime
    {
        get
        {
            float progress = m_CurrentDifficulty.EventSpeedProgression.Evaluate(Progress);
            float time = m_CurrentDifficulty.MaximumEventSpeed * progress + m_CurrentDifficulty.MinimumEventSpeed;
            float minTime = time - m_CurrentDifficulty.EventTimeMargin;
            float maxTime = time + m_CurrentDifficulty.EventTimeMargin;

            return UnityEngine.Random.Range(minTime, maxTime);
        }
    }

    public int NumberOfCharactersFound
    {
        get
        {
            return m_NumberOfCharactersFound;
        }
    }

    /// <summary>
    /// Summed over all rounds; OnWin compares it with the found count for the find-all star.
    /// </summary>
    public int TotalNumberOfCharactersToFind
    {
        get
        {
            int count = 0;

            for (int i = 0; i < m_Rounds.Length; ++i)
            {
                count += m_Rounds[i].CharactersToFind;
            }

            return count;
        }
    }

    public int CurrentLife
    {
        get
        {
            return m_CurrentLife;
        }
    }

    public int MaximumLife
    {
        get
        {
            return m_Life;
        }
    }

    /// <summary>
    /// Order matters. FetchAttributes replaces the round character lists before InitCharacters
    /// instantiates them, and doors and characters exist before InitSM enters the intro state.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        FetchAttributes();
        // SetDifficulty(1) replaces the difficulty that FetchAttributes selected, so the level-1
        // info is the one in use.
        InitDifficulty();
        InitDoors();
        InitCharacters();
        m_RoundTimer = 0;
        m_CurrentLife = m_Life;
        InitSM();

        Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.CupsShuffleHUDWindow);
        (Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.CupsShuffleHUDWindow) as CupsShuffleHUDWindow).SetManager(this);

        // Moves the application manager's transform to the 3D audio position; OnDestroy puts it
        // back at the origin.
        Singleton<ApplicationManager>.Instance.transform.position = m_3DAudioTransform.position;
    }

    protected override void Update()
    {
        base.Update();

        m_SM.OnUpdate();

        // The timer is scaled by flow time, so a flow time of 0 stops round progress.
        m_RoundTimer += Time.deltaTime * Singleton<FlowManager>.Instance.FlowTime;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Each singleton is only touched if it still exists.
        if (Singleton<WindowManager>.Exists())
        {
            Singleton<WindowManager>.Instance.RemoveWindow(WindowID.ID.CupsShuffleHUDWindow);
        }

        if (Singleton<ApplicationManager>.Exists())
        {
            Singleton<ApplicationManager>.Instance.transform.position = Vector3.zero;
        }
    }

    /// <summary>
    /// Init the state machine
    /// </summary>
    private void InitSM()
    {
        m_States[(int)States.INTRO] = new CupsShuffleIntroState(this);
        m_States[(int)States.RUNNING] = new CupsShuffleRunningState(this);
        m_States[(int)States.SEARCHING] = new CupsShuffleSearchingState(this);
        m_States[(int)States.OUTRO] = new CupsShuffleOutroState(this);
        m_States[(int)States.FAIL] = new CupsShuffleFailState(this);

        // The state id is the array index, so AddState(i) matches the cast enum values later
        // passed to SetState.
        for (int i = 0; i < m_States.Length; i++)
        {
            m_SM.AddState(i);

            m_SM.AddCallback(i, StateMachine.CallbackType.LOAD, m_States[i].OnEnter);
            m_SM.AddCallback(i, StateMachine.CallbackType.UPDATE, m_States[i].OnUpdate);
            m_SM.AddCallback(i, StateMachine.CallbackType.FIXED_UPDATE, m_States[i].OnFixedUpdate);
            m_SM.AddCallback(i, StateMachine.CallbackType.UNLOAD, m_States[i].OnExit);
        }

        m_SM.SetState((int)States.INTRO);
    }

    /// <summary>
    /// Init the difficulty
    /// </summary>
    private void InitDifficulty()
    {
        SetDifficulty(1);
    }

    /// <summary>
    /// Init all the doors
    /// </summary>
    private void InitDoors()
    {
        // Left doors are added first, then right doors, giving m_Doors the layout [left...,
        // right...] that the index math depends on.
        for (int i = 0; i < m_LeftDoors.Length; ++i)
        {
            m_LeftDoors[i].Init(SideType.Left);
            m_LeftDoors[i].OnClick += OnDoorClicked;
            m_Doors.Add(m_LeftDoors[i]);
        }

        for (int i = 0; i < m_RightDoors.Length; ++i)
        {
            m_RightDoors[i].Init(SideType.Right);
            m_RightDoors[i].OnClick += OnDoorClicked;
            m_Doors.Add(m_RightDoors[i]);
        }
    }

    /// <summary>
    /// Init all the characters
    /// </summary>
    private void InitCharacters()
    {
        // InitFromList loads a round's inspector assets only if its list is still empty, for
        // example when every mystery name for that round was "None".
        for (int i = 0; i < m_Rounds.Length; ++i)
        {
            m_Rounds[i].InitFromList();

            //Get the characters needed in the rounds
            for (int j = 0; j < m_Rounds[i].Characters.Count; ++j)
            {
                CupsShuffleCharacter prefabCharacter = m_Rounds[i].Characters[j];

                // Prefabs are deduplicated by reference, so a character used in several rounds is
                // instantiated only once.
                if (!m_CharactersPrefab.Contains(prefabCharacter))
                {
                    m_CharactersPrefab.Add(prefabCharacter);
                }
            }
        }

        //Instanciate all of characters
        for (int i = 0; i < m_CharactersPrefab.Count; ++i)
        {
            CupsShuffleCharacter character = GameObject.Instantiate(m_CharactersPrefab[i]);
            // Stripping "(Clone)" makes the name equal to the prefab's, which is the dictionary
            // key. Two distinct prefabs with the same name would make Dictionary.Add throw.
            character.name = character.name.Replace("(Clone)", string.Empty);
            // Instances start hidden; StartRun shows them and the run-end handler hides them
            // again.
            character.Show(false);

            m_GameCharacters.Add(character);
            m_GameCharactersDictionary.Add(character.name, character);
        }
    }

    /// <summary>
    /// Add the character to the list if it does exist
    /// </summary>
    /// <param name="i_Name"></param>
    private void AddCharacterByName(string i_Name, CupsShuffleRoundInfo i_Round)
    {
        // The literal "None" marks an empty slot, and names the cutscene resources cannot resolve
        // are skipped as well.
        if (!i_Name.Equals("None"))
        {
            CutsceneCharacter character = Singleton<CutsceneManager>.Instance.Resources.GetCharacter(i_Name);
            if (character != null)
            {
                // The round holds the cutscene character's component, and StartNextRound later
                // matches it by name.
                i_Round.Characters.Add(character.GetComponent<CupsShuffleCharacter>());
            }
        }
    }

    /// <summary>
    /// Get the attributes from the mystery data
    /// </summary>
    protected override void FetchAttributes()
    {
        base.FetchAttributes();

        // Only applies when the current minigame data is a DoorShuffleMinigameData; otherwise the
        // inspector values stay.
        if (Singleton<MysteryManager>.Instance.CurrentMystery != null && Singleton<MysteryManager>.Instance.CurrentMystery.CurrentMinigameData != null && Singleton<MysteryManager>.Instance.CurrentMystery.CurrentMinigameData is DoorShuffleMinigameData)
        {

            DoorShuffleMinigameData doorShuffleData = (DoorShuffleMinigameData)Singleton<MysteryManager>.Instance.CurrentMystery.CurrentMinigameData;

            m_CurrentDifficulty = m_DifficultyData.GetDifficultyInfo(doorShuffleData.Difficulty);
            m_RoundDuration = doorShuffleData.RoundDuration;

            m_CharactersPrefab = new List<CupsShuffleCharacter>();

            // Needs at least four entries in m_Rounds; the first four lists are emptied before
            // being refilled from the mystery names.
            for (int i = 0; i < 4; ++i)
            {
                m_Rounds[i].Characters = new List<CupsShuffleCharacter>();
            }

            //Get the characters corresponding to the round from the scriptable object
            AddCharacterByName(doorShuffleData.Round1Character1, m_Rounds[0]);
            AddCharacterByName(doorShuffleData.Round1Character2, m_Rounds[0]);
            AddCharacterByName(doorShuffleData.Round1Character3, m_Rounds[0]);
            AddCharacterByName(doorShuffleData.Round1Character4, m_Rounds[0]);
            AddCharacterByName(doorShuffleData.Round1Character5, m_Rounds[0]);
            AddCharacterByName(doorShuffleData.Round1Character6, m_Rounds[0]);
            m_Rounds[0].m_CharactersToFind = doorShuffleData.Round1CharactersToFind;

            AddCharacterByName(doorShuffleData.Round2Character1, m_Rounds[1]);
            AddCharacterByName(doorShuffleData.Round2Character2, m_Rounds[1]);
            AddCharacterByName(doorShuffleData.Round2Character3, m_Rounds[1]);
            AddCharacterByName(doorShuffleData.Round2Character4, m_Rounds[1]);
            AddCharacterByName(doorShuffleData.Round2Character5, m_Rounds[1]);
            AddCharacterByName(doorShuffleData.Round2Character6, m_Rounds[1]);
            m_Rounds[1].m_CharactersToFind = doorShuffleData.Round2CharactersToFind;

            AddCharacterByName(doorShuffleData.Round3Character1, m_Rounds[2]);
            AddCharacterByName(doorShuffleData.Round3Character2, m_Rounds[2]);
            AddCharacterByName(doorShuffleData.Round3Character3, m_Rounds[2]);
            AddCharacterByName(doorShuffleData.Round3Character4, m_Rounds[2]);
            AddCharacterByName(doorShuffleData.Round3Character5, m_Rounds[2]);
            AddCharacterByName(doorShuffleData.Round3Character6, m_Rounds[2]);
            m_Rounds[2].m_CharactersToFind = doorShuffleData.Round3CharactersToFind;

            AddCharacterByName(doorShuffleData.Round4Character1, m_Rounds[3]);
            AddCharacterByName(doorShuffleData.Round4Character2, m_Rounds[3]);
            AddCharacterByName(doorShuffleData.Round4Character3, m_Rounds[3]);
            AddCharacterByName(doorShuffleData.Round4Character4, m_Rounds[3]);
            AddCharacterByName(doorShuffleData.Round4Character5, m_Rounds[3]);
            AddCharacterByName(doorShuffleData.Round4Character6, m_Rounds[3]);
            m_Rounds[3].m_CharactersToFind = doorShuffleData.Round4CharactersToFind;

            // Copies the mystery's speed curves, speed limits and event timing onto the level-1
            // difficulty info fetched here.
            CupsShuffleDifficultyInfo currentDifficulty = m_DifficultyData.GetDifficultyInfo(1);

            currentDifficulty.m_MinCharacterSpeed = doorShuffleData.MinCharacterSpeed;
            currentDifficulty.m_MaxCharacterSpeed = doorShuffleData.MaxCharacterSpeed;
            currentDifficulty.m_CharacterSpeedProgression = doorShuffleData.CharacterSpeedProgression;
            currentDifficulty.m_MinEventTime = doorShuffleData.MinEventTime;
            currentDifficulty.m_MaxEventTime = doorShuffleData.MaxEventTime;
            currentDifficulty.m_EventSpeedProgression = doorShuffleData.EventSpeedProgression;
            currentDifficulty.m_EventTimeMargin = doorShuffleData.EventTimeMargin;
        }
    }

    public override void StartGame()
    {
        base.StartGame();
        // Each StartGame call adds another subscription; the handler starts the door tutorial at a
        // search.
        OnStartSearching += OnTutorialStartSearching;

        // While the door tutorial is playing, the first round is not started here.
        if (!Singleton<TutorialManager>.Instance.IsTutorialPlaying(TutorialType.CupsShuffleDoor))
        {
            StartNextRound();
        }
    }

    /// <summary>
    /// Start the next round
    /// </summary>
    public void StartNextRound()
    {
        m_RoundTimer = 0;
        ++m_CurrentRound;
        // From the second round on, reports tutorial step 2 as complete.
        if (m_CurrentRound > 0)
        {
            Singleton<TutorialManager>.Instance.TryCompleteState(TutorialType.CupsShuffleDoor, 2);
        }

        // Example: with four rounds, the call after round index 3 raises the index to 4 and goes
        // to OnWin.
        if (m_CurrentRound < m_Rounds.Length)
        {
            m_RoundCharacters.Clear();
            //Get characters corresponding to their names in the round
            for (int i = 0; i < m_Rounds[m_CurrentRound].Characters.Count; ++i)
            {
                // Maps each round prefab to its scene instance by name; a prefab missing from the
                // dictionary throws KeyNotFoundException.
                m_RoundCharacters.Add(m_GameCharactersDictionary[m_Rounds[m_CurrentRound].Characters[i].name]);
            }
            
            m_SM.SetState((int)States.RUNNING);
        }
        else
        {
            OnWin();
        }
    }

    public void UpdateStars()
    {
    }

    /// <summary>
    /// Start a character running
    /// </summary>
    public void StartNextRun()
    {
        CupsShuffleCharacter character = GetRandomVacantCharacter();

        // Once the round time is used up, the character becomes the first one that has never run,
        // or null if all have run, in which case nothing starts.
        if (Progress >= 1)
        {
            character = GetNeverRanCharacter();
        }

        if (character != null)
        {
            CupsShuffleDoor door = null;

            // The destination is always on the side opposite the character's current door.
            SideType oppositeSide = SideType.Left;

            if (character.CurrentDoor.Side == SideType.Left)
            {
                oppositeSide = SideType.Right;
            }

            // A null result means no door on that side passed the goal check, and the run is
            // skipped.
            door = GetRandomValidDoor(oppositeSide);

            if (door == null)
            {
                return;
            }

            //If it is a change in a door side
            if (m_MoveType == MoveType.HorizontalsOnly)
            {
                // In horizontal mode the character is first moved to the door facing its
                // destination, so the start and destination doors are a facing pair.
                CupsShuffleDoor oppositeDoor = GetOppositeDoor(door);
                character.SetDoor(oppositeDoor);
                character.transform.position = oppositeDoor.CharacterGoalTransform.position;
            }
            StartRun(character, door, CurrentCharacterSpeed);

            // With m_PursuitProbabilities at 0.2, about one run in five also schedules a pursuer.
            float randomResult = UnityEngine.Random.Range(0f, 1f);

            //Start pursuit
            if (randomResult < m_PursuitProbabilities)
            {
                // The runner's speed is passed on so the pursuer runs at the same speed.
                StartCoroutine(DelayPursuit(character, door, CurrentCharacterSpeed));
            }
        }
    }

    /// <summary>
    /// Start a run for a character
    /// </summary>
    /// <param name="i_Character"></param>
    /// <param name="i_Door"></param>
    /// <param name="i_Speed"></param>
    public void StartRun(CupsShuffleCharacter i_Character, CupsShuffleDoor i_Door, float i_Speed)
    {
        i_Character.Show(true);
        i_Character.StartRun(i_Door, i_Speed);
        // Each call subscribes OnCharacterRunEnded once; that handler unsubscribes and decrements,
        // which keeps the running count balanced.
        ++m_CharactersRunningCount;
        i_Character.OnRunEnd += OnCharacterRunEnded;
    }

    /// <summary>
    /// Shuffle all the characters at random doors
    /// </summary>
    public void ShuffleCharactersAtRandomDoors()
    {
        CupsShuffleDoor door = null;
        SideType side = SideType.Left;

        // Covers every instantiated character, not only the round's. Each one picks a side with a
        // 50/50 draw and then a random door on that side, so two characters can share a door.
        for (int i = 0; i < m_GameCharacters.Count; i++)
        {
            door = null;
            side = SideType.Left;

            int result = UnityEngine.Random.Range(0, 2);
            if (result == 1)
            {
                side = SideType.Right;
            }

            door = GetRandomDoor(side);
            m_GameCharacters[i].Init(door);
        }
    }

    /// <summary>
    /// Open all the doors
    /// </summary>
    public void OpenDoors()
    {
        Singleton<DRAVATRO.Audio.AudioManager>.Instance.Play(RenneVan.AudioID_Global.mg_3cupsshuffle_alldoors_open);

        for (int i = 0; i < m_Doors.Count; i++)
        {
            m_Doors[i].Open();
        }
    }

    /// <summary>
    /// Close all the doors
    /// </summary>
    public void CloseDoors()
    {
        Singleton<DRAVATRO.Audio.AudioManager>.Instance.Play(RenneVan.AudioID_Global.mg_3cupsshuffle_alldoors_close);

        for (int i = 0; i < m_Doors.Count; i++)
        {
            m_Doors[i].Close();
        }
    }

    /// <summary>
    /// Show/Hide the tap pointers
    /// </summary>
    /// <param name="i_Show"></param>
    public void ShowTapPointer(bool i_Show = true)
    {
        for (int i = 0; i < m_Doors.Count; ++i)
        {
            m_Doors[i].ShowTapPointer(i_Show);
        }
    }

    /// <summary>
    /// Get a character that never ran
    /// </summary>
    /// <returns></returns>
    public CupsShuffleCharacter GetNeverRanCharacter()
    {
        // Returns the first match in list order, not a random one.
        for (int i = 0; i < m_RoundCharacters.Count; ++i)
        {
            if (!m_RoundCharacters[i].HasRan)
            {
                return RoundCharacters[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Check if there is a character that never did a run
    /// </summary>
    /// <returns></returns>
    public bool HasCharacterNeverRan()
    {
        for (int i = 0; i < m_RoundCharacters.Count; ++i)
        {
            if (!m_RoundCharacters[i].HasRan)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Set the difficulty
    /// </summary>
    /// <param name="i_Level"></param>
    private void SetDifficulty(int i_Level)
    {
        m_CurrentDifficulty = m_DifficultyData.GetDifficultyInfo(i_Level);
    }

    /// <summary>
    /// Get a random door from a side
    /// </summary>
    /// <param name="i_Side"></param>
    /// <returns></returns>
    private CupsShuffleDoor GetRandomDoor(SideType i_Side)
    {
        CupsShuffleDoor[] doors = m_LeftDoors;

        if (i_Side == SideType.Right)
        {
            doors = m_RightDoors;
        }

        // The integer Random.Range excludes its upper bound, so the index runs from 0 to Length-1;
        // an empty side array makes the access throw.
        int index = UnityEngine.Random.Range(0, doors.Length);
        return doors[index];
    }

    /// <summary>
    /// Check if a door is a goal
    /// </summary>
    /// <param name="i_Door"></param>
    /// <returns></returns>
    private bool IsDoorAGoal(CupsShuffleDoor i_Door)
    {
        // A door counts as a goal while a running round character has it as its current door.
        for (int i = 0; i < m_RoundCharacters.Count; i++)
        {
            if (m_RoundCharacters[i].CurrentDoor == i_Door && m_RoundCharacters[i].Running)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Get a random door from a side that is not a goal
    /// </summary>
    /// <param name="i_Side"></param>
    private CupsShuffleDoor GetRandomValidDoor(SideType i_Side)
    {
        // Starts from a random door on the requested side and scans that side for a door whose
        // facing door is not a goal.
        CupsShuffleDoor door = GetRandomDoor(i_Side);

        //Check if not a goal
        int currentIndex = m_Doors.IndexOf(door);
        int initialIndex = currentIndex;

        // 0 for the left side and 1 for the right, given equal door counts on both sides.
        int sideIndex = currentIndex / m_LeftDoors.Length;

        bool found = false;

        do
        {
            found = !IsDoorAGoal(GetOppositeDoor(m_Doors[currentIndex]));
            if (found)
            {
                return m_Doors[currentIndex];
            }

            // Wraps within one side: with three doors per side, a scan starting at index 4 visits
            // 5, then 3, and stops before returning to 4.
            currentIndex = ((currentIndex + 1) % m_LeftDoors.Length) + (sideIndex * m_LeftDoors.Length);

        } while (currentIndex != initialIndex);


        return null;
    }

    /// <summary>
    /// Get the opposite door to the i_Door
    /// </summary>
    /// <param name="i_Door"></param>
    /// <returns></returns>
    private CupsShuffleDoor GetOppositeDoor(CupsShuffleDoor i_Door)
    {
        // Example: with three doors per side, index 1 maps to right door 1 and index 4 maps to
        // left door 1.
        int doorIndex = m_Doors.IndexOf(i_Door);

        if (doorIndex < m_LeftDoors.Length)
        {
            return m_RightDoors[doorIndex];
        }
        else
        {
            return m_LeftDoors[doorIndex - m_LeftDoors.Length];
        }
    }

    /// <summary>
    /// Get a random caharacter that is in a vacant door
    /// </summary>
    /// <returns></returns>
    private CupsShuffleCharacter GetRandomVacantCharacter()
    {
        // Starts at a random index and walks forward circularly, so each character is checked
        // once; an empty round list makes the first access throw.
        int index = UnityEngine.Random.Range(0, m_RoundCharacters.Count);
        int initialIndex = index;

        do
        {
            if (!m_RoundCharacters[index].Running)
            {
                return m_RoundCharacters[index];
            }

            index = (index + 1) % m_RoundCharacters.Count;
        }
        while (index != initialIndex);

        return null;
    }

    /// <summary>
    /// Start the run of the pursuiver after a delay
    /// </summary>
    /// <param name="i_Character"></param>
    /// <param name="i_Door"></param>
    /// <param name="i_Speed"></param>
    /// <returns></returns>
    private IEnumerator DelayPursuit(CupsShuffleCharacter runner, CupsShuffleDoor i_Door, float i_Speed)
    {
        // The pursuer is chosen before the wait, so its state is checked again afterwards.
        CupsShuffleCharacter pursuiver = GetRandomVacantCharacter();

        //Check if there is a vacant character
        if (pursuiver != null && runner != null)
        {
            // The wait is the pursuit distance plus both characters' spacing offsets, divided by
            // speed and multiplied by the frame delta; for example, (60 + 5 + 5) / 10 * 0.016 is
            // about 0.11 seconds.
            yield return new WaitForSeconds((m_PursuitDistance + pursuiver.ForwardPursuitDistance + runner.BehindPursuitDistance) / i_Speed * Time.deltaTime); 
        }

        // The pursuer must still be idle and on a different side from the runner's current door;
        // otherwise the pursuit is dropped.
        if (pursuiver != null && !pursuiver.Running && pursuiver.CurrentDoor.Side != runner.CurrentDoor.Side)
        {
            if (m_MoveType == MoveType.HorizontalsOnly)
            {
                // In horizontal mode the pursuer is placed at the door facing the runner's current
                // door before it runs to the same destination.
                CupsShuffleDoor oppositeDoor = GetOppositeDoor(runner.CurrentDoor);
                pursuiver.SetDoor(oppositeDoor);
                pursuiver.transform.position = oppositeDoor.CharacterGoalTransform.position;
            }
            StartRun(pursuiver, i_Door, i_Speed);

            float randomResult = UnityEngine.Random.Range(0f, 1f);
            //If there is a chance to have another pursuit
            if (randomResult < m_PursuitProbabilities)
            {
                // Chains with the same probability each time, so with 0.2 a third runner follows
                // in at most 4% of runs.
                StartCoroutine(DelayPursuit(pursuiver, i_Door, i_Speed));
            }
        }
    }

    protected override void OnPause()
    {
        base.OnPause();

        // Forwards the pause to every door and every instantiated character; OnResume mirrors
        // this.
        for (int i = 0; i < m_Doors.Count; i++)
        {
            m_Doors[i].OnPause();
        }

        for (int i = 0; i < m_GameCharacters.Count; i++)
        {
            m_GameCharacters[i].OnPause();
        }
    }

    protected override void OnResume()
    {
        base.OnResume();

        for (int i = 0; i < m_Doors.Count; i++)
        {
            m_Doors[i].OnResume();
        }

        for (int i = 0; i < m_GameCharacters.Count; i++)
        {
            m_GameCharacters[i].OnResume();
        }
    }

    /// <summary>
    /// Hides the character and removes the subscription that StartRun added.
    /// </summary>
    private void OnCharacterRunEnded(CupsShuffleCharacter i_Character)
    {
        i_Character.Show(false);
        i_Character.OnRunEnd -= OnCharacterRunEnded;
        --m_CharactersRunningCount;
    }

    private void OnDoorClicked(CupsShuffleDoor i_Door)
    {
        if (OnDoorChosen != null)
        {
            OnDoorChosen(i_Door);
        }
    }

    public void OnCharacterFound()
    {
        m_NumberOfCharactersFound++;
    }

    public void OnWrongCharacter()
    {
        // Life is decremented here without a lower bound.
        m_CurrentLife--;
    }

    public override void OnWin()
    {
        base.OnWin();
        // Stops pending pursuit and tutorial coroutines so none of them continue after the win.
        StopAllCoroutines();

        //Add the final states into the state machine
        if (SelbevelSnackMode)
        {
            // In snack mode the box is revealed, and the star checks and outro state are skipped;
            // EndGame runs in both branches.
            RevealSelbevelSnackBox();
        }
        else
        {
            // The find-X star receives the found count as text; the find-all star requires every
            // character across all rounds to be found.
            StarManager.TryComplete(StarType.CupsShuffleFindX, NumberOfCharactersFound.ToString());
            if (NumberOfCharactersFound == TotalNumberOfCharactersToFind)
            {
                StarManager.TryComplete(StarType.CupsShuffleFindAll, string.Empty);
            }

            m_SM.SetState((int)States.OUTRO);
        }

        EndGame();
    }

    public void OnTutorial_Started(TutorialType i_Type)
    {

    }

    public void OnTutorial_NextState(TutorialType i_Type, TutorialState i_State)
    {
        if (i_Type == TutorialType.CupsShuffleDoor)
        {
            // Tutorial steps: 0 shows the intro text with a next button, 1 points at the correct
            // door, 2 hands input back to the player, and 3 pauses the flow and completes after a
            // delay.
            switch (i_State.State)
            {
                case 0:
                    i_State.m_Text = LocID.id_Tutorial_3CupsShuffle_1.ToString();
                    i_State.m_NextButton = true;

                    TutorialWindow tutorialWindow = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.TutorialWindow) as TutorialWindow;
                    if (tutorialWindow)
                    {
                        // Resuming the tutorial window completes step 0 through OnTutoClick.
                        tutorialWindow.OnResume += OnTutoClick;
                    }
                    break;
                case 1:
                    // Relies on m_TutorialCharacterToFind, which OnTutorialStartSearching sets
                    // before it starts the tutorial.
                    CupsShuffleDoor correctDoor = m_TutorialCharacterToFind.CurrentDoor;
                    GameObject correctDoorObj = correctDoor.gameObject;
                    int correctDoorIndex = m_Doors.IndexOf(correctDoor);

                    TutorialInteractiveItem door = new TutorialInteractiveItem(correctDoorObj);
                    CupsShuffleHUDWindow window = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.CupsShuffleHUDWindow) as CupsShuffleHUDWindow;

                    if (window)
                    {
                        TutorialInteractiveItem card = new TutorialInteractiveItem(window.CharacterCard);
                        i_State.m_InteractiveItems.Add(card);
                    }

                    // Hand placement per door index: indices 3 to 5 mirror the hand horizontally,
                    // and index 1 and any index above 5 keep the default offset and scale.
                    switch (correctDoorIndex)
                    {
                        case 0:
                            door.m_HandXOffset = -1.29f;
                            break;
                        case 1:

                            break;
                        case 2:
                            door.m_HandXOffset = 0.64f;
                            break;
                        case 3:
                            door.m_HandXOffset = 1.287f;
                            door.m_HandXScale = -1;
                            break;
                        case 4:
                            door.m_HandXScale = -1;
                            break;
                        case 5:
                            door.m_HandXOffset = -0.637f;
                            door.m_HandXScale = -1;
                            break;
                        default:
                            break;
                    }

                    i_State.m_InteractiveItems.Add(door);
                    i_State.m_LayerName = "Default";
                    i_State.m_SpecificChildName = "fxTransform";

                    door.m_Convert = true;
                    door.m_FingerType = TutorialInteractiveItem.FingerType.Finger;
                    door.m_AnimationTrigger = "Tap";
                    break;
                case 2:
                    // Step 2 turns off the fade and unblocks input so the player can pick a door.
                    i_State.m_Fading = false;
                    i_State.m_BlockInputs = false;
                    break;
                case 3:
                    // The flow is paused here and resumed in OnTutorial_Ended.
                    Singleton<FlowManager>.Instance.Pause();
                    i_State.m_FinalState = true;
                    i_State.m_Text = LocID.id_Tutorial_3CupsShuffle_2.ToString();

                    // Step 3 completes itself after m_TutorialWaitTimer seconds.
                    StartCoroutine(WaitAndEndTutorial());
                    break;
                default:
                    break;
            }
        }
    }

    private void OnTutoClick()
    {
        Singleton<TutorialManager>.Instance.TryCompleteState(TutorialType.CupsShuffleDoor, 0);
    }

    /// <summary>
    /// Seconds that tutorial step 3 stays on screen before it completes.
    /// </summary>
    public float m_TutorialWaitTimer = 3;

    private IEnumerator WaitAndEndTutorial()
    {
        yield return new WaitForSeconds(m_TutorialWaitTimer);
        Singleton<TutorialManager>.Instance.TryCompleteState(TutorialType.CupsShuffleDoor, 3);
    }

    private void OnTutorialStartSearching()
    {
        // The cast depends on the SEARCHING slot holding a CupsShuffleSearchingState, as InitSM
        // sets it.
        CupsShuffleSearchingState searchingState = (CupsShuffleSearchingState)m_States[(int)States.SEARCHING];
        m_TutorialCharacterToFind = searchingState.CurrentCharacterToFind;

        Singleton<TutorialManager>.Instance.TryStartTutorial(this, TutorialType.CupsShuffleDoor);
    }

    public void OnTutorial_Ended(TutorialType i_Type)
    {
        // Undoes the flow pause made in tutorial step 3.
        Singleton<FlowManager>.Instance.Resume();
    }

    private void OnTutorial_Ended()
    {
        StopAllCoroutines();
    }
}

/// <summary>
/// Class to easy the display of infos of a round in the inspector
/// </summary>
[Serializable]
public class CupsShuffleRoundInfo
{
    /// <summary>
    /// Written directly by FetchAttributes from the mystery data.
    /// </summary>
    public int m_CharactersToFind;

    public List<ResourcesAsset> m_CharactersAssets = new List<ResourcesAsset>();

    /// <summary>
    /// Not serialized; filled either by FetchAttributes or, while still empty, by InitFromList.
    /// </summary>
    private List<CupsShuffleCharacter> m_Characters = new List<CupsShuffleCharacter>();

    public void InitFromList()
    {
        // The empty check keeps lists already set from mystery data and prevents duplicate entries
        // on a second call.
        if (m_Characters.Count == 0)
        {
            for (int i = 0; i < m_CharactersAssets.Count; ++i)
            {
                m_Characters.Add(m_CharactersAssets[i].Load<CupsShuffleCharacter>());
            }
        }
    }


    /// <summary>
    /// Number of characters to find in the round
    /// </summary>
    public int CharactersToFind { get { return m_CharactersToFind; } }

    /// <summary>
    /// Characters in the round
    /// </summary>
    public List<CupsShuffleCharacter> Characters { get { return m_Characters; } set { m_Characters = value; } }
}
