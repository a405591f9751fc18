/*
 * Empty initial state, so the manager always has a current state to exit on its first switch.
 */
using UnityEngine;

public class SnackTimeStartState : SnackTimeGameState
{
    public override void OnEnter(SnackTimeManager i_SnackTimeManager)
    {
       
    }

    public override void OnExecute()
    {
        
    }

    public override void OnExit()
    {

    }
}
