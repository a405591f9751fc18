/*
 * Door shuffle minigame data whose only change is routing to the CupsShuffleBatman scene.
 */
using UnityEngine;

public class BatmanDoorShuffleMinigameData : DoorShuffleMinigameData
{

    public override DRAVATRO.SceneID.ID GetSceneID()
    {
        return DRAVATRO.SceneID.ID.CupsShuffleBatman;
    }
}
