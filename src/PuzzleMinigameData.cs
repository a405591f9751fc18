/*
 * Puzzle minigame settings, kept in three parallel sets: the unsuffixed fields, the _Medium fields
 * and the _Hard fields. Each set holds a puzzle image file name, a mask file name, X and Y flip
 * flags, a grid of rows and columns (4 by 5 by default), and a snap distance in pixels. GetSceneID
 * sends Mystery.LaunchMinigame to the RipPuzzle scene, and GetChildLayoutRect returns a new array
 * of six identical value pairs on every call.
 */
using UnityEngine;

public class PuzzleMinigameData : MinigameData
{
    [File(@"Assets\Prefabs\Puzzle\Levels\", "png", false, "¬")]
    [SerializeField]
    public string Puzzle = string.Empty;

    [File(@"Assets\Resources\Puzzle\Masks\", "png", false, "¬")]
    [SerializeField]
    public string Mask = string.Empty;

    [SerializeField]
    public bool FlipX = false;

    [SerializeField]
    public bool FlipY = false;

    [SerializeField]
    public int Rows = 4;

    [SerializeField]
    public int Columns = 5;

    [SerializeField]
    public float SnapDistanceInPixels = 70.0f;

    [File(@"Assets\Prefabs\Puzzle\Levels\", "png", false, "¬")]
    [SerializeField]
    public string Puzzle_Medium = string.Empty;

    [File(@"Assets\Resources\Puzzle\Masks\", "png", false, "¬")]
    [SerializeField]
    public string Mask_Medium = string.Empty;

    [SerializeField]
    public bool FlipX_Medium = false;

    [SerializeField]
    public bool FlipY_Medium = false;

    [SerializeField]
    public int Rows_Medium = 4;

    [SerializeField]
    public int Columns_Medium = 5;

    [SerializeField]
    public float SnapDistanceInPixels_Medium = 70.0f;

    [File(@"Assets\Prefabs\Puzzle\Levels\", "png", false, "¬")]
    [SerializeField]
    public string Puzzle_Hard = string.Empty;

    [File(@"Assets\Resources\Puzzle\Masks\", "png", false, "¬")]
    [SerializeField]
    public string Mask_Hard = string.Empty;

    [SerializeField]
    public bool FlipX_Hard = false;

    [SerializeField]
    public bool FlipY_Hard = false;

    [SerializeField]
    public int Rows_Hard = 4;

    [SerializeField]
    public int Columns_Hard = 5;

    [SerializeField]
    public float SnapDistanceInPixels_Hard = 70.0f;

    public override DRAVATRO.SceneID.ID GetSceneID()
    {
        return DRAVATRO.SceneID.ID.RipPuzzle;
    }

    protected override float[] GetChildLayoutRect()
    {
        return new float[]
        {
            0.1f,0.05f,
            0.1f,0.05f,
            0.1f,0.05f,
            0.1f,0.05f,
            0.1f,0.05f,
            0.1f,0.05f,
        };
    }
}
