/*
 * Sets up a round: opens the HUD, initializes the manager, loads and places the snacks, then hands
 * over to the intro.
 */
using UnityEngine;
using DRAVATRO;

public class SnackTimeLoadState : SnackTimeGameState
{
    public override void OnEnter(SnackTimeManager i_SnackTimeManager)
    {
        // Must come before Init, which looks the HUD up through WindowManager and would get null
        // without it.
        WindowManager.Instance.AddWindow(WindowID.ID.SnackTimeHUDWindow);

        i_SnackTimeManager.Init();

        i_SnackTimeManager.FeedSnacks(i_SnackTimeManager.Loader.LoadSnacks());

        // m_CurrentState is already this state here, so the switch runs this state's OnExit and
        // then enters the intro within the same call.
        i_SnackTimeManager.ChangeState(new SnackTimeIntroState());
    }

    public override void OnExecute()
    {
        
    }

    public override void OnExit()
    {
    }
}
