/*
 * Snack time minigame settings: a no-boxes flag, a level file, conveyor speed and acceleration,
 * snack spacing, a timer, drag distance, snacks to eat (35 by default) and seconds lost per bad
 * snack. GetSceneID selects the SnackTime scene, and the layout array holds six pairs.
 */
using UnityEngine;

public class SnackTimeMinigameData : MinigameData
{
    [SerializeField]
    public bool NoBoxes;

    [File(@"Assets\Prefabs\SnackTime\Levels\", "", false, "¬")]
    [SerializeField]
    public string Level = string.Empty;

    [SerializeField]
    public float ConveyorBeltSpeed = 125.0f;

    [SerializeField]
    public float ConveyorBeltAcceleration = 250.0f;

    [SerializeField]
    public float DistanceBetweenSnacks = 225.0f;

    [SerializeField]
    public float NumberOfSecondsOnTimer = 30.0f;

    [SerializeField]
    public float DragDistanceToRemove = 1.0f;

    [SerializeField]
    public int NumberOfSnacksToEat = 35;

    [SerializeField]
    public float SecondsLossPerBadSnack = 1.0f;

    public override DRAVATRO.SceneID.ID GetSceneID()
    {
        return DRAVATRO.SceneID.ID.SnackTime;
    }

    protected override float[] GetChildLayoutRect()
    {
        return new float[]
        {
            0.05f, 0.05f,
            0.2f, 0.05f,
            0.2f, 0.05f,
            0.2f, 0.05f,
            0.2f, 0.05f,
            0.2f, 0.05f,
        };
    }
}
