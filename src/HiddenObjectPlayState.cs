/*
 * Play state shows the countdown window on entry and starts the game through the manager when that
 * window finishes. Every frame it drives the manager's hint timer.
 */
using DRAVATRO;
using UnityEngine;

/// <summary>
/// Class containing methods used for executing actions in the Play state.
/// </summary>
public class HiddenObjectPlayState : HiddenObjectGameState
{
    private HiddenObjectManager m_HiddenObjectManager;

    public override void OnEnter(HiddenObjectManager i_HiddenObjectManager)
    {
        m_HiddenObjectManager = i_HiddenObjectManager;
        Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.CountdownWindow, (System.Action)null);
        CountdownWindow win = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.CountdownWindow) as CountdownWindow;
        // If the window is missing or not a CountdownWindow, no handler is attached and StartGame
        // is never reached from here.
        if (win != null)
        {
            win.OnFinish += StartGame;
        }
    }

    public override void OnExecute()
    {
        m_HiddenObjectManager.UpdateHintTimer();
    }

    public override void OnExit()
    {
    }

    void StartGame()
    {
        m_HiddenObjectManager.StartGame();
    }
}
