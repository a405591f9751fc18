/*
 * On Awake, when the ApplicationManager object's name contains "Fly", opens the chosen window,
 * then switches to the chosen game state.
 */
using DRAVATRO;
using UnityEngine;

public class MinigameTester : MonoBehaviour
{
    public WindowID.ID m_Window;
    public FlowManager.GameState m_GameState;

    private void Awake()
    {
        if (ApplicationManager.Instance.name.Contains("Fly"))
        {
            WindowManager.Instance.AddWindow(m_Window);
            FlowManager.Instance.ChangeGameState(m_GameState);
        }
    }
}
