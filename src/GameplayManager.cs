using UnityEngine;
using UnityEngine.UI;

using DRAVATRO;
using DRAVATRO.Competitions;
using UnityEngine.SceneManagement;
using DRAVATRO.Localization;
using DRAVATRO.KeyValueDataSystem;
using ProgressBar;

public class GameplayManager : DRAVATRO.Singleton<GameplayManager>
{

    public bool m_win;



    /// <summary>
    /// The flag must be set before base.Awake runs.
    /// </summary>
    public override void Awake()
    {
        DRAVATRO.Singleton<GameplayManager>.m_DontDestroyOnLoad = true;
        base.Awake();
    }

    void Start()
    {
        IntroScreen();
    }

    void IntroScreen()
    {
    }
    public void OutroScreen(WindowID.ID _NextScreen)
    {
    }
}
