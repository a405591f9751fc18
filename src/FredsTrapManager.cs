/*
 * Runs a timed assembly minigame. Blueprint slots from FredsTrapLoader are filtered to trap items,
 * sorted by placing order and keyed 0..n-1. A five-state machine then drives the intro, a paused
 * blueprint preview, building, and a win or fail ending. Each dropped tray object is scored
 * against every slot by GetBestMatch, and the slot reports back through CorrectMatch or
 * IncorrectMatch, which count matches or apply the time penalty. Init uses the timer passed in
 * through SetTimer, so that call has to come before Start; Init must also run before InitSM,
 * because the states read the loaded slots and the timer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DRAVATRO.Audio;
using RenneVan;
using DRAVATRO;
using TutorialSystem;

/// <summary>
/// This is the Minigame that allows you to make a Trap out of several objects, as made by Fred
/// </summary>
public class FredsTrapManager : Minigame, IHintable, ITutoriable
{
	#region Members

    /// <summary>
    /// Used both as the tutorial hand's vertical offset and as the delay in seconds before the
    /// timeout voice line.
    /// </summary>
    private const float Y_HAND_OFFSET = 2.5f;

    /// <summary>
    /// Each value is both an index into m_States and the state id registered on m_SM, so FAIL has
    /// to stay last for the array size to cover every state.
    /// </summary>
    public enum States
    {
        INTRO,
        SHOW,
        BUILD,
        OUTRO,
        FAIL,
    }

    [SerializeField] private FredsTrapLoader m_Loader;

    [SerializeField] private Sprite m_BlueprintDefaultSprite;
    /// <summary>
    /// FetchAttributes overwrites this and the next two tuning values, plus m_PlanSprite, when the
    /// current minigame data is TrapMinigameData.
    /// </summary>
    [SerializeField] private float m_GameTime;
    [SerializeField] private float m_BlueprintShowTime = 5;
    /// <summary>
    /// Seconds passed to AddSecondsToTimer on each incorrect placement; with 5, the HUD label reads
    /// "-5sec".
    /// </summary>
    [SerializeField] private float m_BadMatchTimeLost = 5;
    [SerializeField] private float m_MatchTolerance;
    /// <summary>
    /// Seconds the fail state waits before showing the result screen.
    /// </summary>
    [SerializeField] private float m_TimeUpTime = 2;
    [SerializeField] private Material m_HiddenMaterial;
    [SerializeField] private Material m_TrapMaterial;

    [SerializeField] private ResourcesAsset m_PlanSprite;

    [HideInInspector] public float m_HintTutoTimer;

    public StateMachine m_SM = new StateMachine();
    /// <summary>
    /// Sized from the last enum value so there is one slot per state.
    /// </summary>
    private State<FredsTrapManager>[] m_States = new State<FredsTrapManager>[(int)States.FAIL+1];

    // TIMER
    private Timer m_Timer;

    private BlueprintObject m_CurrentHighlight;
    /// <summary>
    /// Keys are the sorted positions 0..n-1, and every loop reads it by index from 0 to Count-1.
    /// CorrectMatch indexes it with the placed object's m_ID, so those ids must use the same
    /// numbering.
    /// </summary>
    private Dictionary<int, BlueprintObject> m_BlueprintObjects = new Dictionary<int, BlueprintObject>();

    // UI
    private FredsTrapHUDWindow m_HUDWindow;

    // CONTROL
    private int m_Matches = 0;

    // EVENTS
    public System.Action<BlueprintObject> OnObjectCreated; // Called when a blueprint object is created

    public System.Action OnObjectsShown; // Called when the objects are shown to the player
    public System.Action OnObjectsHidden; // Called when the objects are hidden from the player
    public System.Action<FredsTrapObject> OnCorrectPlace; // Whenever an object is set in a correct place
    public System.Action<FredsTrapObject> OnIncorrectPlace; // Whenever an object is set in an incorrect place
    public System.Action<FredsTrapObject> OnNoMatch; // Whenever an object is not set a place as it has no correct match in the blueprint
    public System.Action OnGameStart; // When the game actually starts
    public System.Action OnTimeOut; // When the game ends by running out of time

    #endregion

    #region Properties
    public FredsTrapLoader Loader
    {
        get { return m_Loader; }
    }

    public Timer Timer
    {
        get { return m_Timer; }
    }

    public FredsTrapHUDWindow HUD
    {
        // The window is looked up once and then cached; it stays null if the HUD has not been
        // added yet.
        get { if (m_HUDWindow == null) m_HUDWindow = (FredsTrapHUDWindow)WindowManager.Instance.GetWindow(WindowID.ID.FredsTrapHUDWindow); return m_HUDWindow; }
    }

    public float GameTime
    {
        get { return m_GameTime; }
    }

    public float BlueprintShowTime
    {
        get { return m_BlueprintShowTime; }
    }

    public Sprite PlanSprite
    {
        // Loads through the ResourcesAsset on every access instead of caching the sprite.
        get { return m_PlanSprite.Load<Sprite>(); }
    }

    public float TimeUpTime
    {
        get { return m_TimeUpTime; }
    }
    #endregion

    #region Methods
    /// <summary>
    /// Order matters: Init loads the slots and sets up the timer, then InitSM enters INTRO, whose
    /// states use both.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        Init();

        InitSM();
    }

    protected override void Update()
    {
        base.Update();
        m_SM.OnUpdate();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (WindowManager.Exists())
            WindowManager.Instance.RemoveWindow(WindowID.ID.FredsTrapHUDWindow, false);
    }

    private void Init()
    {
		// The HUD window has to be registered before the next line can fetch and cast it.
		WindowManager.Instance.AddWindow (WindowID.ID.FredsTrapHUDWindow, null);

        // Give the HUD window its manager
		((FredsTrapHUDWindow)WindowManager.Instance.GetWindow(WindowID.ID.FredsTrapHUDWindow)).SetManager(this);

        InitObjects();

        // Set our hintable object on the HintManager
        HintManager.Instance.SetHintableObject(this);

        // Slots start covered, so the blueprint is not shown until the preview state raises
        // OnObjectsShown.
        UncoverBlueprint(false);

        // The countdown is armed but paused right away; it only runs once FredsTrapShowState exits
        // and resumes it.
        m_Timer.StartTimer(m_GameTime);
        m_Timer.Pause();
        m_Timer.OnTimerEnded += new Timer.TimerEnded(OnTimerEnded);
        m_Timer.TimeLossText.text = "-" + m_BadMatchTimeLost + "sec";
    }

    private void InitObjects()
    {
        // Load all objects
        List<BlueprintObject> blueprintObjects = Loader.LoadTrapObjects();

        // Filtering happens before sorting, so the numbered keys cover trap items only.
        blueprintObjects = FilterTrapObjects(blueprintObjects);

        // Sort them by their placing order
        blueprintObjects.Sort(new System.Comparison<BlueprintObject>(SortObjects));

        for (int i = 0; i < blueprintObjects.Count; i++)
        {
            // The dictionary key and the id given to the slot's Init are the same index i.
            m_BlueprintObjects.Add(i, blueprintObjects[i]);
            blueprintObjects[i].Init(i, m_MatchTolerance, m_TrapMaterial);
            blueprintObjects[i].OnCorrectMatch += new System.Action<FredsTrapObject>(CorrectMatch);
            blueprintObjects[i].OnIncorrectMatch += new System.Action<FredsTrapObject>(IncorrectMatch);
            // Only handlers attached before Start runs receive these per-slot notifications.
            if(OnObjectCreated != null)
            {
                OnObjectCreated.Invoke(blueprintObjects[i]);
            }
        }
    }

    /// <summary>
    /// Every loaded object is reparented under the manager, including non-trap items that are then
    /// left out of the returned list.
    /// </summary>
    private List<BlueprintObject> FilterTrapObjects(List<BlueprintObject> i_Objects)
    {
        List<BlueprintObject> blueprintObjects = new List<BlueprintObject>();

        for(int i = 0; i < i_Objects.Count; i++)
        {
            i_Objects[i].transform.SetParent(transform);
            if (i_Objects[i].TrapItem)
            {
                blueprintObjects.Add(i_Objects[i]);
            }
        }

        return blueprintObjects;
    }

    private int SortObjects(BlueprintObject i_Object1, BlueprintObject i_Object2)
    {
        // Sorts ascending by PlacingOrder. List.Sort is not stable, so slots with equal orders can
        // end up in either order.
        return i_Object1.PlacingOrder.CompareTo(i_Object2.PlacingOrder);
    }

    public void SetTimer(Timer i_Timer)
    {
        m_Timer = i_Timer;
    }

    protected override void FetchAttributes()
    {
        base.FetchAttributes();

        // The inspector values stay in place unless the current mystery supplies TrapMinigameData.
        if (MysteryManager.Instance.CurrentMystery != null && MysteryManager.Instance.CurrentMystery.CurrentMinigameData != null && MysteryManager.Instance.CurrentMystery.CurrentMinigameData is TrapMinigameData)
        {
            TrapMinigameData data = (TrapMinigameData)MysteryManager.Instance.CurrentMystery.CurrentMinigameData;
            m_GameTime = data.NumberOfSecondsOnTimer;
            m_MatchTolerance = data.SnapDistance;
            m_BlueprintShowTime = data.BlueprintShowTimeInSeconds;
            m_PlanSprite = data.Blueprint;
        }
    }
    #region States
    /// <summary>
    /// Each state's enter, update, fixed-update and exit methods are registered under the id equal
    /// to its array index.
    /// </summary>
    private void InitSM()
    {
        m_States[(int)States.INTRO]   = new FredsTrapIntroState(this);
        m_States[(int)States.SHOW]    = new FredsTrapShowState(this);
        m_States[(int)States.BUILD]   = new FredsTrapBuildState(this);
        m_States[(int)States.OUTRO]   = new FredsTrapOutroState(this);
        m_States[(int)States.FAIL]    = new FredsTrapFailState(this);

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
    #endregion

    /// <summary>
    /// Holds the best candidate found so far; it starts with no slot and weight 0.
    /// </summary>
    private class MatchInfo
    {
        public BlueprintObject m_Object;
        public float m_Weight;

        public MatchInfo()
        {
            m_Object = null;
            m_Weight = 0.0f;
        }
    }

    #region Game Logic
    /// <summary>
    /// Scans every slot and keeps only a strictly higher weight, so a weight of 0 or less never
    /// matches and ties keep the earlier slot in placing order. For example, weights 0, 0.4 and 0.4
    /// select the slot at index 1.
    /// </summary>
    private MatchInfo GetBestMatch(FredsTrapObject i_Object)
    {
        MatchInfo match = new MatchInfo();
        for (int i = 0; i < m_BlueprintObjects.Count; i++)
        {
            float objectWeight = m_BlueprintObjects[i].Match(i_Object);
            if(objectWeight > match.m_Weight)
            {
                match.m_Object = m_BlueprintObjects[i];
                match.m_Weight = objectWeight;
            }
        }
        return match;
    }

    public override void StartGame()
    {
        base.StartGame();

        OnGameStart.Invoke();
    }

    /// <summary>
    /// Linear search on the slot's own id; returns null when no slot has that id.
    /// </summary>
    public BlueprintObject GetBlueprintObjectByID(int i_ID)
    {
        foreach(KeyValuePair<int, BlueprintObject> pair in m_BlueprintObjects)
        {
            if (pair.Value.m_ID == i_ID)
                return pair.Value;
        }

        return null;
    }

    /// <summary>
    /// The chosen slot's PlaceObject decides whether the drop is correct. Its events reach
    /// CorrectMatch or IncorrectMatch through the handlers wired in InitObjects. m_Match is set
    /// before that call.
    /// </summary>
    public void PlaceObject(FredsTrapObject i_Object)
    {
        MatchInfo match = GetBestMatch(i_Object);

        if(match.m_Object != null)
        {
            i_Object.m_Match = match.m_Object;
            match.m_Object.PlaceObject(i_Object);
        }
        else
        {
            // Reached when no slot returned a positive weight for this object.
            AudioManager.Instance.Play(AudioID_Global.mg_fredstrap_object_drop_wrong, null);
            OnNoMatch.Invoke(i_Object);
        }
    }

    public void UncoverBlueprint (bool i_Uncover = true)
    {
        for(int i = 0; i < m_BlueprintObjects.Count; i++)
        {
            m_BlueprintObjects[i].Uncover(i_Uncover);
        }
    }

    /// <summary>
    /// Called by name through Invoke in OnWin, so renaming this method silently breaks the call.
    /// Only slots flagged HideWhenFinished get the "TrapWin" trigger.
    /// </summary>
    public void BlueprintOUT()
    {
        for (int i = 0; i < m_BlueprintObjects.Count; i++)
        {
            if(m_BlueprintObjects[i].HideWhenFinished)
                m_BlueprintObjects[i].Animator.SetTrigger("TrapWin");
        }
    }

    public void DisableBlueprintObjects()
    {
        for (int i = 0; i < m_BlueprintObjects.Count; i++)
        {
            m_BlueprintObjects[i].gameObject.SetActive(false);
        }
    }

    public void ShowBlueprint (bool i_Show = true)
    {
        for (int i = 0; i < m_BlueprintObjects.Count; i++)
        {
            m_BlueprintObjects[i].Visible = i_Show;
        }
    }

    public List<BlueprintObject> GetBlueprintObjectsList()
    {
        List<BlueprintObject> objects = new List<BlueprintObject>();

        foreach(KeyValuePair<int, BlueprintObject> pair in m_BlueprintObjects)
        {
            objects.Add(pair.Value);
        }

        return objects;
    }

    /// <summary>
    /// Animation triggers fire only when the best slot changes: the old highlight goes back to
    /// "IDLEIN" and the new one gets "TrapHover". Calling this on every drag frame therefore does
    /// not retrigger them. A null object sends the current highlight back to idle.
    /// </summary>
    public void HighlightBestMatch(FredsTrapObject i_Object)
    {
        if (i_Object != null)
        {
            MatchInfo match = GetBestMatch(i_Object);
            if (match.m_Object != m_CurrentHighlight)
            {
                if (m_CurrentHighlight != null)
                {
                    m_CurrentHighlight.Animator.SetTrigger("IDLEIN");
                }

                if (match.m_Object != null)
                {
                    match.m_Object.Animator.SetTrigger("TrapHover");
                }
            
                m_CurrentHighlight = match.m_Object;
            }
        }
        else
        {
            if (m_CurrentHighlight != null)
            {
                m_CurrentHighlight.Animator.SetTrigger("IDLEIN");
            }
        }
    }

    /// <summary>
    /// Completes the slot keyed by the object's m_ID and counts the match. The game is won when the
    /// count reaches the number of slots; with 4 slots, the fourth correct match calls OnWin.
    /// </summary>
    public void CorrectMatch (FredsTrapObject i_Object)
    {
        m_BlueprintObjects[i_Object.m_ID].Complete();

        if(OnCorrectPlace != null)
            OnCorrectPlace.Invoke(i_Object);

        m_Matches++;

        if(m_Matches >= m_BlueprintObjects.Count)
        {
            OnWin();
        }
    }
    public void IncorrectMatch(FredsTrapObject i_Object)
    {
        // The time penalty is skipped while the hint tutorial is playing.
        if (!TutorialManager.Instance.IsTutorialPlaying(TutorialType.FredsTrapHint))
            m_Timer.AddSecondsToTimer(m_BadMatchTimeLost);

        if (OnIncorrectPlace != null)
            OnIncorrectPlace.Invoke(i_Object);
    }

    protected override void OnPause()
    {
        base.OnPause();
        m_Timer.Pause();
    }

    protected override void OnResume()
    {
        base.OnResume();
        m_Timer.Resume();
    }

    /// <summary>
    /// Only acts while a game is running, so a timer that ends after a win or a previous timeout
    /// does nothing. The fail state is entered before EndGame, and the voice line follows after a
    /// delay.
    /// </summary>
    private void OnTimerEnded()
    {
        if(GameStarted && !GameEnded)
        {
            StarManager.TryDisable(StarType.TimeLimit, string.Empty);
            m_SM.SetState((int)States.FAIL);
			if (OnTimeOut != null) 
			{
				OnTimeOut.Invoke ();
			}
            EndGame();
            StartCoroutine(PlayTimeOutVO());
        }
    }

    private IEnumerator PlayTimeOutVO()
    {
        // Waits Y_HAND_OFFSET seconds (2.5) before playing the timeout voice line.
        yield return new WaitForSeconds(Y_HAND_OFFSET);
        VOManager.Instance.Play(AudioID_Global.vo_selbevel_endlv_trapfail, VOManager.PlayMode.Interrupt);
    }

    #endregion

    #region IHintable
    public bool CanShowHint()
    {
        // Always true
        return true;
    }

    /// <summary>
    /// Going back to SHOW pauses the countdown for another preview and then returns to BUILD. Using
    /// a hint also forfeits the no-hints star.
    /// </summary>
    public void OnShowHint()
    {
        m_SM.SetState((int)States.SHOW);
        StarManager.TryDisable(StarType.NoHints, string.Empty);
    }
    #endregion

    #region IWinLose
    /// <summary>
    /// The win sequence starts BlueprintOUT after 0.5 s, fades the background and awards the time
    /// star with the elapsed time. The no-hints star is awarded only if the hint manager reports no
    /// use. It then enters OUTRO and ends the game.
    /// </summary>
    public override void OnWin()
    {
        base.OnWin();

        AudioManager.Instance.Play(AudioID_Global.mg_fredstrap_success, null);

        Invoke("BlueprintOUT", 0.5f);

        m_Loader.FadeBackground();

        StarManager.TryComplete(StarType.TimeLimit, Timer.TimeElapsed.ToString());

        if (!HintManager.Instance.HasBeenUsed)
        {
            StarManager.TryComplete(StarType.NoHints, string.Empty);
        }

        m_SM.SetState((int)States.OUTRO);
        EndGame();
    }
    #endregion

    #region Selbevel Snack Activity
    /// <summary>
    /// Public entry point so FredsTrapOutroState can reveal the snack box through the base class.
    /// </summary>
    public void ShowSelbevelSnackBox()
    {
        RevealSelbevelSnackBox();
    }
    #endregion

    #region ITutorial
    /// <summary>
    /// Flow stays paused for the whole tutorial; OnTutorial_Ended resumes it.
    /// </summary>
    public void OnTutorial_Started(TutorialType i_Type)
    {
        FlowManager.Instance.Pause();
    }
    public void OnTutorial_NextState (TutorialType i_Type, TutorialState i_State)
    {
        if(i_Type == TutorialType.FredsTrapHint)
        {
            // Step 0 shows the drag text with a Next button. The tutorial window's resume event is
            // hooked to OnTutoClick, which completes this step.
            if(i_State.State == 0)
            {
                i_State.m_Delay = 0.5f;
                i_State.m_NextButton = true;
                i_State.m_Text = LocID.id_Tutorial_FredsTrap_Drag.ToString();
                TutorialWindow window = (TutorialWindow)WindowManager.Instance.GetWindow(WindowID.ID.TutorialWindow);
                if (window)
                {
                    window.OnResume += OnTutoClick;
                }
            }
            // Step 1 is the final step: the player must drag from the tray to the placed object,
            // and it completes when slot 0 is matched correctly.
            if(i_State.State == 1)
            {
                i_State.m_FinalState = true;
                i_State.m_UseAlternateFade = true;
                TutorialInteractiveItem item1 = null;
                TutorialInteractiveItem item2 = null;
                // Every slot's Hidden child is regrouped under this one object at the origin, so a
                // single interactive item covers them all.
                GameObject cache = new GameObject();
                cache.transform.SetParent(transform);
                cache.transform.position = new Vector3(0, 0, 0);

                foreach (KeyValuePair<int, BlueprintObject> pair in m_BlueprintObjects)
                {
                    pair.Value.Hidden.transform.SetParent(cache.transform);
                }

                item1 = new TutorialInteractiveItem(cache);
                i_State.m_InteractiveItems.Add(item1);
                // Moves the grouped item 23 units along z from the origin.
                item1.Item.transform.position = new Vector3(item1.Item.transform.position.x, item1.Item.transform.position.y, item1.Item.transform.position.z + 23);
                FredsTrapHUDWindow window = (FredsTrapHUDWindow)WindowManager.Instance.GetWindow(WindowID.ID.FredsTrapHUDWindow);
                if (window)
                {
                    // item1 is reused here; the grouped item was already added to the state before
                    // this point.
                    item1 = new TutorialInteractiveItem(window.Tray.gameObject);
                    item2 = new TutorialInteractiveItem(window.PlacedObject);
                    item1.m_AnimationTrigger = "SwipeUp";
                    item1.m_Convert = true;
                    item1.m_HandYOffset = Y_HAND_OFFSET;
                    // The hint button is turned off during this step and turned back on in
                    // OnTutorial_Ended.
                    window.HintButton.disabled = true;
                    window.HintButton.enabled = false;
                    i_State.m_InteractiveItems.Add(item1);
                    i_State.m_InteractiveItems.Add(item2);
                }
                // Slot 0 has the lowest placing order; its correct match completes step 1 through
                // OnTutorialMatch.
                m_BlueprintObjects[0].OnCorrectMatch += OnTutorialMatch;
            }
        }
    }

    private void OnTutoClick()
    {
        TutorialManager.Instance.TryCompleteState(TutorialType.FredsTrapHint, 0);
    }

    private void OnTutorialMatch(FredsTrapObject i_Trap)
    {
        TutorialManager.Instance.TryCompleteState(TutorialType.FredsTrapHint, 1);
    }

    public void OnTutorial_Ended(TutorialType i_Type)
    {
        FredsTrapHUDWindow window = (FredsTrapHUDWindow)WindowManager.Instance.GetWindow(WindowID.ID.FredsTrapHUDWindow);
        if (window)
        {
            window.HintButton.disabled = false;
            window.HintButton.enabled = true;
        }

        FlowManager.Instance.Resume();
    }
    private void OnTuto_Resume()
    {
    }
    #endregion

    #endregion
}
