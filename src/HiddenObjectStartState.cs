/*
 * Game state whose enter, execute and exit methods all do nothing.
 */
using UnityEngine;

public class HiddenObjectStartState : HiddenObjectGameState 
{
    public override void OnEnter(HiddenObjectManager i_HiddenObjectManager)
    {
    }

    public override void OnExecute()
    {
    }

    public override void OnExit()
    {
    }
}
