/*
 * Serialized hidden objects minigame settings, sharing the flashlight variant's level, penalty and
 * object counts but with Selbevel snack and bonanza coin counts instead of battery time; it routes
 * to the HiddenObjects scene and supplies a twelve-value child layout rect.
 */
using UnityEngine;

[System.Serializable]
public class HiddenObjectsMinigameData : MinigameData
{
    [SerializeField] public MysteryUtility.eMinigameDifficulty Difficulty;
    [File("Assets\\Prefabs\\HiddenObjects\\Levels\\", "", false, "¬")]
    [SerializeField] public string Level = string.Empty;
    [SerializeField] public float PenaltyPerTapInSeconds = 1.0f;
    [SerializeField] public int NumberOfHiddenObjectsToShow = 12;
    [SerializeField] public int NumberOfHiddenObjectsToFind = 8;
    /// <summary>
    /// Range only bounds the inspector slider to 0 to 10; values assigned from code are not
    /// clamped.
    /// </summary>
    [Range(0, 10), SerializeField] public int NumberOfHiddenSelbevelSnacksFirstTime = 4;
    [Range(0, 10), SerializeField] public int NumberOfHiddenSelbevelSnacksSecondTime = 2;
    [SerializeField, Range(0, 10)] public int NumberOfHiddenBonanzaCoins = 2;

    public override DRAVATRO.SceneID.ID GetSceneID()
    {
        return DRAVATRO.SceneID.ID.HiddenObjects;
    }

    protected override float[] GetChildLayoutRect()
    {
        return new float[] { 0.05f, 0.05f, 0.1f, 0.025f, 0.1f, 0.025f, 0.2f, 0.05f, 0.2f, 0.05f, 0.2f, 0.05f };
    }
}
