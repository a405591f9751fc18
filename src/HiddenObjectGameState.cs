/// <summary>
/// Hidden Object game state. All states must provide implentation for Enter, Execute, Exit functions.
/// </summary>
public abstract class HiddenObjectGameState
{
    /// <summary>
    /// Each state gets the manager only here and must keep its own reference if its other methods
    /// need it.
    /// </summary>
    public abstract void OnEnter(HiddenObjectManager i_HiddenObjectManager);
    public abstract void OnExecute();
    public abstract void OnExit();
}
