/*
 * Ending sequence. It pauses the game, removes the HUD, plays the end cutscene, then pauses the
 * flow and shows the result state.
 */
using UnityEngine;
using DRAVATRO;
using CutsceneSystem;

public class SnackTimeOutroState : SnackTimeGameState 
{
    private SnackTimeManager m_SnackTimeManager;

    public override void OnEnter(SnackTimeManager i_SnackTimeManager)
    {
        m_SnackTimeManager = i_SnackTimeManager;
        m_SnackTimeManager.Pause();

        WindowManager.Instance.RemoveWindow(WindowID.ID.SnackTimeHUDWindow, false);

        StartCutscene();
    }

    public override void OnExecute()
    {
    }

    public override void OnExit()
    {
    }

    private void StartCutscene()
    {
        m_SnackTimeManager.TriggerCutscene(CutsceneTriggerType.MinigameEnds, OnCutsceneCompleted);
    }

    private void OnCutsceneCompleted()
    {
        // Unsubscribes from the cutscene-complete event so later cutscenes don't call back into
        // this state.
        CutsceneManager.Instance.OnCutsceneComplete -= OnCutsceneCompleted;
        FlowManager.Instance.Pause();
        m_SnackTimeManager.ChangeState(new SnackTimeResultState());
    }
}
