/*
 * States for the sandwich tower manager, moving from start to load to intro to play, then outro
 * and result. Load adds the HUD, loads ingredients, calls Init and moves to intro at once. Intro
 * waits for loading, plays the opening cutscene and the HUD bonus sequence, then shows the
 * platform and moves to play. Play starts the game and calls PlayUpdate on each FixedUpdate. The
 * manager itself enters outro on a win and result after the end cutscene.
 */
using DRAVATRO;
using CutsceneSystem;

public class SandwichTowerIntroState : SandwichTowerState
{
    private SandwichTowerManager m_Manager;

    public override void OnEnter(SandwichTowerManager i_SandwichTowerManager)
    {
        m_Manager = i_SandwichTowerManager;

        //Waiting for the load to complete
        LoadingWindow.WaitForLoad(OnLoaded);
    }

    public override void OnExecute() { }

    public override void OnExit() { }

    private void OnLoaded()
    {
        //Trigger cutscene
        m_Manager.TriggerCutscene(CutsceneTriggerType.MinigameBegins, OnCutsceneCompleted);
    }

    private void OnCutsceneCompleted()
    {
        // The handler unsubscribes itself so it runs only once.
        DRAVATRO.Singleton<CutsceneSystem.CutsceneManager>.Instance.OnCutsceneComplete -= OnCutsceneCompleted;

        //Starting play bonus sequence
        m_Manager.HUD.StartBonusFxSequence(OnBonusSequenceDone);
    }

    private void OnBonusSequenceDone()
    {
        // The platform hidden during Init becomes visible only once the intro sequence has
        // finished.
        m_Manager.ShowPlatform();
        m_Manager.ChangeState(new SandwichTowerPlayState());
    }
}

public class SandwichTowerLoadState : SandwichTowerState
{
    public override void OnEnter(SandwichTowerManager i_SandwichTowerManager) 
    {
        // The HUD window is added first, because Init fetches it from the window manager.
        DRAVATRO.Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.SandwichTowerHUDWindow, null);

        i_SandwichTowerManager.Loader.LoadIngredients();
        i_SandwichTowerManager.Init();
        // Switching to intro from inside OnEnter relies on ChangeState allowing a nested switch.
        i_SandwichTowerManager.ChangeState(new SandwichTowerIntroState());
    }

    public override void OnExecute() { }

    public override void OnExit() { }
}

public class SandwichTowerOutroState : SandwichTowerState
{
    public override void OnEnter(SandwichTowerManager i_SandwichTowerManager) 
    {
        //Closing window
        DRAVATRO.Singleton<WindowManager>.Instance.RemoveWindow(WindowID.ID.SandwichTowerHUDWindow, false);
    }

    public override void OnExecute() { }

    public override void OnExit() { }
}

public class SandwichTowerPlayState : SandwichTowerState
{
    private SandwichTowerManager m_SandwichTowerManager;
    public override void OnEnter(SandwichTowerManager i_SandwichTowerManager) 
    {
        m_SandwichTowerManager = i_SandwichTowerManager;

        //Start game
        i_SandwichTowerManager.StartGame();
    }

    public override void OnExecute() 
    {
        //calling the, update function
        m_SandwichTowerManager.PlayUpdate();
    }

    public override void OnExit() { }
}

public class SandwichTowerResultState : SandwichTowerState
{
    public override void OnEnter(SandwichTowerManager i_SandwichTowerManager) 
    {
        i_SandwichTowerManager.ShowResultScreen();
    }

    public override void OnExecute() { }

    public override void OnExit() { }
}

public class SandwichTowerStartState : SandwichTowerState
{
    /// <summary>
    /// Every method is empty, so it is only the manager's initial placeholder.
    /// </summary>
    public override void OnEnter(SandwichTowerManager i_SandwichTowerManager) { }

    public override void OnExecute() { }

    public override void OnExit() { }
}

/// <summary>
/// Base for the manager's states: ChangeState calls OnExit on the old state and OnEnter on the new
/// one, and FixedUpdate calls OnExecute on the current one.
/// </summary>
public abstract class SandwichTowerState
{
    /// <summary>
    /// On enter
    /// </summary>
    /// <param name="i_SandwichTowerManager"></param>
    public abstract void OnEnter(SandwichTowerManager i_SandwichTowerManager);

    /// <summary>
    /// On update
    /// </summary>
    public abstract void OnExecute();

    /// <summary>
    /// On exit
    /// </summary>
    public abstract void OnExit();
}
