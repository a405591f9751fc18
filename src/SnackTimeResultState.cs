/*
 * Shows the results, then resets the manager so the snacks and score are cleared for the next
 * round.
 */
using UnityEngine;

public class SnackTimeResultState : SnackTimeGameState 
{
    public override void OnEnter(SnackTimeManager i_SnackTimeManager)
    {
        i_SnackTimeManager.ShowResultScreen();
        // Reset destroys all snacks still waiting and cleans up the belts after the screen is
        // requested.
        i_SnackTimeManager.Reset();
    }

    public override void OnExecute()
    {
    }

    public override void OnExit()
    {

    }
}
