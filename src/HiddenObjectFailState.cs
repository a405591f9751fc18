/*
 * Failure state: on entry it pauses the flow manager and keeps the hidden object manager. Each
 * frame it counts down half a second and then waits until no item is moving before switching to
 * the result state. On exit it removes the manager's current window.
 */
using UnityEngine;
using RenneVan;
using DRAVATRO;

public class HiddenObjectFailState : HiddenObjectGameState
{
    private HiddenObjectManager m_HiddenObjectManager;
    private float m_SecondsLeft = 0.5f;
    
    public override void OnEnter(HiddenObjectManager i_HiddenObjectManager)
    {
        Singleton<FlowManager>.Instance.Pause();
        m_HiddenObjectManager = i_HiddenObjectManager;
    }

    public override void OnExecute()
    {
        m_SecondsLeft -= Time.deltaTime;
        if (m_SecondsLeft < 0 && !m_HiddenObjectManager.IsAnyItemMoving())
        {
            m_HiddenObjectManager.ChangeState(new HiddenObjectResultState());
        }
    }

    public override void OnExit()
    {
        Singleton<WindowManager>.Instance.RemoveWindow(m_HiddenObjectManager.CurrentWindowID, false);
    }
}
