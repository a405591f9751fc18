/*
 * Three states of the CupsShuffleManager state machine run one round of the cups-shuffle minigame
 * and its ending. The running state places characters behind random doors, opens the doors and
 * starts a run on a timer. Once the manager's progress reaches 1 and every character has run, it
 * waits for running characters to stop, closes the doors and switches to SEARCHING when the first
 * door reports closed. The searching state draws random targets from the round's characters and
 * handles one door tap at a time: open, reveal or reject, send the character back, close, then
 * move to the next target, call StartNextRound, or go to FAIL with no lives left. The outro state
 * waits one second, raises OnGameEnded, triggers the end cutscene and shows the result screen when
 * it completes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DRAVATRO;
using DRAVATRO.Audio;
using TutorialSystem;
using RenneVan;

/// <summary>
/// Outro state.
/// </summary>
public class CupsShuffleOutroState : State<CupsShuffleManager>
{
    /// <summary>
    /// Guards the end-of-game callback and cutscene so they fire once; without it OnUpdate would
    /// repeat them every frame after the timer expires.
    /// </summary>
    private bool m_CutsceneStarted = false;
    /// <summary>
    /// Counts down by plain Time.deltaTime, not multiplied by FlowTime as the running state's timer
    /// is.
    /// </summary>
    private float m_SecondsLeft = 1f;

    public CupsShuffleOutroState(CupsShuffleManager i_Owner) : base(i_Owner) { }

    public override void OnEnter()
    {
        base.OnEnter();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        m_SecondsLeft -= Time.deltaTime;
        // m_SecondsLeft keeps falling after the cutscene starts, so only the flag stops a second
        // trigger.
        if(m_SecondsLeft < 0 && !m_CutsceneStarted)
        {
            if(Owner.OnGameEnded != null)
            {
                Owner.OnGameEnded();
            }

            StartCutscene();
        }
    }

    public override void OnExit()
    {
        base.OnExit();
    }

    private void StartCutscene()
    {
        // OnCutsceneCompleted is handed over as the completion callback; the flag is set right
        // after the request.
        Owner.TriggerCutscene(CutsceneTriggerType.MinigameEnds, OnCutsceneCompleted);
        m_CutsceneStarted = true;
    }

    private void OnCutsceneCompleted()
    {
        // Removes this handler from the cutscene manager's completion event before showing
        // results, so a later completion cannot reach it through that event.
        CutsceneSystem.CutsceneManager.Instance.OnCutsceneComplete -= OnCutsceneCompleted;
        Owner.ShowResultScreen();
    }
}

/// <summary>
/// Running state.
/// </summary>
public class CupsShuffleRunningState : State<CupsShuffleManager>
{
    /// <summary>
    /// Seconds until the next StartNextRun: StartDelayTime for the first run, then
    /// CurrentEventSpawnTime, counting down by deltaTime times FlowManager's FlowTime.
    /// </summary>
    private float m_NextRunTimer = 0f;
    /// <summary>
    /// Once set, no further runs start; only OnEnter clears it.
    /// </summary>
    private bool m_StopIncomingEvents = false;
    /// <summary>
    /// Makes CloseDoors happen once per round, although the completion check keeps passing every
    /// frame afterwards.
    /// </summary>
    private bool m_RunningCompleted = false;

    public CupsShuffleRunningState(CupsShuffleManager i_Owner) : base(i_Owner) { }

    public override void OnEnter()
    {
        base.OnEnter();

        // All flags are reset on each entry, so entering this state again starts a fresh round.
        m_NextRunTimer = Owner.StartDelayTime;
        m_StopIncomingEvents = false;
        m_RunningCompleted = false;

        // Characters are placed behind doors before the doors open and before OnRoundStarted
        // reports the round.
        Owner.ShuffleCharactersAtRandomDoors();
        Owner.OpenDoors();
        if(Owner.OnRoundStarted != null)
        {
            Owner.OnRoundStarted(Owner.CurrentRoundIndex, Owner.CurrentRound);
        }

        if(Owner.OnStartRunning != null)
        {
            Owner.OnStartRunning();
        }
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        
        m_NextRunTimer -= Time.deltaTime * FlowManager.Instance.FlowTime;
        // Progress alone is not enough: with progress at 1 but one character that has never run,
        // runs keep starting. After that, the doors close only once CharactersRunningCount drops
        // to 0.
        if(Owner.Progress >= 1f && !Owner.HasCharacterNeverRan())
        {
            m_StopIncomingEvents = true;
            if(Owner.CharactersRunningCount == 0 && !m_RunningCompleted)
            {
                CloseDoors();
            }
        }

        // The stop flag is set just above in the same frame, so the frame that reaches completion
        // starts no new run.
        if(m_NextRunTimer <= 0f && !m_StopIncomingEvents)
        {
            Owner.StartNextRun();
            // The timer is reset, not topped up, so overshoot is dropped: at -0.03 with a spawn
            // time of 1.5 it becomes 1.5, not 1.47.
            m_NextRunTimer = Owner.CurrentEventSpawnTime;
        }
    }

    public override void OnExit()
    {
        base.OnExit();
        // OnRoundEnded fires on any exit from this state, with the round index as it stands at
        // that moment.
        if(Owner.OnRoundEnded != null)
        {
            Owner.OnRoundEnded(Owner.CurrentRoundIndex, Owner.CurrentRound);
        }
    }

    private void CloseDoors()
    {
        Owner.CloseDoors();
        // Only the first door's OnClosed is awaited; the switch to SEARCHING follows that door
        // alone.
        if(Owner.Doors.Count > 0)
        {
            Owner.Doors[0].OnClosed += OnDoorsClosed;
        }
        else
        {
            // With no doors the switch to SEARCHING happens at once, before m_RunningCompleted is
            // set below.
            OnDoorsClosed(null);
        }
        m_RunningCompleted = true;
    }

    private void OnDoorsClosed(CupsShuffleDoor i_Door)
    {
        if(Owner.Doors.Count > 0)
        {
            // Detaches before switching state so a later close of the same door does not trigger
            // another switch.
            Owner.Doors[0].OnClosed -= OnDoorsClosed;
        }
        Owner.m_SM.SetState((int)CupsShuffleManager.States.SEARCHING);
    }
}

/// <summary>
/// Searching state.
/// </summary>
public class CupsShuffleSearchingState : State<CupsShuffleManager>
{
    /// <summary>
    /// The round's targets, in the order they must be found, drawn without repeats.
    /// </summary>
    private List<CupsShuffleCharacter> m_CharactersToFind = new List<CupsShuffleCharacter>();
    /// <summary>
    /// -1 before the first SetNextCharacter; CurrentCharacterToFind fails while the index is -1 or
    /// past the list end.
    /// </summary>
    private int m_CurrentCharacterToFindIndex = -1;
    /// <summary>
    /// The door now being handled; while it is non-null further taps are ignored, until
    /// OnDoorClosed clears it.
    /// </summary>
    private CupsShuffleDoor m_CurrentDoor;
    private int m_RoundCharactersFound = 0;
    /// <summary>
    /// Grace period (0.5 s, set in OnEnter) during which door taps are ignored.
    /// </summary>
    private float m_EnterStateTimer = 0f;

    public CupsShuffleSearchingState(CupsShuffleManager i_Owner) : base(i_Owner) { }

    public CupsShuffleCharacter CurrentCharacterToFind
    {
        // Throws ArgumentOutOfRangeException when the index is outside the list.
        get{ return m_CharactersToFind[m_CurrentCharacterToFindIndex]; }
    }

    public override void OnEnter()
    {
        base.OnEnter();
        m_CharactersToFind.Clear();
        m_CurrentCharacterToFindIndex = -1;
        m_CurrentDoor = null;
        m_EnterStateTimer = 0.5f;
        m_RoundCharactersFound = 0;

        // Subscribed on enter and removed in OnExit, so taps reach this state only while
        // searching.
        Owner.OnDoorChosen += OnDoorChosen;
        ShuffleCharactersToFind();
        
        // Targets must be drawn before SetNextCharacter advances the index into them.
        SetNextCharacter();
        Owner.ShowTapPointer(true);
        if(Owner.OnStartSearching != null)
        {
            Owner.OnStartSearching();
        }
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        m_EnterStateTimer -= Time.deltaTime;
    }

    public override void OnExit()
    {
        base.OnExit();
        Owner.OnDoorChosen -= OnDoorChosen;
        Owner.ShowTapPointer(false);
    }

    private void ShuffleCharactersToFind()
    {
        m_CharactersToFind.Clear();
        int count = Owner.CurrentRound.CharactersToFind;
        // If the round asks for more targets than there are characters, the list stays empty:
        // asking for 4 with 3 characters makes SetNextCharacter call StartNextRound at once, given
        // lives remain.
        if(count <= Owner.RoundCharacters.Count)
        {
            // ToList builds a new list, so removing picks does not change RoundCharacters.
            List<CupsShuffleCharacter> characterPool = Owner.RoundCharacters.ToList();
            for(int i = 0; i < count; i++)
            {
                // Random.Range with ints excludes the upper bound: a pool of 3 gives 0 to 2, and
                // removing the pick prevents duplicates.
                int randomCharacterIndex = Random.Range(0, characterPool.Count);
                m_CharactersToFind.Add(characterPool[randomCharacterIndex]);
                characterPool.RemoveAt(randomCharacterIndex);
            }
        }
    }

    /// <summary>
    /// Advances to the next target and reports it through OnNextCharacterChosen; past the last
    /// target it hands over to StartNextRound.
    /// </summary>
    private void SetNextCharacter()
    {
        // Lives are checked before moving on, so losing the last life goes to FAIL even when
        // targets remain.
        if(Owner.CurrentLife > 0)
        {
            m_CurrentCharacterToFindIndex++;
            if(m_CurrentCharacterToFindIndex < m_CharactersToFind.Count)
            {
                if(Owner.OnNextCharacterChosen != null)
                {
                    Owner.OnNextCharacterChosen(m_CharactersToFind[m_CurrentCharacterToFindIndex]);
                }
            }
            else
            {
                // With 2 targets, after the second is found the index becomes 2, equal to the
                // count, so this branch runs.
                Owner.StartNextRound();
            }
        }
        else
        {
            Owner.m_SM.SetState((int)CupsShuffleManager.States.FAIL);
        }
    }

    private void OnDoorChosen(CupsShuffleDoor i_Door)
    {
        // Ignores taps while a door is being handled or during the entry grace period.
        if(m_CurrentDoor == null && m_EnterStateTimer <= 0f)
        {
            Owner.ShowTapPointer(false);
            AudioManager.Instance.Play(AudioID_Global.mg_3cupsshuffle_door_opens);
            // Subscribing before Open means an opening that completes inside Open still reaches
            // OnDoorOpened.
            i_Door.OnOpened += OnDoorOpened;
            i_Door.Open();
            m_CurrentDoor = i_Door;
            // The wrong-guess sound plays at tap time; the right-guess sound waits until the door
            // has opened.
            if(!i_Door.Characters.Contains(CurrentCharacterToFind))
            {
                AudioManager.Instance.Play(AudioID_Global.mg_3cupsshuffle_guess_wrong);
            }
        }
    }

    private void OnDoorOpened(CupsShuffleDoor i_Door)
    {
        i_Door.OnOpened -= OnDoorOpened;
        // Correct door: the target is counted, shown and moved to the door's appear point before
        // being sent back.
        if(i_Door.Characters.Contains(CurrentCharacterToFind))
        {
            TutorialManager.Instance.TryCompleteState(TutorialType.CupsShuffleDoor, 1);
            
            AudioManager.Instance.Play(AudioID_Global.mg_3cupsshuffle_guess_right);
            m_RoundCharactersFound++;
            Owner.OnCharacterFound();
            CurrentCharacterToFind.Show(true);
            
            Transform charVisualTransform = CurrentCharacterToFind.Visual.transform;
            // Characters whose animator has "3CupsShuffle.Idle" are placed at the appear point and
            // wait for OnRevealIN; others run there with StartMove and wait for OnRunEnd.
            if(CurrentCharacterToFind.HasParameter("3CupsShuffle.Idle"))
            {
                CurrentCharacterToFind.Animator.SetTrigger("3CupsShuffle.Idle");
                CurrentCharacterToFind.transform.position = i_Door.AppearGoal.transform.position;
                charVisualTransform.LookAt(Owner.Camera.transform.position);
                // The door side's integer value multiplies both the yaw and the x scale, so a
                // negative side mirrors the character; OnCharacterDoorEnter later resets scale to
                // one and yaw to 180.
                charVisualTransform.localEulerAngles = new Vector3(0f, charVisualTransform.localEulerAngles.y * (int)CurrentCharacterToFind.CurrentDoor.Side, 0f);
                CurrentCharacterToFind.transform.localScale = new Vector3((int)CurrentCharacterToFind.CurrentDoor.Side, 1f, 1f);
                CurrentCharacterToFind.OnRevealIN += OnCharacterDoorExit;
            }
            else
            {
                CurrentCharacterToFind.StartMove(i_Door.AppearGoal.transform.position, 2f);
                charVisualTransform.LookAt(Owner.Camera.transform.position);
                charVisualTransform.localEulerAngles = new Vector3(0f, charVisualTransform.localEulerAngles.y, 0f);
                CurrentCharacterToFind.OnRunEnd += OnCharacterDoorExit;
            }
            
            if(Owner.OnCorrectDoor != null)
            {
                Owner.OnCorrectDoor();
            }
        }
        else
        {
            Owner.OnWrongCharacter();
            // A wrong door passes null, so no character moves and the door goes straight to
            // closing.
            OnCharacterDoorExit(null);
            if(Owner.OnWrongDoor != null)
            {
                Owner.OnWrongDoor();
            }
        }
    }

    /// <summary>
    /// Second stage of a reveal: once the shown character has arrived, it is sent back into its
    /// door.
    /// </summary>
    private void OnCharacterDoorExit(CupsShuffleCharacter i_Character)
    {
        if(i_Character != null)
        {
            // Stars are updated only after a correct reveal has finished.
            Owner.UpdateStars();
            i_Character.OnRevealIN -= OnCharacterDoorExit;
            i_Character.OnRunEnd -= OnCharacterDoorExit;
            // Tests CurrentCharacterToFind rather than i_Character; they are the same here because
            // the index does not advance until the door closes.
            if(CurrentCharacterToFind.HasParameter("3CupsShuffle.Idle"))
            {
                i_Character.OnRevealOUT += this.OnCharacterDoorEnter;
            }
            else
            {
                // Runs the character back to its door's CharacterGoalTransform, then OnRunEnd
                // leads to closing.
                i_Character.StartMove(i_Character.CurrentDoor.CharacterGoalTransform.position, 2f);
                i_Character.OnRunEnd += this.OnCharacterDoorEnter;
            }
        }
        else
        {
            // The wrong-door path skips straight to closing.
            OnCharacterDoorEnter(null);
        }
    }

    /// <summary>
    /// Third stage: hides the character, undoes the reveal's scale and rotation, and closes the
    /// door.
    /// </summary>
    private void OnCharacterDoorEnter(CupsShuffleCharacter i_Character)
    {
        if(i_Character != null)
        {
            i_Character.OnRevealOUT -= OnCharacterDoorEnter;
            i_Character.OnRunEnd -= OnCharacterDoorEnter;
            i_Character.Show(false);
            i_Character.transform.localScale = Vector3.one;
            // Yaw 180 replaces the rotation set by LookAt during the reveal.
            i_Character.Visual.transform.localEulerAngles = new Vector3(0f, 180, 0f);
        }
        AudioManager.Instance.Play(AudioID_Global.mg_3cupsshuffle_door_closes);
        m_CurrentDoor.Close();
        m_CurrentDoor.OnClosed += OnDoorClosed;
    }

    /// <summary>
    /// Last stage: clearing m_CurrentDoor accepts taps again before SetNextCharacter checks lives
    /// and picks the next target.
    /// </summary>
    private void OnDoorClosed(CupsShuffleDoor i_Door)
    {
        if(i_Door != null)
        {
            i_Door.OnClosed -= OnDoorClosed;
        }
        m_CurrentDoor = null;
        Owner.ShowTapPointer(true);
        
        SetNextCharacter();
    }
}
