using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DRAVATRO;
using DRAVATRO.Audio;
using RenneVan;
using CutsceneSystem;
using TutorialSystem;
using CostumeSystem;

/// <summary>
/// Runs the snack minigame. It keeps a pool of snacks and feeds them round-robin onto the conveyor
/// belts. When a snack is eaten it updates the score and misses, and moves between states that call
/// back into it (load, intro, play, fail, outro, result). Eaten or swiped snacks are shelved into
/// m_UsedSnacks and recycled into m_Snacks when the pool runs dry. Its tutorial hooks pause and
/// resume the flow and point the tutorial at the current snack, box or score.
/// </summary>
public class SnackTimeManager : Minigame, ITutoriable
{
    [SerializeField]
    private SnackTimeLoader m_SnackTimeLoader;

    public SnackTimeLoader Loader { get { return m_SnackTimeLoader; } }

    [SerializeField]
    private List<ConveyorBelt> m_ConveyorBelts = new List<ConveyorBelt>();

    [SerializeField]
    private SnackBox m_SnackBoxPrefab;

    [SerializeField]
    private Transform m_SelbevelTransform;

    [SerializeField]
    private Transform m_ShaggyTransform;

    [SerializeField]
    private float m_MissTutorialTime = 3f;

    private SnackTimeHUDWindow m_SnackTimeHUD;
    public SnackTimeHUDWindow HUD { get { return m_SnackTimeHUD; } }

    private Timer m_Timer;
    public Timer Timer { get { return m_Timer; } }  

    /// <summary>
    /// Starts as an empty state so the first ChangeState from Start has an OnExit to call.
    /// </summary>
    private SnackTimeGameState m_CurrentState = new SnackTimeStartState();

    /// <summary>
    /// Belt that gets the next snack; it keeps pointing at a full belt until that belt accepts
    /// again.
    /// </summary>
    private int m_ConveyorIndex = 0;
    /// <summary>
    /// Score: +1 per good snack and -1 per bad or boxed one, so it can be negative.
    /// </summary>
    private int m_SnacksEaten;
    private int m_Misses;

    /// <summary>
    /// Snacks waiting to go on a belt; m_UsedSnacks holds shelved ones until the next cycle refills
    /// this list.
    /// </summary>
    private List<Snack> m_Snacks = new List<Snack>();
    private List<Snack> m_UsedSnacks = new List<Snack>();

    private Snack m_TutorialSnack;

    /// <summary>
    /// Belt speed saved by Pause for Unpause to restore.
    /// </summary>
    private float m_CurrentConveyorBeltSpeed;

    public int SnacksEaten { get { return m_SnacksEaten; } }

    private CutsceneCharacter m_SelbevelCharacter;
    private CutsceneCharacter m_ShaggyCharacter;

    protected override void Start()
    {
        base.Start();

        ChangeState(new SnackTimeLoadState());
    }

    protected override void Update()
    {
        base.Update();

        m_CurrentState.OnExecute();
    }

    protected override void OnDestroy() 
    {
        base.OnDestroy();

        if (WindowManager.Exists())
        {
            WindowManager.Instance.RemoveWindow(WindowID.ID.SnackTimeHUDWindow, false);
        }
    }

    public void ChangeState(SnackTimeGameState i_NewState)
    {
        m_CurrentState.OnExit();

        m_CurrentState = i_NewState;

        m_CurrentState.OnEnter(this);
    }

    public void InitCharacters()
    {
        CutsceneCharacter selbevelRes = CutsceneManager.Instance.Resources.GetCharacter("SelbevelDoo");
        CutsceneCharacter shaggyRes = CutsceneManager.Instance.Resources.GetCharacter("Shaggy");
        m_SelbevelCharacter = Object.Instantiate(selbevelRes, m_SelbevelTransform);
        m_ShaggyCharacter = Object.Instantiate(shaggyRes, m_ShaggyTransform);

        m_SelbevelCharacter.transform.localPosition = Vector3.zero;
        m_ShaggyCharacter.transform.localPosition = Vector3.zero;
        m_SelbevelCharacter.transform.localScale = Vector3.one;
        m_ShaggyCharacter.transform.localScale = Vector3.one;
        GenericFunctions.SetLayerRecursively(m_SelbevelCharacter.gameObject, "Default");
        GenericFunctions.SetLayerRecursively(m_ShaggyCharacter.gameObject, "Default");
    }

    public void Init()
    {
        // The cast gives null if the window is missing or of another type, and the next line would
        // then throw; the load state adds the window first.
        m_SnackTimeHUD = WindowManager.Instance.GetWindow(WindowID.ID.SnackTimeHUDWindow) as SnackTimeHUDWindow;
        m_SnackTimeHUD.SnackTimeManager = this;

        m_Timer = m_SnackTimeHUD.Timer;
        // Starting then pausing at once shows the full time without counting down; StartGame
        // resumes it.
        m_Timer.StartTimer(Loader.TimeInSeconds);
        m_Timer.Pause();
        m_Timer.OnTimerEnded += OnTimerEnded;
        // With a loss of 5 seconds per bad snack this reads "-5sec".
        m_Timer.TimeLossText.text = "-" + Loader.SecondsLossPerBadSnack + "sec";

        foreach (var item in m_ConveyorBelts)
        {
            // Each belt asks for more snacks when it repositions its containers, and reports
            // snacks that reach the tutorial point.
            item.OnContainerReposition += AddSnacksToConveyorBelts;
            item.OnContainerTutorialExceeded += OnContainer_TutorialExceeded;
            item.SpaceContainers(Loader.DistanceBetweenSnacks);
        }
        
        int randIndex = Random.Range(0, m_ConveyorBelts.Count);
        // Shifting one random belt by half the spacing staggers it against the others: with a
        // spacing of 2 it moves by 1.
        m_ConveyorBelts[randIndex].OffsetContainers(Loader.DistanceBetweenSnacks / 2f);
    }

    public void FeedSnacks(List<Snack> i_Snacks)
    {
        m_Snacks = i_Snacks;

        // The first shuffle randomizes which snacks get boxed, because boxing takes them in list
        // order. The second spreads the boxed ones through the list.
        GenericFunctions.Shuffle(m_Snacks);
        PutSnacksIntoBoxes();
        GenericFunctions.Shuffle(m_Snacks);

        if (!TutorialManager.Instance.IsTutorialCompleted(TutorialType.SnackTimeDangerousItem))
        {
            // GetFirstBadSnack skips boxed snacks, so the tutorial snack at index 0 is a plain bad
            // one.
            Snack badSnack = GetFirstBadSnack();
            m_Snacks.Remove(badSnack);
            m_Snacks.Insert(0, badSnack);
        }

        // Runs after the tutorial reordering and trims the list to the loader's good and bad
        // counts.
        FilterSnacks();

        foreach (var item in m_Snacks)
        {
            item.OnSnackRemoved += OnSnackSentOutsideScreen;
            item.OnSnackEaten += OnSnackEaten;
            item.OnSnackLeftConveyor += OnSnackLeftConveyorBelt;
            item.DragDistanceToRemove = Loader.DragDistanceToRemove;

            // Every snack starts shelved; only AddSnacksToConveyorBelts activates it when a belt
            // takes it.
            ShelveSnack(item);
        }

        AddSnacksToConveyorBelts();
    }

    public void Reset()
    {
        m_SnacksEaten = 0;
        m_Misses = 0;
        m_SnackTimeHUD.Reset();

        for (int i = m_Snacks.Count - 1; i >= 0; i--)
        {
            Destroy(m_Snacks[i].gameObject);
        }
        m_Snacks.Clear();

        foreach (var item in m_ConveyorBelts)
        {
            item.Cleanup();
        }
    }

    public void Pause()
    {
        m_Timer.Pause();
        foreach(ConveyorBelt belt in m_ConveyorBelts)
        {
            // Each belt overwrites the saved speed, so the last belt's speed is the one Unpause
            // uses for all of them.
            m_CurrentConveyorBeltSpeed = belt.m_ScrollSpeed;
            belt.m_ScrollSpeed = 0f;
            belt.m_AccelerationPerMinute = 0f;
        }
    }

    public void Unpause()
    {
        m_Timer.Resume();
        foreach(ConveyorBelt belt in m_ConveyorBelts)
        {
            // Never below the loader's base speed, so a belt paused at 0 restarts at least that
            // fast.
            belt.m_ScrollSpeed = Mathf.Max(m_CurrentConveyorBeltSpeed, Loader.ConveyorBeltSpeed);
            belt.m_AccelerationPerMinute = Loader.ConveyorBeltAccelerationPerMinute;
        }
    }

    public override void StartGame()
    {
        base.StartGame();

        // Needs InitCharacters to have run, as the intro state ensures before entering play.
        m_SelbevelCharacter.SetTrigger("SnackTime.IN");
        m_ShaggyCharacter.SetTrigger("SnackTime.IN");

        this.Timer.Resume();
        this.Unpause();
    }

    private void AddSnacksToConveyorBelts()
    {
        // With the waiting list empty, used snacks are recycled into it first, then placement goes
        // ahead.
        if (m_Snacks.Count <= 0)
        {
            OnCycleCompleted();
        }

        // Works on a copy because placed snacks are removed from m_Snacks inside the loop.
        List<Snack> snacks = new List<Snack>(m_Snacks);

        for (int i = 0; i < snacks.Count; i++)
        {
            // Snacks go in list order and alternate belts: with two belts, the first goes on belt
            // 0, the second on belt 1, the third on belt 0.
            bool added = m_ConveyorBelts[m_ConveyorIndex].InsertItemIntoTray(snacks[i]);

            if (added)
            {
                // The belt index is stored on the snack; OnSnackEaten uses index 0 to pick Selbevel.
                snacks[i].m_Index = m_ConveyorIndex;
                UnshelveSnack(snacks[i]);
                GenericFunctions.SetLayerRecursively(snacks[i].gameObject, "Default");
                m_Snacks.Remove(snacks[i]);
                m_ConveyorIndex++;

                if (m_ConveyorIndex >= m_ConveyorBelts.Count)
                {
                    m_ConveyorIndex = 0;
                }
            }
            else
            {
                // Stops at the first refusal so the order holds; the same belt and snack are tried
                // on the next call.
                break;
            }
        }
    }

    private void OnCycleCompleted()
    {
        // Recycled snacks are boxed again by the loader's ratios before being reshuffled.
        m_Snacks = new List<Snack>(m_UsedSnacks);
        m_UsedSnacks.Clear();
        GenericFunctions.Shuffle(m_Snacks);
        PutSnacksIntoBoxes();
        GenericFunctions.Shuffle(m_Snacks);
    }

    private int CountSnacksByType(bool i_IsBad)
    {
        int count = 0;

        for (int i = 0; i < m_Snacks.Count; i++)
        {
            if (m_Snacks[i].m_BadItem == i_IsBad)
            {
                count++;
            }
        }

        return count;
    }

    private Snack GetFirstBadSnack()
    {
        for (int i = 0; i < m_Snacks.Count; i++)
        {
            if (m_Snacks[i].m_BadItem && !m_Snacks[i].IsBoxed)
            {
                return m_Snacks[i];
            }
        }

        return null;
    }

    private void PutSnacksIntoBoxes()
    {
        // The cast truncates: 10 good snacks at a ratio of 0.25 give 2 boxed, not 2.5.
        int boxedGoodCount = (int)(CountSnacksByType(false) * Loader.BoxedGoodSnacksRatio);
        int boxedBadCount = (int)(CountSnacksByType(true) * Loader.BoxedBadSnacksRatio);

        // Walks the list in order and boxes good and bad snacks until both quotas hit zero or the
        // list ends.
        for (int i = 0; i < m_Snacks.Count; i++)
        {
            if (boxedGoodCount <= 0 && boxedBadCount <= 0)
            {
                break;
            }

            if (!m_Snacks[i].m_BadItem && boxedGoodCount > 0)
            {
                m_Snacks[i].PutIntoBox(m_SnackBoxPrefab);
                boxedGoodCount--;
            }

            if (m_Snacks[i].m_BadItem && boxedBadCount > 0)
            {
                m_Snacks[i].PutIntoBox(m_SnackBoxPrefab);
                boxedBadCount--;
            }
        }
    }

    /// <summary>
    /// Keeps at most the loader's number of good and bad snacks; the rest are shelved and dropped
    /// from the list.
    /// </summary>
    private void FilterSnacks()
    {
        int maxGoodSnacks = Loader.NumberOfGoodSnacks;
        int maxBadSnacks = Loader.NumberOfBadSnacks;

        // Goes backwards so RemoveAt doesn't shift unvisited items; the snacks nearest the end
        // fill the quotas first. With 5 good snacks and a limit of 3, the last three stay.
        for (int i = m_Snacks.Count - 1; i >= 0; i--)
        {
            if (m_Snacks[i].m_BadItem)
            {
                if (maxBadSnacks > 0)
                {
                    maxBadSnacks--;
                }
                else
                {
                    ShelveSnack(m_Snacks[i]);
                    m_Snacks.RemoveAt(i);
                }
            }
            else
            {
                if (maxGoodSnacks > 0)
                {
                    maxGoodSnacks--;
                }
                else
                {
                    ShelveSnack(m_Snacks[i]);
                    m_Snacks.RemoveAt(i);
                }
            }
        }
    }

    /// <summary>
    /// A swiped-away snack goes back to the pool for the next cycle without touching score or
    /// misses.
    /// </summary>
    private void OnSnackSentOutsideScreen(Snack i_Snack)
    {
        ShelveSnack(i_Snack);
        m_UsedSnacks.Add(i_Snack);
    }

    private void OnSnackEaten(Snack i_Snack)
    {
        CutsceneCharacter chara = m_ShaggyCharacter;

        if (i_Snack.m_Index == 0)
        {
            chara = m_SelbevelCharacter;
        }

        // Shelving resets the snack, but m_BadItem, IsBoxed and m_Index are still read below.
        ShelveSnack(i_Snack);

        chara.SetTrigger("SnackTime.Eat");

        // Eating a boxed snack counts as a miss even if the snack inside is good.
        if (i_Snack.m_BadItem || i_Snack.IsBoxed)
        {
            AudioManager.Instance.Play(AudioID_Global.mg_snacktime_snack_swallowed_wrong);
            StarManager.TryDisable(StarType.NoHit, string.Empty);

            chara.SetTrigger("SnackTime.Hurt");

            // Two good snacks then three bad ones leave this at -1, which the HUD shows as 00.
            m_SnacksEaten--;

            VOManager.Instance.Play(AudioID_Global.vo_selbevel_eatwrongitem, VOManager.PlayMode.Queued);

            TutorialManager.Instance.TryStartTutorial(this, TutorialType.SnackTimeMiss);

            m_Misses++;
        }
        else
        {
            AudioManager.Instance.Play(AudioID_Global.mg_snacktime_snack_swallowed_good);
            chara.SetTrigger("SnackTime.EatMiam");

            m_SnacksEaten++;
        }

        // UpdateScore's comparison with the shown score picks the gain or loss animation.
        m_SnackTimeHUD.UpdateScore(m_SnacksEaten);

        m_UsedSnacks.Add(i_Snack);

        // More misses than the loader allows lose the round.
        if (m_Misses > Loader.NumberOfMissesAllowed && m_CurrentState is SnackTimePlayState)
        {
            // With NumberOfMissesAllowed at 2, the third miss gets here. The play-state check
            // stops a late miss from pulling the game out of the outro or result state.
            ChangeState(new SnackTimeFailState());
        }
    }

    private void OnSnackLeftConveyorBelt(Snack i_Snack)
    {
    }

    /// <summary>
    /// Called by the tutorial trigger collider. A snack that is both bad and boxed tries to start
    /// both tutorials, and the box one runs second.
    /// </summary>
    public void OnContainer_TutorialExceeded(Snack i_Snack)
    {
        if (i_Snack != null)
        {
            if (i_Snack.m_BadItem)
            {
                // GetComponentInChildren also checks the object itself, so this is i_Snack unless
                // that object has no active Snack.
                m_TutorialSnack = i_Snack.GetComponentInChildren<Snack>();
                TutorialManager.Instance.TryStartTutorial(this, TutorialType.SnackTimeDangerousItem);
            }

            if (i_Snack.IsBoxed)
            {
                m_TutorialSnack = i_Snack.GetComponentInChildren<Snack>();
                TutorialManager.Instance.TryStartTutorial(this, TutorialType.SnackTimeBox);
            }
        }
    }

    public override void OnWin()
    {
        // Only wins during play, so a timer ending in any other state does nothing.
        if (m_CurrentState is SnackTimePlayState)
        {
            base.OnWin();
            // GameEnded is read after base.OnWin; the end-of-game steps below run only while it is
            // still false.
            if (!GameEnded)
            {
                AudioManager.Instance.Play(AudioID_Global.mg_snacktime_complete);
                CompleteMissTuto();
                FlowManager.Instance.Pause();
                // The star is checked against the final score as a decimal string, which can be
                // negative.
                StarManager.TryComplete(StarType.EatGoodSnacks, m_SnacksEaten.ToString());
                StarManager.TryComplete(StarType.NoHit, string.Empty);

                TryCompleteCostumeStar();

                m_SelbevelCharacter.SetTrigger("SnackTime.OUT");
                // Only Shaggy's outro has a callback, so the next step waits on his animation
                // alone.
                m_ShaggyCharacter.SetTrigger("SnackTime.OUT", OnSelbevelOutroDone);

                EndGame();
            }
        }
    }

    public void OnSelbevelOutroDone()
    {
        m_SelbevelCharacter.gameObject.SetActive(false);
        m_ShaggyCharacter.gameObject.SetActive(false);

        // In SelbevelSnackMode the snack box reveal replaces the outro cutscene and the result
        // screen reached through it.
        if (SelbevelSnackMode)
        {
            RevealSelbevelSnackBox();
        }
        else
        {
            ChangeState(new SnackTimeOutroState());
        }
    }

    private void TryCompleteCostumeStar()
    {
        List<string> costumesUsed = CostumeManager.Instance.GetAllCostumesUsedNames();

        for (int i = 0; i < costumesUsed.Count; i++)
        {
            StarManager.TryComplete(StarType.CompleteCostume, costumesUsed[i]);
        }
    }

    private void ShelveSnack(Snack i_Snack)
    {
        i_Snack.Reset();

        // Moves the snack far off-screen and disables it, keeping it in the pool for
        // UnshelveSnack.
        i_Snack.transform.position = new Vector3(1000, 1000, 0);
        i_Snack.gameObject.SetActive(false);
    }

    private void UnshelveSnack(Snack i_Snack)
    {
        i_Snack.gameObject.SetActive(true);
    }

    private void OnTimerEnded()
    {
        OnWin();
    }

    protected override void OnPause()
    {
        base.OnPause();

        Pause();
    }

    protected override void OnResume()
    {
        base.OnResume();

        Unpause();
    }

    public void OnTutorial_Started(TutorialType i_Type)
    {
        // Gameplay stays paused while any tutorial is shown, until OnTutorial_Ended resumes it.
        FlowManager.Instance.Pause();
    }

    public void OnTutorial_NextState(TutorialType i_Type, TutorialState i_State)
    {
        if (i_Type == TutorialType.SnackTimeDangerousItem)
        {
            if (i_State.State == 0)
            {
                // Single-step tutorial: step 0 is the final one, completed when the snack is
                // swiped, through OnSwipe_Item.
                i_State.m_FinalState = true;
                AudioManager.Instance.Play(AudioID_Global.mg_snacktime_danger);
                i_State.m_Text = LocID.id_Tutorial_SnackTime_Avoid.ToString();
                i_State.m_BlockInputs = false;
                // Uses the snack stored by OnContainer_TutorialExceeded, so that call has to come
                // before this tutorial starts.
                TutorialInteractiveItem snackItem = new TutorialInteractiveItem(m_TutorialSnack.gameObject);
                i_State.m_InteractiveItems.Add(snackItem);
                snackItem.m_Convert = true;
                snackItem.m_AnimationTrigger = "SwipeSnack";

                // Called before the snack is shelved: the tutorial gives the snack back to its tray
                // first, so shelving empties that tray as for any swiped snack.
                m_TutorialSnack.OnSnackRemoved = OnSwipe_Item + m_TutorialSnack.OnSnackRemoved;
            }
        }

        if (i_Type == TutorialType.SnackTimeBox)
        {
            if (i_State.State == 0)
            {
                i_State.m_FinalState = true;
                AudioManager.Instance.Play(AudioID_Global.mg_snacktime_danger);
                SnackBox snackBox = m_TutorialSnack.Box;
                i_State.m_Text = LocID.id_Tutorial_SnackTime_Tap.ToString();
                i_State.m_BlockInputs = false;
                TutorialInteractiveItem boxItem = new TutorialInteractiveItem(snackBox.gameObject);
                i_State.m_InteractiveItems.Add(boxItem);
                boxItem.m_Convert = true;
                boxItem.m_AnimationTrigger = "SwipeSnack";

                // Tapping the box until it explodes completes the step through OnTap_Box.
                snackBox.OnExploded += OnTap_Box;
            }
        }

        if (i_Type == TutorialType.SnackTimeMiss)
        {
            if (i_State.State == 0)
            {
                SnackTimeHUDWindow hud = (SnackTimeHUDWindow)WindowManager.Instance.GetWindow(WindowID.ID.SnackTimeHUDWindow);
                // Without the HUD there is no score to point at, so the step is left unset.
                if (!hud)
                    return;
                
                i_State.m_FinalState = true;
                i_State.m_Text = LocID.id_Tutorial_SnackTime_Danger.ToString();
                i_State.m_Fading = false;
                TutorialInteractiveItem snackScore = new TutorialInteractiveItem(hud.Score.gameObject);
                i_State.m_InteractiveItems.Add(snackScore);
                snackScore.m_FingerType = TutorialInteractiveItem.FingerType.Arrow;
                snackScore.m_AnimationTrigger = "Pointing";

                // The miss tutorial ends on its own after m_MissTutorialTime seconds (3 by
                // default), or earlier when OnWin completes it.
                StartCoroutine(DelayMissTutoCompletion());
            }
        }
    }

    public void OnTutorial_Ended(TutorialType i_Type)
    {
        FlowManager.Instance.Resume();
    }

    private void OnSwipe_Item(Snack i_Snack)
    {
        // Unsubscribes itself so only the first swipe of this snack completes the step.
        i_Snack.OnSnackRemoved -= OnSwipe_Item;
        TutorialManager.Instance.TryCompleteState(TutorialType.SnackTimeDangerousItem, 0);
    }

    private void OnTap_Box()
    {
        TutorialManager.Instance.TryCompleteState(TutorialType.SnackTimeBox, 0);
    }

    private IEnumerator DelayMissTutoCompletion()
    {
        yield return new WaitForSeconds(m_MissTutorialTime);
        CompleteMissTuto();
    }

    private void CompleteMissTuto()
    {
        TutorialManager.Instance.TryCompleteState(TutorialType.SnackTimeMiss, 0);
    }
}
