/*
 * Once the minigame enters the fail state, asks the owning manager to show the result screen; its
 * other hooks only call the base state.
 */
using UnityEngine;

public class CupsShuffleFailState : State<CupsShuffleManager> 
{
    public CupsShuffleFailState(CupsShuffleManager i_Owner) : base(i_Owner)
    {

    }

    public override void OnEnter()
    {
        base.OnEnter();

        Owner.ShowResultScreen();
    }

    public override void OnFixedUpdate()
    {
        base.OnFixedUpdate();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
    }

    public override void OnExit()
    {
        base.OnExit();
    }
}
