using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using DRAVATRO;
using UnityEngine.SceneManagement;
using DRAVATRO.Localization;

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
        StartCoroutine(OpenIntroLoading());
    }

    /// <summary>
    /// The first window, once the bundle manifest is read (after a retry from the no-internet
    /// popup when the server can't be reached): the intro loading downloads the base bundles, then
    /// opens the hub.
    /// </summary>
    IEnumerator OpenIntroLoading()
    {
        while (!Singleton<AssetbundleManager>.Instance.CheckIfAssetBundleExists("generic"))
        {
            yield return null;
        }
        LoadingWindow.m_NextBundlesToLoad.AddRange(new[] { "generic", "audio", "interactiveobjects" });
        LoadingWindow.m_NumberOfAssetBundlesToLoad = LoadingWindow.m_NextBundlesToLoad.Count;
        // The first visit of a day (since the last daily reward) goes through the daily reward;
        // otherwise the age is asked in the hub's place until it is answered.
        bool l_NewDay = !Singleton<ProgressionManager>.Instance.FirstLaunch && Singleton<ProgressionManager>.Instance.LastLogin.Date < System.DateTime.Now.Date;
        LoadingWindow.m_NextWindow = l_NewDay ? WindowID.ID.DailyRewardPopup : !Singleton<ProgressionManager>.Instance.IsAgeInputAsked ? WindowID.ID.AgeInputPopup : WindowID.ID.MysteryVanWindow;
        Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.IntroLoadingWindow);
        LoadingWindow.WaitForLoad(() => Singleton<ProgressionManager>.Instance.FirstLaunch = false);
    }
    public void OutroScreen(WindowID.ID _NextScreen)
    {
    }
}
