using UnityEngine;

/// <summary>
/// Class containing methods used for executing actions in the Result State.
/// </summary>
public class HiddenObjectResultState : HiddenObjectGameState
{
    public override void OnEnter(HiddenObjectManager i_HiddenObjectManager)
    {
        // Terminal state that only shows the results screen.
        i_HiddenObjectManager.ShowResultScreen();
    }

    public override void OnExecute()
    {
    }

    public override void OnExit()
    {
    }
}
