using CutsceneSystem;
using DRAVATRO.Audio;
using RenneVan;
using UnityEngine;
using DRAVATRO;

/// <summary>
/// Initial state before anything is loaded.
/// </summary>
public class PuzzleStartState : PuzzleGameState
{
    /// <summary>
    /// Called when the state is begun.
    /// </summary>
    /// <param name="i_PuzzleManager">Referenced puzzle manager.</param>
    public override void OnEnter(PuzzleManager i_PuzzleManager)
    {
    }

    /// <summary>
    /// Called every update while in the state.
    /// </summary>
    public override void OnExecute()
    {
    }

    /// <summary>
    /// Called before moving to a new state.
    /// </summary>
    public override void OnExit()
    {
    }
}

/// <summary>
/// State in which the player can solve the puzzle.
/// </summary>
public class PuzzlePlayState : PuzzleGameState
{
    /// <summary>
    /// Called when the state is begun.
    /// </summary>
    /// <param name="i_PuzzleManager">Referenced puzzle manager.</param>
    public override void OnEnter(PuzzleManager i_PuzzleManager)
    {
        i_PuzzleManager.StartGame();

        // On a first play the intro voice line waits until the tutorial ends, where
        // OnTutorial_Ended plays it instead.
        if (TutorialSystem.TutorialManager.Instance.IsTutorialCompleted(TutorialSystem.TutorialType.PuzzleSnap))
        {
            VOManager.Instance.Play(AudioID_Global.vo_velma_puzzle_intro, VOManager.PlayMode.Interrupt);
        }
    }

    /// <summary>
    /// Called every update while in the state.
    /// </summary>
    public override void OnExecute()
    {
    }

    /// <summary>
    /// Called before moving to a new state.
    /// </summary>
    public override void OnExit()
    {
    }
}

/// <summary>
/// State in which the puzzle is loaded.
/// </summary>
public class PuzzleLoadState : PuzzleGameState
{
    /// <summary>
    /// Called when the state is begun.
    /// </summary>
    /// <param name="i_PuzzleManager">Referenced puzzle manager.</param>
    public override void OnEnter(PuzzleManager i_PuzzleManager)
    {
        WindowManager.Instance.AddWindow(WindowID.ID.PuzzleHUDWindow);
        // Pieces must be fed before Init and before the intro. The Init call subscribes to the
        // tray, and the intro ends in StartGame, which fills the tray from m_Pieces.
        i_PuzzleManager.FeedPuzzlePieces(i_PuzzleManager.Loader.LoadPuzzlePieces());
        i_PuzzleManager.Init();
        // Switches state inside this OnEnter. The load state's OnExit therefore runs before its
        // OnEnter has returned.
        i_PuzzleManager.ChangeState(new PuzzleIntroState());
    }

    /// <summary>
    /// Called every update while in the state.
    /// </summary>
    public override void OnExecute()
    {
    }

    /// <summary>
    /// Called before moving to a new state.
    /// </summary>
    public override void OnExit()
    {
    }
}

/// <summary>
/// State in which the puzzle minigame starts.
/// </summary>
public class PuzzleIntroState : PuzzleGameState
{
    /// <summary>
    /// Referenced puzzle manager.
    /// </summary>
    private PuzzleManager m_PuzzleManager;

    /// <summary>
    /// Called when the state is begun.
    /// </summary>
    /// <param name="i_PuzzleManager">Referenced puzzle manager.</param>
    public override void OnEnter(PuzzleManager i_PuzzleManager)
    {
        m_PuzzleManager = i_PuzzleManager;
        // The cutscene is held back until loading ends, so it does not start behind the loading
        // screen.
        LoadingWindow.WaitForLoad(StartCutscene);
    }

    /// <summary>
    /// Called every update while in the state.
    /// </summary>
    public override void OnExecute()
    {
    }

    /// <summary>
    /// Called before moving to a new state.
    /// </summary>
    public override void OnExit()
    {
    }

    /// <summary>
    /// Calls the game cutscene.
    /// </summary>
    private void StartCutscene()
    {
        m_PuzzleManager.TriggerCutscene(CutsceneTriggerType.MinigameBegins, OnCutsceneCompleted);
    }

    /// <summary>
    /// Displays the countdown window and awaits its end.
    /// </summary>
    private void OnCutsceneCompleted()
    {
        // The handler is removed by hand, which suggests TriggerCutscene registers the callback on
        // this event. Leaving it would fire it again on the next cutscene.
        CutsceneManager.Instance.OnCutsceneComplete -= OnCutsceneCompleted;
        WindowManager.Instance.AddWindow(WindowID.ID.CountdownWindow);
        CountdownWindow t_Window = WindowManager.Instance.GetWindow(WindowID.ID.CountdownWindow) as CountdownWindow;
        t_Window.OnFinish += OnCountdownEnd;

        // Input stays off during the countdown. OnTray_Shown turns it back on once the game has
        // started.
        WindowManager.Instance.ActivateInput(false);
    }

    /// <summary>
    /// Transitions to the play state.
    /// </summary>
    private void OnCountdownEnd()
    {
        m_PuzzleManager.ChangeState(new PuzzlePlayState());
    }
}

/// <summary>
/// State in which the puzzle has been solved.
/// </summary>
public class PuzzleOutroState : PuzzleGameState
{
    /// <summary>
    /// Whether the cutscene has started.
    /// </summary>
    private bool m_CutsceneStarted = false;

    /// <summary>
    /// Referenced puzzle manager.
    /// </summary>
    private PuzzleManager m_PuzzleManager;

    /// <summary>
    /// How much there is until the cutscene starts.
    /// </summary>
    private float m_SecondsLeft = 3f;

    /// <summary>
    /// Called when the state is begun.
    /// </summary>
    /// <param name="i_PuzzleManager">Referenced puzzle manager.</param>
    public override void OnEnter(PuzzleManager i_PuzzleManager)
    {
        m_PuzzleManager = i_PuzzleManager;

        for (int i = 0; i < m_PuzzleManager.Pieces.Count; ++i)
        {
            m_PuzzleManager.Pieces[i].OnPuzzleComplete();
        }

        AudioManager.Instance.Play(AudioID_Global.mg_puzzle_puzzle_complete);
    }

    /// <summary>
    /// Called every update while in the state.
    /// </summary>
    public override void OnExecute()
    {
        // This waits three seconds after completion so the finish animation and sound play out
        // before the ending cutscene.
        m_SecondsLeft -= Time.deltaTime;

        // The flag makes sure the cutscene is triggered only once, since the timer keeps falling
        // below zero every frame afterwards.
        if (m_SecondsLeft < 0f && !m_CutsceneStarted)
        {
            m_CutsceneStarted = true;
            m_PuzzleManager.TriggerCutscene(CutsceneTriggerType.MinigameEnds, OnCutsceneCompleted);
        }
    }

    /// <summary>
    /// Called before moving to a new state.
    /// </summary>
    public override void OnExit()
    {
        // The HUD goes away as the result state begins. PuzzleManager.OnDestroy also removes it
        // when the scene closes before this point.
        WindowManager.Instance.RemoveWindow(WindowID.ID.PuzzleHUDWindow, false);
    }

    /// <summary>
    /// Removes the cutscene event reference.
    /// </summary>
    private void OnCutsceneCompleted()
    {
        CutsceneManager.Instance.OnCutsceneComplete -= OnCutsceneCompleted;
        m_PuzzleManager.ChangeState(new PuzzleResultState());
    }
}

/// <summary>
/// State in which the result screen is visible.
/// </summary>
public class PuzzleResultState : PuzzleGameState
{
    /// <summary>
    /// Called when the state is begun.
    /// </summary>
    /// <param name="i_PuzzleManager">Referenced puzzle manager.</param>
    public override void OnEnter(PuzzleManager i_PuzzleManager)
    {
        i_PuzzleManager.ShowResultScreen();
    }

    /// <summary>
    /// Called every update while in the state.
    /// </summary>
    public override void OnExecute()
    {
    }

    /// <summary>
    /// Called before moving to a new state.
    /// </summary>
    public override void OnExit()
    {
    }
}
