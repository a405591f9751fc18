/*
 * Minigame type and difficulty enums, plus ParseMinigameType, which turns an exact type name into
 * eMinigameType through Enum.Parse and throws on an unknown or null name.
 */
using DRAVATRO;
using System;

public static class MysteryUtility
{
    public enum eMinigameType
    {
        NONE,
        HIDDEN_OBJECTS,
        FLASHLIGHT_SEARCH,
        DOOR_SHUFFLE,
        PUZZLE,
        SNACK_TIME,
        SANDWICH_TOWER,
        TRAP,
        CUTSCENE,
        BATMAN_DOOR_SHUFFLE
    }

    public enum eMinigameDifficulty
    {
        EASY,
        MEDIUM,
        HARD
    }


    public static eMinigameType ParseMinigameType(string i_StringType)
    {
        return (eMinigameType)Enum.Parse(typeof(eMinigameType), i_StringType);
    }

}
