/*
 * Opening state. It waits for loading, plays the start cutscene, then the HUD bonus effects, and
 * only then spawns the characters and moves to play. Each step starts from the previous one's
 * completion callback.
 */
using UnityEngine;
using DRAVATRO;
using CutsceneSystem;

public class SnackTimeIntroState : SnackTimeGameState
{    
    private SnackTimeManager m_SnackTimeManager;

    public override void OnEnter(SnackTimeManager i_SnackTimeManager)
    {
        m_SnackTimeManager = i_SnackTimeManager;

        // The cutscene waits until loading is done; StartCutscene runs as the callback.
        LoadingWindow.WaitForLoad(StartCutscene);
    }

    public override void OnExecute()
    {

    }

    public override void OnExit()
    {
        // Runs when the play state replaces this one, so the countdown window appears as play
        // begins.
        WindowManager.Instance.AddWindow(WindowID.ID.CountdownWindow);
    }

    private void StartCutscene()
    {
        m_SnackTimeManager.TriggerCutscene(CutsceneTriggerType.MinigameBegins, OnCutsceneCompleted);
    }

    private void OnCutsceneCompleted()
    {
        // Unsubscribes from the cutscene-complete event so a later cutscene doesn't call back into
        // this state.
        CutsceneManager.Instance.OnCutsceneComplete -= OnCutsceneCompleted;

        m_SnackTimeManager.HUD.StartBonusFxSequence(OnBonusSequenceDone);
    }

    private void OnBonusSequenceDone()
    {
        // Characters must exist before the play state, because StartGame fires triggers on both of
        // them.
        m_SnackTimeManager.InitCharacters();
        m_SnackTimeManager.ChangeState(new SnackTimePlayState());
    }
}
