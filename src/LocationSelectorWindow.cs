/*
 * Drives the level map for the current mystery. It clones a level display onto each map node and
 * joins each pair of neighbouring nodes with a stretched, rotated rope. Level displays report
 * progress and unlocks through callbacks, and these become events in a min-priority queue:
 * evidence pins at 0, stamps and tutorials at 1, unlocks at 2. Update starts the next event only
 * after loading has finished and no event is running, and on a scrollable map it first scrolls to
 * the event's node. Event handlers, coroutines and cutscene callbacks lead to FinishEvent, which
 * clears the current event and tries the next at once. Input is blocked while any event is queued
 * or running and during the first scroll.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CutsceneSystem;
using Priority_Queue;
using DRAVATRO;
using DRAVATRO.Audio;
using RenneVan;
using TMPro;
using TutorialSystem;
using UnityEngine;
using UnityEngine.UI;

public class LocationSelectorWindow : BaseWindow,
                                      ITutoriable
{
    /// <summary>
    /// Seconds between idle voice lines after the first one, which fires when m_TimeUntilVO's
    /// starting 15 seconds run out.
    /// </summary>
    private const float TIME_BETWEEN_VOS = 20f;

    [SerializeField] private                                ScrollRect                        m_ScrollRect       = null;
    [SerializeField] private                                ScrollRectHelper                  m_ScrollRectHelper = null;
    [SerializeField] private                                LevelDisplay                      m_LevelNodePrefab  = null;
    [SerializeField] private                                TextMeshProUGUI                   m_SnacksLabel      = null;
    [SerializeField] private                                GameObject                        m_InputBlocker     = null;
    /// <summary>
    /// GetCostumeButton searches this array for the first entry whose GameObject name contains
    /// "Costume".
    /// </summary>
    [SerializeField] private                                DRAVATRO.UI.EventButton[]              m_Buttons          = null;
    /// <summary>
    /// Chance, from 0 to 1, that StampStars plays the box cutscene when a box became available but
    /// was not found. At .33, roughly one such stamp event in three shows it, and only once the
    /// snack box tutorial is done.
    /// </summary>
    [Range(0,1)]
    public                                                  float                             m_BoxAvailableCutsceneRate = .33f;

    /// <summary>
    /// One map anchor per level, in level order. Index i here, in m_Levels and in the mystery's
    /// Locations list is treated as the same level throughout.
    /// </summary>
    [SerializeField] protected                              List<Transform>                   m_Nodes       = new();
    [SerializeField] private                                GameObject[]                      m_ShimmerFX   = { };
    /// <summary>
    /// Cloned displays built by Init, one per entry of m_Nodes and in the same order.
    /// </summary>
    List<LevelDisplay>                                      m_Levels            = new();
    /// <summary>
    /// Min-priority queue with room for 10 events. A lower number is dequeued first, so evidence
    /// pins (0) run before stamps and tutorials (1), which run before unlocks (2).
    /// </summary>
    private FastPriorityQueue<LocationSelectorEvent>        m_EventQueue        = new(10);
    private Mystery                                         m_Mystery           = null;
    /// <summary>
    /// The event being played. While it is non-null no other event starts, and the tutorial
    /// handlers read its display.
    /// </summary>
    private LocationSelectorEvent                           m_CurrentEvent      = null;
    /// <summary>
    /// True while inputs are blocked. OnClick_Level and OnClick_Back ignore presses then.
    /// </summary>
    private bool                                            m_InTransition      = false;
    /// <summary>
    /// Set while a pre-location or box popup is open, so a second level click cannot open another.
    /// </summary>
    private bool                                            m_PopupOpened       = false;
    /// <summary>
    /// Stays false until the loading window finishes, so events queued during Start wait rather
    /// than play behind the loading screen.
    /// </summary>
    private bool                                            m_EventsEnabled     = false;
    /// <summary>
    /// True from InitScrollPosition until the scroll helper reports the first scroll done. It keeps
    /// inputs blocked meanwhile.
    /// </summary>
    private bool                                            m_IsRepositioning   = false;
    private float                                           m_ScrollTarget      = 0f;

    /// <summary>
    /// Countdown in seconds to the next idle voice line. Update refills it with TIME_BETWEEN_VOS.
    /// </summary>
    protected float                                         m_TimeUntilVO       = 15f;

    //--------------------------------------------------------------------------
    //  METHODS
    //--------------------------------------------------------------------------
    protected override void Awake()
    {
        base.Awake();

        // The blocker starts hidden. From then on UpdateEventQueue sets it every frame.
        m_InputBlocker.SetActive( false );
    }

    protected virtual void Start()
    {
        // Stop Loading UI and Menu Music
        Singleton<AudioManager>.Instance.Stop( RenneVan.AudioID_Global.mus_menu );

        // Start Location Selector Music and Ambience
        Singleton<AudioManager>.Instance.Play( RenneVan.AudioID_Global.mus_locationselector, null );
        Singleton<AudioManager>.Instance.Play( RenneVan.AudioID_Global.amb_location_selector, null );
        
        // m_Mystery must be set here, before Init and before OnDestroy, which unsubscribes from
        // it.
        m_Mystery = Singleton<MysteryManager>.Instance.CurrentMystery;
        m_Mystery.SetDownloaded();
        m_Mystery.LoadData();

        m_SnacksLabel.text = Singleton<ProgressionManager>.Instance.SelbevelSnacks.ToString();
        // Later location unlocks refresh the matching display. OnDestroy removes this handler
        // again.
        m_Mystery.OnLocation_Unlocked += OnLocation_Unlocked;

        this.Init();

        // With asynnchronous loading, this code block is now healthy again
        LoadingWindow.WaitForLoad( EnableEvents );
        // Both callbacks wait for loading. InitScrollPosition reads the queue, so events queued by
        // then decide where the map first scrolls.
        LoadingWindow.WaitForLoad( InitScrollPosition );

        this.CheckBonanzaCompletion();
    }

    protected override void Update()
    {
        base.Update();

        this.UpdateEventQueue();

        // Starting from 15, the first idle line comes after about 15 seconds and later ones every
        // 20 seconds.
        this.m_TimeUntilVO -= Time.deltaTime;
        if( this.m_TimeUntilVO < 0f )
        {
            this.m_TimeUntilVO = LocationSelectorWindow.TIME_BETWEEN_VOS;
            // The voice plays only when fewer than two windows are active. The timer is refilled
            // either way, so a skipped line waits another full interval.
            if( Singleton<WindowManager>.Instance.ActiveWindows.Count < 2 )
                Singleton<VOManager>.Instance.Play( RenneVan.AudioID_Global.vo_various_levelselector_idle, VOManager.PlayMode.Ignorable );
        }
    }

    void OnDestroy()
    {
        // Stopping sound is skipped when no AudioManager instance exists.
        if( Singleton<AudioManager>.Exists() )
        {
            Singleton<AudioManager>.Instance.Stop( RenneVan.AudioID_Global.amb_location_selector );
            Singleton<AudioManager>.Instance.Stop( RenneVan.AudioID_Global.mus_locationselector );
        }

        m_Mystery.OnLocation_Unlocked -= OnLocation_Unlocked;
    }

    void Init()
    {
        // Initialize Nodes
        for ( int i = 0; i < m_Nodes.Count; ++i )
        {
            // Create a copy from the prefab, in order to initialize it with the mystery data
            LevelDisplay node = Instantiate( m_LevelNodePrefab );
            // The scene node already holds a LevelDisplay. Its settings are copied onto the fresh
            // prefab instance, which is then parented to the node at its origin with unit scale.
            LevelDisplay levelNode = m_Nodes[i].GetComponentInChildren<LevelDisplay>();
            node.CloneFrom( levelNode );
            node.transform.SetParent( m_Nodes[i] );
            node.transform.localPosition = Vector3.zero;
            node.transform.localScale = Vector3.one;
            m_Levels.Add( node );

            // Initialize the node
            node.OnClicked += OnClick_Level;
            node.OnNeedUnlock += OnUnlocked_Level;
            node.OnProgress += OnProgress_Level;
            // The click, unlock and progress handlers are attached before Init(i), so any callback
            // raised from it reaches this window.
            node.Init( i );

            // Initialize the rope. Last node misses it
            if ( i < m_Nodes.Count - 1 )
            {
                // Each rope starts at node i and spans to node i+1, so n nodes give n-1 visible
                // ropes and the last node's rope is hidden.
                RectTransform source = m_Nodes[i].GetComponent<RectTransform>();
                RectTransform destination = m_Nodes[i + 1].GetComponent<RectTransform>();
                InitRope( node.Rope, source, destination );
            }
            else
            {
                node.Rope.gameObject.SetActive( false );
            }
        }
    }

    // ---------------------------------------
    // BaseWindow
    // ---------------------------------------
    public override bool OnBackButton()
    {
        // Returns true even when OnClick_Back ignores the press because a transition is running.
        OnClick_Back();

        return true;
    }

    void InitRope( RectTransform i_Rope, RectTransform i_Source, RectTransform i_Destination )
    {
        // Place to its source
        i_Rope.transform.position = i_Source.transform.position;

        // Initizalize size
        float deltaX = (i_Destination.anchoredPosition.x - i_Source.anchoredPosition.x);
        float deltaY = ( i_Destination.anchoredPosition.y - i_Source.anchoredPosition.y );
        // Length is the straight-line distance between the two anchored positions. For example,
        // deltaX 100 and deltaY -100 give about 141.4.
        float distance = Mathf.Sqrt( Mathf.Pow( deltaX, 2 ) + Mathf.Pow( deltaY, 2 ) );
        i_Rope.sizeDelta = new Vector2( distance, i_Rope.sizeDelta.y );

        // Rotate rope
        float rotationAngle = Vector2.Angle( Vector2.right, new Vector2( deltaX, deltaY ) );
        // Vector2.Angle is unsigned (0 to 180), so the sign comes from deltaY. The same 100/-100
        // gap gives 45 degrees, turned to -45 so the rope points down and to the right.
        float rotationFactor = 1;
        if ( deltaY < 0 )
        {
            rotationFactor = -1;
        }
        i_Rope.transform.localEulerAngles = new Vector3( 0, 0, rotationAngle * rotationFactor );
    }

    void EnableEvents()
    {
        // The first time the event queue has anything to attend, the events will start being processed
        m_EventsEnabled = true;
    }

    void UpdateEventQueue()
    {
        // Runs every frame via Update. Inputs are enabled only when nothing is queued, nothing is
        // running and the first scroll is done.
        EnableInputs( m_EventQueue.Count == 0 && m_CurrentEvent == null && !m_IsRepositioning );
        // One event at a time: a new one starts only after FinishEvent clears m_CurrentEvent.
        if ( m_EventsEnabled && m_CurrentEvent == null && m_EventQueue.Count > 0 )
        {
            StartNextEvent();
        }
    }

    void AddEventToQueue( LocationSelectorEvent.Type i_Type, LevelDisplay i_Display, int i_Priority )
    {
        // The priority goes straight to the FastPriorityQueue, where smaller values dequeue
        // earlier.
        m_EventQueue.Enqueue( new LocationSelectorEvent( i_Type, i_Display ), i_Priority );
    }

    void StartNextEvent()
    {
        m_CurrentEvent = m_EventQueue.Dequeue();
        // On a scrollable map the event waits until the helper has scrolled to its node. An event
        // with no display, or a map that scrolls in neither direction, starts at once.
        if ( m_CurrentEvent.m_LevelDisplay != null && ( m_ScrollRectHelper.ScrollRect.vertical || m_ScrollRectHelper.ScrollRect.horizontal ) )
        {
            m_ScrollRectHelper.m_NormalizedTarget = GetLevelDisplayNormalizedPosition( m_CurrentEvent.m_LevelDisplay.m_LevelIndex );
            // OnNextEvent_Ready unsubscribes itself, so each finished scroll starts only this one
            // event.
            m_ScrollRectHelper.m_OnRepositionComplete += OnNextEvent_Ready;
        }
        else
        {
            OnNextEvent_Ready();
        }
    }

    void FinishEvent()
    {
        // Clearing the event before UpdateEventQueue lets the next queued event start within this
        // same call.
        m_CurrentEvent = null;
        this.UpdateEventQueue();
    }

    public void EnableInputs( bool i_Enable = true )
    {
        // m_InTransition mirrors the blocker, so the click handlers can test a flag instead of the
        // blocker object.
        m_InTransition = !i_Enable;
        m_InputBlocker.SetActive( !i_Enable );
    }

    float GetLevelDisplayNormalizedPosition( int i_DisplayIndex )
    {
        /* Different approach for the computation now that the horizontal scroll uses grid transform, which doesn't let directly
         * obtain the difference of them by changing the x value of content anchored position. The content comprises the entire
         * width of the nodes so it's a matter of adapting
         */
        Transform destination = m_Nodes[i_DisplayIndex];
        // Converts a node's anchored x into a 0–1 scroll value, offset by a third of the viewport
        // width. Example: content 3000 wide and viewport 900 give a scrollable width of 2100 and
        // an offset of 300. A node at x 1200 gives 900/2100 ≈ 0.43; a node at x 100 gives a
        // negative value clamped to 0. The index must be valid for m_Nodes.
        float scrollableContentWidth = m_ScrollRect.content.rect.width - m_ScrollRect.viewport.rect.width;
        float viewportHalfWidth = m_ScrollRect.viewport.rect.width / 3;
        float contentPositionForDisplayCentered = destination.GetComponent<RectTransform>().anchoredPosition.x - viewportHalfWidth;
        return Mathf.Clamp( contentPositionForDisplayCentered / scrollableContentWidth, 0, 1 );
    }

    void InitScrollPosition()
    {
        // Scroll position is done only if this mystery has some spatial distribution
        if ( !m_ScrollRectHelper.ScrollRect.vertical && !m_ScrollRectHelper.ScrollRect.horizontal )
        {
            // Returning here leaves m_IsRepositioning false, so inputs are not held for a scroll
            // that never happens.
            return;
        }

        float normalizedPosition = 0;

        // Start processing the queue if any event was found during Unlocks
        m_IsRepositioning = true;
        // With nothing queued, the map centres on the player's progress. Otherwise it scrolls to
        // the first queued event's node, where the queue will start.
        if ( m_EventQueue.Count == 0 )
        {
            // During a normal play through, the new level will pop right in the center
            if ( Singleton<MysteryManager>.Instance.CurrentMystery.CurrentLocationIndex != -1 )
            {
                int centerIndex = Singleton<MysteryManager>.Instance.CurrentMystery.CurrentLocationIndex;
                // Targets the node after the current location, stepping back on the last location
                // so the target stays in range. With 5 locations, index 1 targets node 2 and index
                // 4 targets node 4.
                if ( centerIndex == Singleton<MysteryManager>.Instance.CurrentMystery.Locations.Count - 1 ) centerIndex--;
                normalizedPosition = GetLevelDisplayNormalizedPosition( centerIndex + 1 );
            }
            else
            {
                // With no current location, a solved mystery scrolls back to the first node and an
                // unsolved one to the highest completed location.
                if ( Singleton<MysteryManager>.Instance.CurrentMystery.Solved )
                    normalizedPosition = GetLevelDisplayNormalizedPosition( 0 );
                else
                {
                    int centerIndex = Singleton<MysteryManager>.Instance.CurrentMystery.GetHighestLocationDone();
                    normalizedPosition = GetLevelDisplayNormalizedPosition( centerIndex );
                }
            }
        }
        else
        {
            // First only peeks at the queue, so StartNextEvent still dequeues this same event
            // later.
            LevelDisplay firstDisplay = m_EventQueue.First.m_LevelDisplay;
            normalizedPosition = GetLevelDisplayNormalizedPosition( firstDisplay.m_LevelIndex );
        }

        m_ScrollRectHelper.m_NormalizedTarget = normalizedPosition;
        // OnRepositionDone clears m_IsRepositioning, which releases the input block set above.
        m_ScrollRectHelper.m_OnRepositionComplete += OnRepositionDone;
    }

    void OnRepositionDone()
    {
        m_IsRepositioning = false;
    }

    void ShowEvidenceCutscene( LevelDisplay i_Display )
    {
        bool hasEvidences = false;

        // Evidence counts as present if any evidence object is active. The first level never pins
        // evidence.
        for ( int i = 0; i < i_Display.Evidences.Length; ++i ) hasEvidences |= i_Display.Evidences[i].gameObject.activeSelf;
        if ( i_Display.m_LevelIndex == 0 ) hasEvidences = false;
        // When evidence exists, the pinning coroutine and the clue cutscene run side by side. The
        // event ends when that cutscene completes, or at once when there is no ClueFound cutscene
        // or no evidence.
        if ( hasEvidences )
        {
            // Pin the evidence one at a time
            StartCoroutine( PinEvidences( m_CurrentEvent.m_LevelDisplay ) );

            // Give clue cutscene
            CutsceneTriggerEvent evidenceEvent = i_Display.Location.GetCutsceneEvent( CutsceneTriggerType.ClueFound );
            if ( evidenceEvent != null )
            {
                // Fade is turned off after the cutscene starts. The completion handler
                // unsubscribes itself before calling FinishEvent.
                CutsceneManager.Instance.StartCutsceneByName( evidenceEvent.m_CutsceneName, false );
                CutsceneManager.Instance.DisableFade();
                CutsceneManager.Instance.OnCutsceneComplete += OnEvidenceCutscene_Completed;
            }
            else
            {
                OnEvidenceCutscene_Completed();
            }
        }
        else
        {
            OnEvidenceCutscene_Completed();
        }
    }

    IEnumerator PinEvidences( LevelDisplay i_Display )
    {
        i_Display.ShowEvidences( false );
        for ( int i = 0; i < i_Display.Evidences.Length; ++i )
        {
            // Each active evidence in turn, one second apart, plays a sound, turns white and gets
            // its IN trigger with any pending IDLEOUT trigger cleared.
            if ( i_Display.Evidences[i].gameObject.activeSelf )
            {
                yield return new WaitForSeconds( 1f );
                Singleton<AudioManager>.Instance.Play( AudioID_Global.ui_location_selector_new_evidence, null );

                i_Display.Evidences[i].color = Color.white;

                i_Display.EvidencesAnimators[i].ResetTrigger( "IDLEOUT" );
                i_Display.EvidencesAnimators[i].SetTrigger( "IN" );
            }
        }
        // After a final second the cutscene manager is resumed.
        yield return new WaitForSeconds( 1f );
        CutsceneManager.Instance.Resume();
    }

    void OnEvidenceCutscene_Completed()
    {
        CutsceneManager.Instance.OnCutsceneComplete -= OnEvidenceCutscene_Completed;
        FinishEvent();
    }

    IEnumerator StampStars( LevelDisplay i_Display )
    {
        // Timeline: a 1 s pause, one star every 0.5 s, the box effects, another 1 s pause, then
        // the optional cutscene. Three stars take about 3.5 s before that point.
        List<ResultStarDisplay> stars = i_Display.m_StarsUnlocked;

        yield return new WaitForSeconds( 1f );

        for ( int i = 0; i < stars.Count; ++i )
        {
            Singleton<AudioManager>.Instance.Play( AudioID_Global.ui_location_selector_star_collected, null );
            stars[i].m_Animator.SetTrigger( "IN" );
            yield return new WaitForSeconds( .5f );
        }

        // When m_BoxUnlocked is set the display turns golden. When m_BoxFound is set it plays the
        // found effect.
        if ( i_Display.m_BoxUnlocked )
        {
            Singleton<AudioManager>.Instance.Play( AudioID_Global.ui_location_selector_scoobysnackbox_available, null );
            i_Display.TriggerGolden();
        }

        if ( i_Display.m_BoxFound )
        {
            Singleton<AudioManager>.Instance.Play( AudioID_Global.ui_location_selector_scoobysnackbox_opened, null );
            i_Display.TriggerBoxFound();

            // The costume tutorial is queued at priority 1. It can only start after this event
            // finishes, and it runs ahead of any queued unlocks.
            if ( !Singleton<TutorialManager>.Instance.IsTutorialCompleted( TutorialType.ToCostume ) )
                this.AddEventToQueue( LocationSelectorEvent.Type.CostumeTutorial, this.m_CurrentEvent.m_LevelDisplay, 1 );
        }

        // The bonanza tutorial is queued only during the bonanza event, with more than one coin,
        // its first part not done and the costume-equip tutorial done.
        if( CostumeBonanzaManager.IsDuringBonanzaEvent() && 
            Singleton<ProgressionManager>.Instance.BonanzaCoins > 1 &&
            !Singleton<TutorialManager>.Instance.IsTutorialCompleted( TutorialType.BonanzaFirstPart ) &&
            Singleton<TutorialManager>.Instance.IsTutorialCompleted( TutorialType.EquipCostume) )
            this.AddEventToQueue( LocationSelectorEvent.Type.BonanzaTutorial, this.m_CurrentEvent.m_LevelDisplay, 1 );
        

        yield return new WaitForSeconds( 1f );

        // Open the cutscene for the unlocked snack box when a cutscene is available and all stamps are done. 
        if ( i_Display.m_BoxUnlocked && !i_Display.m_BoxFound && UnityEngine.Random.Range( 0f, 1f ) < m_BoxAvailableCutsceneRate && Singleton<TutorialManager>.Instance.IsTutorialCompleted( TutorialType.SelbevelSnackBoxUnlocked ) )
        {
            // Only a box that is available but not found can trigger this cutscene, at
            // m_BoxAvailableCutsceneRate odds. Its completion handler then reaches FinishStamping
            // just like the direct path.
            CutsceneManager.Instance.StartCutsceneByName( "BoxUnlocked", false );
            CutsceneManager.Instance.DisableFade();
            CutsceneManager.Instance.OnCutsceneComplete += OnBoxCutsceneEnded;
        }
        else
        {
            FinishStamping();
        }
    }

    void OnBoxCutsceneEnded()
    {
        CutsceneManager.Instance.OnCutsceneComplete -= OnBoxCutsceneEnded;
        FinishStamping();
    }
    
    void FinishStamping()
    {
        // This will start the snack box tutorial, every time it is available and hasn't been seen before, no matter
        // if it was achieved in this session or not
        if ( !Singleton<TutorialManager>.Instance.IsTutorialCompleted( TutorialType.SelbevelSnackBoxUnlocked ) && m_CurrentEvent.m_LevelDisplay.Location.IsAllStarsUnlocked() && !m_CurrentEvent.m_LevelDisplay.Location.IsSelbevelSnackModeCompleted() )
        {
            // This branch does not call FinishEvent. m_CurrentEvent stays set, which holds the
            // queue and lets the tutorial state handlers reach this display.
            StartSnackTutorial();
        }
        else
        {
            // if the player has completed the feature of the box, the tutorial is already done and we can jump it
            if ( m_CurrentEvent.m_LevelDisplay.Location.IsSelbevelSnackModeCompleted() )
                Singleton<TutorialManager>.Instance.ForceCompleteTutorial( TutorialType.SelbevelSnackBoxUnlocked );

            // FinishEvent runs before OnFinishStamping, so the next queued event may already have
            // started when an override leaves the screen.
            FinishEvent();
            this.OnFinishStamping();
        }
    }

    protected virtual void OnFinishStamping()
    {
        // For a mystery whose file name contains the literal, at location index 2 and not solved,
        // the map is left as if Back were pressed. Subclasses can override this.
        if ( Singleton<MysteryManager>.Instance.CurrentMystery != null )
            if ( Singleton<MysteryManager>.Instance.CurrentMystery.Data.m_FileName.Contains( "Talvivo" ) && Singleton<MysteryManager>.Instance.CurrentMystery.CurrentLocationIndex == 2 && !Singleton<MysteryManager>.Instance.CurrentMystery.Solved )
                this.OnClick_Back();
    }

    void TryUnlockLevel( LevelDisplay i_Display )
    {
        StartCoroutine( UnlockLevel( i_Display ) );
    }

    IEnumerator UnlockLevel( LevelDisplay i_Display )
    {
        // Waits before and after the unlock: 0.5 s each normally and 2 s each for the first level,
        // so a whole unlock event lasts 1 s or 4 s.
        float timeToWait = 0.5f;

        if ( i_Display.m_LevelIndex == 0 ) timeToWait = 2f;

        yield return new WaitForSeconds( timeToWait );
        Singleton<AudioManager>.Instance.Play( AudioID_Global.ui_location_selector_new_level, null );

        i_Display.Unlock();
        yield return new WaitForSeconds( timeToWait );
        FinishEvent();
    }

    void OnSelbevelBoxGiftCutscene_Completed()
    {
        CutsceneManager.Instance.OnCutsceneComplete -= OnSelbevelBoxGiftCutscene_Completed;
        FinishEvent();

        // Present and enable the popup "you got a new Selbevel Box!" that can be enabled directly or via tutorial
        Singleton<WindowManager>.Instance.AddWindow( WindowID.ID.SelbevelSnackBoxPopup );
        SelbevelSnackBoxPopup popup = ( SelbevelSnackBoxPopup )Singleton<WindowManager>.Instance.GetWindow( WindowID.ID.SelbevelSnackBoxPopup );
        if ( popup != null )
            popup.SetLoading( false );
    }

    // TUTORIAL
    void StartSnackTutorial()
    {
        Singleton<TutorialManager>.Instance.TryStartTutorial( this, TutorialType.SelbevelSnackBoxUnlocked );
    }

    void StartCostumeTutorial()
    {
        Singleton<TutorialManager>.Instance.TryStartTutorial(this, TutorialType.ToCostume);
    }

    void StartBonanzaTutorial()
    {
        Singleton<TutorialManager>.Instance.TryStartTutorial(this, TutorialType.BonanzaFirstPart);
    }

    void EnableShimmer( bool i_Enable = true )
    {
        for ( int i = 0; i < m_ShimmerFX.Length; ++i ) m_ShimmerFX[i].SetActive( i_Enable );
    }

    // Click Events
    public void OnClick_Level( LevelDisplay i_Display )
    {
        // A locked display only plays the locked sound.
        if ( i_Display.LockState == LevelDisplay.eLevelLockState.UNLOCKED )
        {
            // This reads as (not in transition and no popup open) or snack tutorial playing. The
            // tutorial's click therefore gets through even while inputs are blocked.
            if (!m_InTransition && !m_PopupOpened || Singleton<TutorialManager>.Instance.IsTutorialPlaying(TutorialType.SelbevelSnackBoxUnlocked))
            {
                Singleton<AudioManager>.Instance.Play( AudioID_Global.ui_button_press, null );

                // Cutscene-type locations skip the popups and go straight to OnConfirm_Play.
                if( i_Display.Location.Data.m_Type != MysteryUtility.eMinigameType.CUTSCENE.ToString() )
                {
                    // Box popup available
                    if ( !i_Display.Location.IsSelbevelSnackModeCompleted() && i_Display.Location.IsAllStarsUnlocked() )
                    {
                        // A location with all stars whose box mode is not completed gets the box
                        // popup. Any other gets the standard pre-location popup, which is given
                        // the level index from m_Levels. m_PopupOpened is set only when the popup
                        // is found.
                        Singleton<WindowManager>.Instance.AddWindow( WindowID.ID.SelbevelBoxAvailablePopup );
                        SelbevelBoxAvailablePopup popup = ( SelbevelBoxAvailablePopup )Singleton<WindowManager>.Instance.GetWindow( WindowID.ID.SelbevelBoxAvailablePopup );
                        if ( popup != null )
                        {
                            popup.FeedLocation(i_Display.Location);
                            popup.OnPlay += OnConfirm_Play;
                            popup.OnClosed += OnPopup_Closed;
                            m_PopupOpened = true;
                        }
                    }
                    // Standard popup
                    else
                    {
                        Singleton<WindowManager>.Instance.AddWindow( WindowID.ID.PreLocationPopup );
                        PreLocationPopup popup = ( PreLocationPopup )Singleton<WindowManager>.Instance.GetWindow( WindowID.ID.PreLocationPopup );
                        if ( popup != null )
                        {
                            popup.Init( m_Mystery, i_Display.Location, m_Levels.IndexOf( i_Display ) );
                            popup.OnPlay += OnConfirm_Play;
                            popup.OnClosed += OnPopup_Closed;
                            m_PopupOpened = true;
                        }
                    }

                    if ( m_ShimmerFX != null )
                    {
                        // Shimmer stays off while a popup is up; OnPopup_Closed turns it back on.
                        EnableShimmer( false );
                    }
                }
                else
                {
                    OnConfirm_Play( i_Display.Location );
                }
            }
        }
        else
        {
            Singleton<AudioManager>.Instance.Play( AudioID_Global.ui_item_locked, null );
        }
    }

    public void OnConfirm_Play( Location i_Location )
    {
        // Progress is saved first. The mystery then continues at the location's index in
        // m_Mystery.Locations, and the loading window is told which selector window to remove.
        Singleton<SaveGameManager>.Instance.SaveAllData();

        // Jump to the location
        Singleton<MysteryManager>.Instance.CurrentMystery.ContinueAtIndex( m_Mystery.Locations.IndexOf( i_Location ) );

        // Let the loading window remove the local selector window
        LoadingWindow.m_ToRemove = Singleton<MysteryManager>.Instance.CurrentMystery.LinkedAsset.m_SelectorID;
    }

    public void OnPopup_Closed( Location i_Location )
    {
        m_PopupOpened = false;
        if ( m_ShimmerFX != null )
        {
            EnableShimmer( true );
        }
    }

    void OnProgress_Level( LevelDisplay i_Display )
    {
        AddEventToQueue( LocationSelectorEvent.Type.Stamp, i_Display, 1 );
    }

    void OnUnlocked_Level( LevelDisplay i_Display )
    {
        // Unlocking level n first queues an evidence pin on level n-1 at priority 0. That level's
        // evidence is hidden now and revealed again by PinEvidences. Level 0 has no predecessor,
        // so it is only unlocked.
        if ( i_Display.m_LevelIndex > 0 )
        {
            m_Levels[i_Display.m_LevelIndex - 1].ShowEvidences( false );
            AddEventToQueue( LocationSelectorEvent.Type.PinEvidences, m_Levels[i_Display.m_LevelIndex - 1], 0 );
        }

        // The unlock itself waits at priority 2, after any pin or stamp.
        AddEventToQueue( LocationSelectorEvent.Type.UnlockLevel, i_Display, 2 );
    }

    void OnNextEvent_Ready()
    {
        // Removing the handler is harmless when it was never added, which covers the direct call
        // from StartNextEvent.
        m_ScrollRectHelper.m_OnRepositionComplete -= OnNextEvent_Ready;
        switch ( m_CurrentEvent.m_Type )
        {
            // Each case starts the event's work. The stamp, pin and unlock paths later lead to
            // FinishEvent.
            case LocationSelectorEvent.Type.Stamp:
                StartCoroutine( StampStars( m_CurrentEvent.m_LevelDisplay ) );
                break;

            case LocationSelectorEvent.Type.PinEvidences:
                ShowEvidenceCutscene( m_CurrentEvent.m_LevelDisplay );
                break;

            case LocationSelectorEvent.Type.UnlockLevel:
                TryUnlockLevel( m_CurrentEvent.m_LevelDisplay );
                break;

            case LocationSelectorEvent.Type.SelbevelSnackBoxTutorial:
                StartSnackTutorial();
                break;

            case LocationSelectorEvent.Type.CostumeTutorial:
                StartCostumeTutorial();
                break;

            case LocationSelectorEvent.Type.BonanzaTutorial:
                StartBonanzaTutorial();
                break;

            default:
                break;
        }
    }

    public void OnClick_Back()
    {
        // Ignored while inputs are blocked.
        if ( !m_InTransition )
        {
            Close( false );

            // GO back to the selector window and remove the current episode scene
            string bundleToRemove = Singleton<MysteryManager>.Instance.CurrentMystery.Data.m_Bundle;
            LoadingWindow.m_NextWindow = WindowID.ID.MysterySelectorWindow;
            LoadingWindow.m_NextBundlesToUnload.Add( bundleToRemove );

            // A companion bundle with the "_includeindemo" suffix is unloaded too when it exists.
            if ( Singleton<AssetbundleManager>.Instance.CheckIfAssetBundleExists( bundleToRemove + "_includeindemo" ) )
            {
                LoadingWindow.m_NextBundlesToUnload.Add( bundleToRemove + "_includeindemo" );
            }

            Singleton<WindowManager>.Instance.AddWindow( WindowID.ID.LoadingWindow );
        }
    }

    public virtual void OnClick_Costume()
    {
        // The selector id string is parsed into a window id; Enum.Parse throws if it names no
        // member. The same id is removed by the loading window and stored in
        // CostumeWindow.PREVIOUS_WINDOW.
        WindowID.ID selector_windowid = (WindowID.ID)Enum.Parse(typeof(WindowID.ID), Singleton<MysteryManager>.Instance.CurrentMystery.Data.m_SelectorID);
        LoadingWindow.m_ToRemove = selector_windowid;
        CostumeWindow.PREVIOUS_WINDOW = selector_windowid;
        LoadingWindow.m_NextWindow = WindowID.ID.CostumeWindow;
        Singleton<WindowManager>.Instance.AddWindow( WindowID.ID.LoadingWindow );
    }

    public void OnClick_Settings()
    {
        // Shimmer is off while settings are open; OnClose_Settings turns it back on.
        Singleton<WindowManager>.Instance.AddWindow( WindowID.ID.SettingsPopup );
        EnableShimmer( false );
        SettingsPopup popup = ( SettingsPopup )Singleton<WindowManager>.Instance.GetWindow( WindowID.ID.SettingsPopup );
        if ( popup != null )
        {
            popup.OnClosed += OnClose_Settings;
        }

    }

    void OnClose_Settings()
    {
        EnableShimmer( true );
    }

    void OnLocation_Unlocked(Location i_Location)
    {
        // Relies on m_Levels being in the same order as Locations.
        int i = Singleton<MysteryManager>.Instance.CurrentMystery.Locations.IndexOf(i_Location);
        m_Levels[i].UpdateDisplay();
    }

    void CheckBonanzaCompletion()
    {
        // Outside the bonanza event, nothing is marked.
        if (!CostumeBonanzaManager.IsDuringBonanzaEvent())
        {
            return;
        }

        // Returns at the first hidden-objects location that still holds unearned coins. If none
        // does, including a mystery with no such locations, all coins are marked as collected.
        foreach (Location location in Singleton<MysteryManager>.Instance.CurrentMystery.Locations)
        {
            // Each location's type string is parsed to the enum, and Enum.Parse throws on a name
            // that is not a member.
            MysteryUtility.eMinigameType type = (MysteryUtility.eMinigameType)Enum.Parse(typeof(MysteryUtility.eMinigameType), location.Data.m_Type);
            if (type == MysteryUtility.eMinigameType.HIDDEN_OBJECTS)
            {
                HiddenObjectsMinigameData data = (HiddenObjectsMinigameData)location.Data.m_Minigame;
                if(data.NumberOfHiddenBonanzaCoins > 0 && !location.m_BonanzaCoinsEarned)
                {
                    return;
                }
            }
        }

        Singleton<MysteryManager>.Instance.CurrentMystery.SetAllBonanzaCoinsCollected();
    }

    // Tutorial methods
    public void OnTutorial_Started( TutorialType i_Type )
    {
        // The costume button is enabled so the tutorial can point at it.
        if ( i_Type == TutorialType.ToCostume )
        {
            GetCostumeButton().disabled = false;
        }
    }

    public void OnTutorial_NextState( TutorialType i_Type, TutorialState i_State )
    {
        switch ( i_Type )
        {
            case TutorialType.SelbevelSnackBoxUnlocked:
                // State 0 points the hand at the current event's display, which is why
                // m_CurrentEvent must still be set. It moves that display's rope under the window
                // and waits for the click in OnTutorialDisplay_Click.
                if ( i_State.State == 0 )
                {
                    // First interaction is with the stamp, so it is already present in the scene
                    TutorialInteractiveItem hand = new TutorialInteractiveItem( m_CurrentEvent.m_LevelDisplay.gameObject );
                    m_CurrentEvent.m_LevelDisplay.Rope.transform.SetParent( this.transform );
                    i_State.m_InteractiveItems.Add( hand );

                    i_State.m_Text = LocID.id_Tutorial_SelbevelBoxMode.ToString();
                    hand.m_AnimationTrigger = "Pointing";

                    // Recieve input
                    m_CurrentEvent.m_LevelDisplay.OnClicked += OnTutorialDisplay_Click;
                }

                // State 2 is final and is passed on to the open box popup. State 1 is not handled
                // here.
                if ( i_State.State == 2 )
                {
                    i_State.m_FinalState = true;
                    SelbevelBoxAvailablePopup popup = ( SelbevelBoxAvailablePopup )Singleton<WindowManager>.Instance.GetWindow( WindowID.ID.SelbevelBoxAvailablePopup );
                    popup.OnTutorialNext( i_State );
                }
                break;

            case TutorialType.ToCostume:
                if ( i_State.State == 0 )
                {
                    // State 0 blocks input and completes itself after 0.5 s through
                    // WaitAndGoToNextSate.
                    i_State.m_BlockInputs = true;
                    i_State.m_Fading = false;
                    StartCoroutine( WaitAndGoToNextSate() );
                }
                else if (i_State.State == 1)
                {
                    // State 1 points a hand with Y scale -1 at the costume button. It is final,
                    // and it waits for OnTutorialCostumeClicked, which is registered by its name
                    // as a string.
                    TutorialInteractiveItem hand = new TutorialInteractiveItem(GetCostumeButton().gameObject);

                    hand.m_AnimationTrigger = "Pointing";
                    hand.m_HandYScale = -1;
                    i_State.m_InteractiveItems.Add(hand);

                    i_State.m_Text = LocID.id_Tutorial_Costume_1.ToString();
                    i_State.m_FinalState = true;

                    GetCostumeButton().RegisterEvent(gameObject, "OnTutorialCostumeClicked");
                }
                break;

            case TutorialType.BonanzaFirstPart:
                if ( i_State.State == 0 )
                {
                    // Uses the same hand and button as the costume tutorial's state 1, with the
                    // bonanza text.
                    TutorialInteractiveItem hand = new TutorialInteractiveItem( this.GetCostumeButton().gameObject );

                    hand.m_AnimationTrigger = "Pointing";
                    hand.m_HandYScale = -1;
                    i_State.m_InteractiveItems.Add( hand );

                    i_State.m_Text = LocID.id_Bonanza_Tutorial_1.ToString();
                    i_State.m_FinalState = true;

                    this.GetCostumeButton().RegisterEvent( gameObject, "OnTutorialCostumeClicked" );
                }
                break;

            default:
                break;
        }
    }

    void OnTutorialCostumeClicked()
    {
        // Blocks the double triggering
        Singleton<TutorialManager>.Instance.TryCompleteState( TutorialType.ToCostume, 1 );
        // One handler serves both tutorials. Each call names its own tutorial and state.
        Singleton<TutorialManager>.Instance.TryCompleteState( TutorialType.BonanzaFirstPart, 0 );
    }

    public void OnTutorial_Ended( TutorialType i_Type )
    {
        if( i_Type == TutorialType.SelbevelSnackBoxUnlocked )
        {
        }
    }

    void OnTutorialDisplay_Click(LevelDisplay i_Display)
    {
        // The handler removes itself so it fires once. The rope then goes back under the display
        // as its first child.
        m_CurrentEvent.m_LevelDisplay.OnClicked -= OnTutorialDisplay_Click;

        m_CurrentEvent.m_LevelDisplay.Rope.transform.SetParent(i_Display.transform);
        m_CurrentEvent.m_LevelDisplay.Rope.transform.SetSiblingIndex(0);


        Singleton<TutorialManager>.Instance.TryCompleteState( TutorialType.SelbevelSnackBoxUnlocked, 0 );
    }

    IEnumerator WaitAndGoToNextSate()
    {
        yield return new WaitForSeconds( 0.5f );

        Singleton<TutorialManager>.Instance.TryCompleteState( TutorialType.ToCostume, 0 );
    }

    DRAVATRO.UI.EventButton GetCostumeButton()
    {
        // Returns the first button whose name contains Costume, or null. The tutorial code uses
        // the result without a null check, so such a button must exist.
        for ( int i = 0; i < m_Buttons.Length; ++i )
        {
            if ( m_Buttons[i] != null && m_Buttons[i].name.Contains( "Costume" ) )
            {
                return m_Buttons[i];
            }
        }

        return null;
    }
}
