/*
 * Outro state: on entry it stops the timer with its success trigger and tells every snack object
 * that the level has ended. Each frame it waits 1.5 seconds and for moving items to settle, then
 * once hides the tray, removes the current window and starts the minigame-ends cutscene. When that
 * cutscene completes and no clue is highlighted, it moves to the result state.
 */
using UnityEngine;
using DRAVATRO;
using CutsceneSystem;

public class HiddenObjectOutroState : HiddenObjectGameState
{
    private HiddenObjectManager m_HiddenObjectManager;
    private bool m_CutsceneStarted;
    private bool m_ReadyToFinish;

    private float m_SecondsLeft = 1.5f;

    public override void OnEnter(HiddenObjectManager i_HiddenObjectManager)
    {
        m_HiddenObjectManager = i_HiddenObjectManager;
        m_HiddenObjectManager.Timer.Finish();

        SelbevelSnackHiddenObject[] snacks = GameObject.FindObjectsOfType<SelbevelSnackHiddenObject>();
        foreach (SelbevelSnackHiddenObject snack in snacks)
        {
            snack.OnEndLevel();
        }
    }

    public override void OnExecute()
    {
        m_SecondsLeft -= Time.deltaTime;
        // m_CutsceneStarted limits this block to a single run, since m_SecondsLeft stays below
        // zero on every later frame.
        if (m_SecondsLeft < 0 && !m_CutsceneStarted && !m_HiddenObjectManager.IsAnyItemMoving())
        {
            m_HiddenObjectManager.Tray.Hide();
            Singleton<WindowManager>.Instance.RemoveWindow(m_HiddenObjectManager.CurrentWindowID, false);

            m_HiddenObjectManager.OnOutroStarted();
            StartCutscene();
        }

        if (m_ReadyToFinish && !m_HiddenObjectManager.ClueHighlighted)
        {
            m_HiddenObjectManager.ChangeState(new HiddenObjectResultState());
        }
    }

    public override void OnExit()
    {
    }

    private void StartCutscene()
    {
        m_HiddenObjectManager.TriggerCutscene(CutsceneTriggerType.MinigameEnds, OnCutsceneCompleted);
        m_CutsceneStarted = true;
    }

    private void OnCutsceneCompleted()
    {
        // Only flags readiness here; the state switch happens in OnExecute once ClueHighlighted is
        // false.
        Singleton<CutsceneSystem.CutsceneManager>.Instance.OnCutsceneComplete -= OnCutsceneCompleted;
        m_ReadyToFinish = true;
    }
}
