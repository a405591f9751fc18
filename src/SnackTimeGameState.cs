/*
 * Base for the minigame's states. The manager calls OnEnter with itself on each switch, OnExecute
 * every Update, and OnExit before replacing it.
 */
using UnityEngine;

public abstract class SnackTimeGameState
{
    public abstract void OnEnter(SnackTimeManager i_SnackTimeManager);
    public abstract void OnExecute();
    public abstract void OnExit();
}
