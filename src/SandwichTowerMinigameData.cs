/*
 * Sandwich tower minigame settings: a level file, a 30 second timer, an integer obstacle spawn
 * interval from 4 to 8, ingredients removed per obstacle, a drop zone width and its growth per
 * minute, spawn spacing, X snap distance and collapse velocity. GetSceneID selects the
 * SandwichTower scene, and the layout array holds seven value pairs.
 */
using UnityEngine;

[System.Serializable]
public class SandwichTowerMinigameData : MinigameData
{
    [File(@"Assets\Prefabs\SandwichTower\Levels\", "", false, "¬")]
    [SerializeField]
    public string Level = string.Empty;

    [SerializeField]
    public float Time = 30.0f;

    [SerializeField]
    public int ObstacleSpawnIntervalMin = 4;

    [SerializeField]
    public int ObstacleSpawnIntervalMax = 8;

    [SerializeField]
    public int NumberOfIngredientsDestroyedByObstacle = 2;

    [SerializeField]
    public float DropZoneWidth = 0.5f;

    [SerializeField]
    public float DropZoneWidthIncreasePerMinute = 1.0f;

    [SerializeField]
    public float TimeBetweenSpawns = 3.0f;

    [SerializeField]
    public float SnapXDistance = 0.5f;

    [SerializeField]
    public float CollapseVelocity = 5.0f;

    public override DRAVATRO.SceneID.ID GetSceneID()
    {
        return DRAVATRO.SceneID.ID.SandwichTower;
    }

    protected override float[] GetChildLayoutRect()
    {
        return new float[]
        {
            0.05f, 0.05f,
            0.1f, 0.025f,
            0.1f, 0.025f,
            0.2f, 0.05f,
            0.2f, 0.05f,
            0.2f, 0.05f,
            0.2f, 0.05f,
        };
    }
}
