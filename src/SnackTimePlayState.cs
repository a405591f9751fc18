/*
 * Gameplay state. Entering it starts the manager's game, which resumes the timer, starts the belts
 * and plays the characters' intro. Snack events drive play from there.
 */
using UnityEngine;
using DRAVATRO;
using CutsceneSystem;

public class SnackTimePlayState : SnackTimeGameState
{
    private SnackTimeManager m_Manager;

    public override void OnEnter(SnackTimeManager i_SnackTimeManager)
    {
        m_Manager = i_SnackTimeManager;

        // The characters must already exist; the intro state spawns them just before switching
        // here.
        m_Manager.StartGame();
    }

    public override void OnExecute()
    {

    }

    public override void OnExit()
    {

    }

    private void StartGame()
    {
        m_Manager.StartGame();
    }
}
