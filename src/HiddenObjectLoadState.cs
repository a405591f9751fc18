/// <summary>
/// Class containing methods used for executing actions in the Load state.
/// </summary>
public class HiddenObjectLoadState : HiddenObjectGameState
{
    public override void OnEnter(HiddenObjectManager i_HiddenObjectManager)
    {
        // Init runs before InitTimer, and both run before the intro state starts within the same
        // OnEnter.
        i_HiddenObjectManager.Init();
        i_HiddenObjectManager.InitTimer();
        i_HiddenObjectManager.ChangeState(new HiddenObjectIntroState());
    }

    public override void OnExecute()
    {
    }

    public override void OnExit()
    {
    }
}
