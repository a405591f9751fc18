/*
 * Trap minigame settings: a blueprint asset, a level file, a timer, a snap distance limited in the
 * inspector to 0.01 to 5, and how long the blueprint is shown. GetSceneID selects the FredsTrap
 * scene, and the layout array holds four value pairs.
 */
using UnityEngine;

public class TrapMinigameData : MinigameData
{
    [SerializeField]
    public ResourcesAsset Blueprint;

    [File(@"Assets\Prefabs\FredsTrap\Levels\", "", false, "¬")]
    [SerializeField]
    public string Level = string.Empty;

    [SerializeField]
    public float NumberOfSecondsOnTimer = 30.0f;

    [Range(0.01f, 5.0f)]
    [SerializeField]
    public float SnapDistance = 0.5f;

    [SerializeField]
    public float BlueprintShowTimeInSeconds = 5.0f;

	public override DRAVATRO.SceneID.ID GetSceneID()
	{
		return DRAVATRO.SceneID.ID.FredsTrap;
	}

    protected override float[] GetChildLayoutRect()
    {
        return new float[]
        {
            0.1f,0.025f,
            0.1f,0.025f,
            0.2f,0.05f,
            0.2f,0.05f,
        };
    }
}
