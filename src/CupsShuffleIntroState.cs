/*
 * Runs the opening of the minigame as a chain of callbacks. Once loading finishes it plays the
 * minigame-begins cutscene, then opens the countdown window, and when the countdown finishes it
 * calls the manager's StartGame. OnUpdate adds nothing to this sequence.
 */
using CutsceneSystem;
using DRAVATRO;
using UnityEngine;

public class CupsShuffleIntroState : State<CupsShuffleManager>
{
    public CupsShuffleIntroState(CupsShuffleManager i_Owner) : base(i_Owner)
    {

    }

    public override void OnEnter()
    {
        base.OnEnter();

        LoadingWindow.WaitForLoad(StartCutscene);
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
    }

    public override void OnExit()
    {
        base.OnExit();
    }

    private void StartCutscene()
    {
        Owner.TriggerCutscene(CutsceneTriggerType.MinigameBegins, OnCutsceneCompleted);
    }

    private void OnCutsceneCompleted()
    {
        // Removes this handler from the cutscene manager's completion event so that a later
        // cutscene does not open the countdown again.
        Singleton<CutsceneManager>.Instance.OnCutsceneComplete -= OnCutsceneCompleted;
        Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.CountdownWindow);
        CountdownWindow _window = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.CountdownWindow) as CountdownWindow;
        // If the window is missing or is not a CountdownWindow, nothing subscribes to its finish
        // and StartGame is not reached from here.
        if (_window != null)
        {
            _window.OnFinish += OnCountdown_Ended;
        }
    }

    private void OnCountdown_Ended()
    {
        Owner.StartGame();
    }
}
