/*
 * Background window kept across scene loads. FadeIn stores the window to show next and sets this
 * window's layer through the window manager, and once this window opens it adds that stored
 * window.
 */
using UnityEngine;

public class BackgroundWindow : DRAVATRO.BaseWindow
{
    private DRAVATRO.WindowID.ID m_NextScreen;

    protected override void Awake()
    {
        base.Awake();
        DontDestroyOnLoad(gameObject);
    }

    public void FadeIn(DRAVATRO.WindowID.ID _NextScreen)
    {
        m_NextScreen = _NextScreen;
        DRAVATRO.Singleton<DRAVATRO.WindowManager>.Instance.SetLayer(DRAVATRO.WindowID.ID.BackgroundWindow, 0);
    }

    protected override void WindowClosed() { }

    protected override void WindowOpened()
    {
        // A stored ID of None means no follow-up window is added.
        if (m_NextScreen != DRAVATRO.WindowID.ID.None)
        {
            DRAVATRO.Singleton<DRAVATRO.WindowManager>.Instance.AddWindow(m_NextScreen, null);
        }
    }
}
