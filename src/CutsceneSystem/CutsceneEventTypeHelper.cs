/*
 * Converts a stored event type name into its CutsceneEventType; unknown names throw.
 */
using System;

namespace CutsceneSystem
{
    public static class CutsceneEventTypeHelper
    {
        public static CutsceneEventType ParseEventType(string i_StringType)
        {
            return (CutsceneEventType)Enum.Parse(typeof(CutsceneEventType), i_StringType);
        }
    }
}
