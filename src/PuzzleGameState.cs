using UnityEngine;

/// <summary>
/// Base class for the game state.
/// </summary>
public abstract class PuzzleGameState
{
    /// <summary>
    /// Called when the state is begun.
    /// </summary>
    /// <param name="i_PuzzleManager">Referenced puzzle manager.</param>
    public abstract void OnEnter(PuzzleManager i_PuzzleManager);

    /// <summary>
    /// Called every update while in the state.
    /// </summary>
    public abstract void OnExecute();

    /// <summary>
    /// Called before moving to a new state.
    /// </summary>
    public abstract void OnExit();
}
