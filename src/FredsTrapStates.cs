/*
 * Defines the five states that FredsTrapManager's state machine runs. Intro waits for loading,
 * plays the begin cutscene and the HUD bonus effect, then moves to Show. Show keeps the countdown
 * paused for the blueprint preview, then moves to Build. Build starts the game once and offers the
 * tutorial. Outro plays the end cutscene and the results after a short wait, while Fail shows the
 * results and the failure sound after TimeUpTime.
 */
using UnityEngine;
using DRAVATRO;
using DRAVATRO.Audio;
using RenneVan;
using TutorialSystem;

public class FredsTrapIntroState : State<FredsTrapManager>
{
    public FredsTrapIntroState(FredsTrapManager i_Owner) : base(i_Owner) { }

    public override void OnEnter()
    {
        base.OnEnter();

        LoadingWindow.WaitForLoad(StartCutscene);
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
    }

    public override void OnExit ()
    {
        base.OnExit();
    }

    private void StartCutscene()
    {
        Owner.TriggerCutscene(CutsceneTriggerType.MinigameBegins, OnCutsceneCompleted);
    }

    private void OnCutsceneCompleted()
    {
        // Removes this handler from the cutscene completion event so later cutscenes do not call
        // it again.
        CutsceneSystem.CutsceneManager.Instance.OnCutsceneComplete -= OnCutsceneCompleted;

        Owner.HUD.StartBonusFxSequence(OnBonusSequenceDone);
    }

    private void OnBonusSequenceDone()
    {
        Owner.m_SM.SetState((int)FredsTrapManager.States.SHOW);
    }
}
public class FredsTrapShowState : State<FredsTrapManager>
{
    private float m_ShowTimer;

    public FredsTrapShowState(FredsTrapManager i_Owner) : base(i_Owner) { }

    public override void OnEnter()
    {
        base.OnEnter();

        // Reset on every entry, because hints re-enter this same state object.
        m_ShowTimer = 0;
        Owner.Timer.Pause();
        if(Owner.OnObjectsShown != null)
        {
            Owner.OnObjectsShown.Invoke();   
        }
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        // Advances by frame time scaled by FlowManager.FlowTime; with a show time of 5 and
        // FlowTime 1, Build starts after 5 s.
        m_ShowTimer += Time.deltaTime * FlowManager.Instance.FlowTime;

        if (m_ShowTimer >= Owner.BlueprintShowTime)
            Owner.m_SM.SetState((int)FredsTrapManager.States.BUILD);
    }

    public override void OnExit()
    {
        base.OnExit();
        // Resuming here is what first starts the countdown that Init left paused.
        Owner.Timer.Resume();
        if (Owner.OnObjectsHidden != null)
        {
            Owner.OnObjectsHidden.Invoke();
        }
    }
}
public class FredsTrapBuildState : State<FredsTrapManager>
{
    public FredsTrapBuildState(FredsTrapManager i_Owner) : base(i_Owner) { }

    public override void OnEnter()
    {
        base.OnEnter();

        // Build is re-entered after each hint preview, so StartGame only runs the first time.
        if (!Owner.GameStarted)
        {
            Owner.StartGame();
        }

        TutorialManager.Instance.TryStartTutorial(Owner, TutorialType.FredsTrapHint);
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        // Passes the elapsed time every frame; whether the star is actually lost is decided by
        // StarManager.
        Owner.StarManager.TryDisable(StarType.TimeLimit, Owner.Timer.TimeElapsed.ToString());
    }

    public override void OnExit()
    {
        base.OnExit();
    }
}
public class FredsTrapOutroState : State<FredsTrapManager>
{
    /// <summary>
    /// Neither field is reset in OnEnter; the 1.2 s delay and the guard apply to a single pass
    /// through this state.
    /// </summary>
    bool m_CutsceneStarted = false;
    float m_SecondsLeft = 1.2f;

    public FredsTrapOutroState(FredsTrapManager i_Owner) : base(i_Owner) { }

    public override void OnEnter()
    {
        base.OnEnter();
        Owner.Timer.Finish();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        m_SecondsLeft -= Time.deltaTime;
        // The guard keeps the HUD removal and the cutscene from repeating on later frames.
        if(m_SecondsLeft < 0 && m_CutsceneStarted == false)
        {
            WindowManager.Instance.RemoveWindow(WindowID.ID.FredsTrapHUDWindow, false);
            StartCutscene();
        }
    }

    private void StartCutscene()
    {
        Owner.TriggerCutscene(CutsceneTriggerType.MinigameEnds, OnCutsceneCompleted);
        m_CutsceneStarted = true;
    }

    private void OnCutsceneCompleted()
    {
        CutsceneSystem.CutsceneManager.Instance.OnCutsceneComplete -= OnCutsceneCompleted;
        Owner.DisableBlueprintObjects();
        if (Owner.SelbevelSnackMode)
        {
            Owner.ShowSelbevelSnackBox();
        }
        else
        {
            Owner.ShowResultScreen();
        }

        // The end voice line plays right after the result screen or snack box is shown.
        VOManager.Instance.Play(AudioID_Global.vo_selbevel_endlv_notfoodrelated, VOManager.PlayMode.Interrupt);

    }
}
public class FredsTrapFailState : State<FredsTrapManager>
{
    private float m_Timer;
    private bool m_Ended;

    public FredsTrapFailState(FredsTrapManager i_Owner) : base(i_Owner) { }

    public override void OnEnter()
    {
        base.OnEnter();
        // Counts down from TimeUpTime; with 2, the result screen appears about 2 s after the
        // timeout.
        m_Timer = Owner.TimeUpTime;
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        m_Timer -= Time.deltaTime;
        // m_Ended makes the result screen and audio change happen only once.
        if (m_Timer <= 0 && !m_Ended)
        {
            Owner.ShowResultScreen();
            AudioManager.Instance.Stop(Owner.BGMKey, null);
            AudioManager.Instance.Play(AudioID_Global.mg_fredstrap_failure, null);
            m_Ended = true;
        }
    }

    public override void OnExit()
    {
        base.OnExit();
    }
}
