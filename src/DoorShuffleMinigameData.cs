/*
 * Holds inspector-set tuning for one minigame: a difficulty level and round length, speed and
 * event-timing ranges each paired with a progression curve, then four rounds that each give a
 * count of characters to find and six character slots. All values are plain serialized fields with
 * no logic of their own. The only behaviour is the scene ID override, which ties this data to the
 * CupsShuffle scene.
 */
using UnityEngine;

/// <summary>
/// Settings for the door shuffle (three cups) minigame, read by CupsShuffleManager.FetchAttributes.
/// Time is in seconds. A character slot holds a cutscene character name, or "None" when unused.
/// </summary>
public class DoorShuffleMinigameData : MinigameData
{
    /// <summary>
    /// Level of the CupsShuffleDifficultyData entry to play.
    /// </summary>
    [SerializeField] public int Difficulty = 1;
    /// <summary>
    /// Defaults to 30 for a newly created asset until set in the inspector.
    /// </summary>
    [SerializeField] public float RoundDuration = 30.0f;

    /// <summary>
    /// The min and max bounds have no default, so they stay 0 until set, and each curve beside them
    /// starts with no keys.
    /// </summary>
    [SerializeField] public float MinCharacterSpeed;
    [SerializeField] public float MaxCharacterSpeed;
    [SerializeField] public AnimationCurve CharacterSpeedProgression = new AnimationCurve();
    [SerializeField] public float MinEventTime;
    [SerializeField] public float MaxEventTime;
    [SerializeField] public AnimationCurve EventSpeedProgression = new AnimationCurve();
    [SerializeField] public float EventTimeMargin;

    /// <summary>
    /// Each of the four rounds repeats this layout: a count that defaults to 1, followed by six
    /// slots that default to "None".
    /// </summary>
    [SerializeField] public int Round1CharactersToFind = 1;
    [SerializeField] public string Round1Character1 = "None";
    [SerializeField] public string Round1Character2 = "None";
    [SerializeField] public string Round1Character3 = "None";
    [SerializeField] public string Round1Character4 = "None";
    [SerializeField] public string Round1Character5 = "None";
    [SerializeField] public string Round1Character6 = "None";

    [SerializeField] public int Round2CharactersToFind = 1;
    [SerializeField] public string Round2Character1 = "None";
    [SerializeField] public string Round2Character2 = "None";
    [SerializeField] public string Round2Character3 = "None";
    [SerializeField] public string Round2Character4 = "None";
    [SerializeField] public string Round2Character5 = "None";
    [SerializeField] public string Round2Character6 = "None";

    [SerializeField] public int Round3CharactersToFind = 1;
    [SerializeField] public string Round3Character1 = "None";
    [SerializeField] public string Round3Character2 = "None";
    [SerializeField] public string Round3Character3 = "None";
    [SerializeField] public string Round3Character4 = "None";
    [SerializeField] public string Round3Character5 = "None";
    [SerializeField] public string Round3Character6 = "None";

    [SerializeField] public int Round4CharactersToFind = 1;
    [SerializeField] public string Round4Character1 = "None";
    [SerializeField] public string Round4Character2 = "None";
    [SerializeField] public string Round4Character3 = "None";
    [SerializeField] public string Round4Character4 = "None";
    [SerializeField] public string Round4Character5 = "None";
    [SerializeField] public string Round4Character6 = "None";

    /// <summary>
    /// Returns CupsShuffle whatever the field values are.
    /// </summary>
    public override DRAVATRO.SceneID.ID GetSceneID()
    {
        return DRAVATRO.SceneID.ID.CupsShuffle;
    }
}
