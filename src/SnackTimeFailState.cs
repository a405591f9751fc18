/*
 * Pauses the minigame when entered, then switches to the result state once a countdown drops below
 * zero.
 */
using UnityEngine;

public class SnackTimeFailState : SnackTimeGameState 
{
    private float m_SecondsLeft = 0;

    private SnackTimeManager m_SnackTimeManager;

    public override void OnEnter(SnackTimeManager i_SnackTimeManager)
    {
        m_SnackTimeManager = i_SnackTimeManager;
        m_SnackTimeManager.Pause();
    }

    public override void OnExecute()
    {
        m_SecondsLeft -= Time.deltaTime;

        // m_SecondsLeft starts at 0 and nothing shown raises it, so the first OnExecute after
        // entering takes it below zero and moves on.
        if (m_SecondsLeft < 0)
        {
            m_SnackTimeManager.ChangeState(new SnackTimeResultState());
        }
    }

    public override void OnExit()
    {
    }
}
