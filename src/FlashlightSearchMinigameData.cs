/*
 * Serialized settings for a flashlight search minigame: difficulty, level name, tap penalty,
 * counts of objects to show and to find, and battery time. It routes to the FlashlightSearch scene
 * and supplies a fourteen-value child layout rect, which MinigameData.GetLayoutRect returns.
 */
using UnityEngine;

public class FlashlightSearchMinigameData : MinigameData
{
    [SerializeField] public MysteryUtility.eMinigameDifficulty Difficulty;
    [File("Assets\\Prefabs\\HiddenObjects\\Levels\\", "", false, "¬")]
    [SerializeField] public string Level = string.Empty;
    [SerializeField] public float PenaltyPerTapInSeconds = 1.0f;
    [SerializeField] public int NumberOfHiddenObjectsToShow = 12;
    [SerializeField] public int NumberOfHiddenObjectsToFind = 8;
    [SerializeField] public float BatteryTimeInSeconds = 20.0f;

    public override DRAVATRO.SceneID.ID GetSceneID()
    {
        return DRAVATRO.SceneID.ID.FlashlightSearch;
    }

    protected override float[] GetChildLayoutRect()
    {
        return new float[] { 0.05f, 0.05f, 0.1f, 0.025f, 0.1f, 0.025f, 0.1f, 0.05f, 0.1f, 0.05f, 0.1f, 0.05f, 0.1f, 0.025f };
    }
}
