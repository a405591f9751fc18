/*
 * Pairs one level's saved progress (star slots, snack mode, lock, completion and bonanza flags)
 * with its MinigameDataWrapper config. Assigning Data rebuilds a lookup from parsed cutscene
 * trigger type to event, which GetCutsceneEvent filters by condition, and GetStarByType matches
 * the config's three stars by type name. Only the progress fields pass through ReadBinary and
 * WriteBinary, in one fixed order.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using DRAVATRO;
using DRAVATRO.Serialization;

public class		Location : IDravatroSerializable
{
	public	const	int STARS_PER_LEVEL = 3;

    public int[] m_Stars = new int[4];
    public int m_SelbevelSnackMode = 0;
    /// <summary>
    /// Values of m_SelbevelSnackMode: REWARD while the box is still to be found, MINIGAME_FEEDBACK
    /// once found (set by Minigame, shown once by LevelDisplay), then MINIGAME_SNACK. Ints, as
    /// the field is saved as one.
    /// </summary>
    public static class SelbevelSnackMode
    {
        public const int REWARD = 0;
        public const int MINIGAME_FEEDBACK = 1;
        public const int MINIGAME_SNACK = 2;
    }
    public bool m_Locked = true;
    public bool m_ToUnlock = false;
    public bool m_Completed = false;
    public bool m_BonanzaCoinsEarned = false;
    private MinigameDataWrapper m_Data;
    private Dictionary<CutsceneTriggerType, CutsceneTriggerEvent> m_CutsceneTriggers = new Dictionary<CutsceneTriggerType, CutsceneTriggerEvent>();
    public bool IsStarUnlocked(int i_Index)
    {
        if (m_Stars[i_Index] != 0)
        {
            return true;
        }
        return false;
    }

    public bool IsAllStarsUnlocked()
    {
        int unlockedStarCount = 0;

        for(int i = 0; i < m_Stars.Length; ++i )
        {
            if(m_Stars[i] != 0)
            {
                unlockedStarCount += 1;

            }
        }

        // Requires exactly STARS_PER_LEVEL nonzero slots across the whole array: {1,0,2,1} counts
        // 3 and returns true, and any other count returns false.
        if( unlockedStarCount == STARS_PER_LEVEL)
        {
            return true;
        }

        return false;
    }

    public bool IsSelbevelSnackModeCompleted()
    {
        // True for MINIGAME_FEEDBACK, MINIGAME_SNACK or any other nonzero value; only REWARD gives
        // false.
        if(m_SelbevelSnackMode != 0)
        {
            return true;
        }
        return false;
    }

    public Location()
    { }

    public Location(MinigameDataWrapper i_Data)
    {
        Data = i_Data;
    }

    public MinigameDataWrapper Data
    {
        get
        {
            return m_Data;
        }
        set
        {
            // The setter rebuilds the trigger lookup at once, so the assigned wrapper needs a
            // non-null m_CutsceneTriggers list.
            m_Data = value;
            InitDictionary();
        }
    }

    private void InitDictionary()
    {
        m_CutsceneTriggers = new Dictionary<CutsceneTriggerType, CutsceneTriggerEvent>();
        for (int i = 0; i < m_Data.m_CutsceneTriggers.Count; ++i)
        {
            string triggerType = m_Data.m_CutsceneTriggers[i].m_Trigger;
            if (triggerType != string.Empty)
            {
                // Enum.Parse throws ArgumentException for a name that is not a CutsceneTriggerType
                // member, and Add throws on a second event of the same type, so each type may
                // appear once.
                CutsceneTriggerType type = (CutsceneTriggerType)Enum.Parse(typeof(CutsceneTriggerType), triggerType);
                m_CutsceneTriggers.Add(type, m_Data.m_CutsceneTriggers[i]);
            }
        }
    }

    public CutsceneTriggerEvent GetCutsceneEvent(CutsceneTriggerType i_Type, string i_Condition = "")
    {
        if (m_CutsceneTriggers.ContainsKey(i_Type))
        {
            // An event with an empty condition matches any caller; otherwise the condition must
            // equal i_Condition exactly, so an event with condition "A" and the default empty
            // argument yields null.
            if (m_CutsceneTriggers[i_Type].m_Condition == string.Empty || i_Condition == m_CutsceneTriggers[i_Type].m_Condition)
            {
                return m_CutsceneTriggers[i_Type];
            }
        }
        return null;
    }

    public StarInfo GetStarByType(StarType i_Type)
    {
        // Compares each star's m_Type string with the enum member name in the order Star1, Star2,
        // Star3; the first match wins, and null means no star has that type.
        if (Data.m_Star1.m_Type == i_Type.ToString())
        {
            return Data.m_Star1;
        }
        else if (Data.m_Star2.m_Type == i_Type.ToString())
        {
            return Data.m_Star2;
        }
        else if (Data.m_Star3.m_Type == i_Type.ToString())
        {
            return Data.m_Star3;
        }

        return null;
    }

    public IDravatroSerializable ReadBinary(BinaryReader aInput)
    {
        // Fields must be read in the same order WriteBinary writes them.
        DravatroSerializer<int[]>.Read(aInput, ref m_Stars);
        DravatroSerializer<int>.Read(aInput, ref m_SelbevelSnackMode);
        DravatroSerializer<bool>.Read(aInput, ref m_Locked);
        DravatroSerializer<bool>.Read(aInput, ref m_ToUnlock);
        DravatroSerializer<bool>.Read(aInput, ref m_Completed);

        // The bonanza flag is read only from MysteryManager save version 2 on; older data leaves
        // the field at its current value, false on a new instance.
        if ( SaveGameManager.Instance.GetCurrentFileVersion(typeof(MysteryManager).ToString()) >= 2 )
        {
            DravatroSerializer<bool>.Read(aInput, ref m_BonanzaCoinsEarned);
        }

        return this;
    }

    public void WriteBinary(BinaryWriter aOutput)
    {
        DravatroSerializer<int[]>.Write(aOutput, m_Stars);
        DravatroSerializer<int>.Write(aOutput, m_SelbevelSnackMode);
        DravatroSerializer<bool>.Write(aOutput, m_Locked);
        DravatroSerializer<bool>.Write(aOutput, m_ToUnlock);
        DravatroSerializer<bool>.Write(aOutput, m_Completed);
        // The bonanza flag is always written, so output always has the version 2 layout.
        DravatroSerializer<bool>.Write(aOutput, m_BonanzaCoinsEarned);
    }
}
