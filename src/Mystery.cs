/*
 * Tracks one mystery's progress: its locations, lock and solve flags, follower count, and the
 * index of the location being played, where -1 means none. LoadData loads the MysteryData asset
 * lazily from LinkedAsset, so Data and everything that reads it stay null until then. Continue and
 * ContinueAtIndex pick a location, and LaunchMinigame hands that minigame's scene to the loading
 * window; Stop clears the index. MysteryManager creates these objects, fills them through
 * ResetData or ReadBinary, and drives unlocking through Unlock, Solve and the locations' flags.
 */
using DRAVATRO.Serialization;
using System.Collections.Generic;
using System.IO;
using DRAVATRO;
using DRAVATRO.SaveGame;
using UnityEngine;

public class Mystery : IDravatroSerializable
{
    #region Private variables
    private List<Location>	m_Locations = new List<Location>();
    private bool			m_Downloaded;
    private bool			m_UpToDate = true;
    private bool			m_Locked = true;
    private bool			m_Solved;
    private int				m_AmountOfFollowers;
    /// <summary>
    /// CurrentLocation and CurrentMinigameDataWrapper need a valid index here; only
    /// CurrentMinigameData checks for -1.
    /// </summary>
    private int				m_CurrentLocationIndex = -1;
    private MysteryData		m_Data;
    private bool            m_AllBonanzaCoinsCollected;
    #endregion

    /// <summary>
    /// Raised by MysteryManager when one of this mystery's locations is flagged to unlock or forced
    /// open.
    /// </summary>
    public System.Action<Location>              OnLocation_Unlocked;
    /// <summary>
    /// WriteBinary does not write this link, so MysteryManager.LoadGame reattaches it by name after
    /// reading a save.
    /// </summary>
    public MysteryDataHolder.MysteryDataInfo    LinkedAsset;

    #region Getter & Setter
    public bool Locked
    {
        get { return m_Locked; }
    }

    public bool Solved
    {
        get { return m_Solved; }
    }

    public bool Downloaded
    {
        get { return m_Downloaded; }
    }

    public bool UpToDate
    {
        get { return m_UpToDate; }
    }

    public int AmountOfFollowers
    {
        get { return m_AmountOfFollowers; }
    }

    public bool AllBonanzaCoinsCollected
    {
        get { return m_AllBonanzaCoinsCollected; }
    }

    public MinigameData CurrentMinigameData
    {
        get
        {
            if (m_CurrentLocationIndex == -1)
            {                
                return null;
            }
            // Needs LoadData to have run, since Data is null before that.
            return Data.m_Minigames[m_CurrentLocationIndex].m_Minigame;
        }
    }

    public MinigameDataWrapper CurrentMinigameDataWrapper
    {
        get
        {
            return Data.m_Minigames[m_CurrentLocationIndex];
        }
    }

    public Location CurrentLocation { get { return m_Locations[m_CurrentLocationIndex]; } }
    public int CurrentLocationIndex { get { return m_CurrentLocationIndex; } }

    public List<Location> Locations { get { return m_Locations; } }
    
    public int EarnedStars
    {
        get
        {
            int l_Value = 0;
            // Checks STARS_PER_LEVEL slots on every location and counts the unlocked ones.
            for (int i = 0; i < m_Locations.Count; i++)
            {
                for (int j = 0; j < Location.STARS_PER_LEVEL; j++)
                {
                    if (m_Locations[i].IsStarUnlocked(j))
                    {
                        l_Value++;
                    }
                }
            }
            return l_Value;
        }
    }

    public int TotalStars
    {
        get
        {
            int l_Count = MysteryManager.Instance.GetMysteryInfo(this).m_GameCount;
            if (MysteryManager.Instance.GetMysteryInfo(this).m_IsShortMystery == true)
            {
                return l_Count * Location.STARS_PER_LEVEL;
            }
            // Short mysteries count every game. Other mysteries drop one game when they have fewer
            // than 10 and two otherwise, so 8 games give 7 games' worth of stars and 12 games give
            // 10.
            return l_Count < 10 ? (l_Count - 1) * Location.STARS_PER_LEVEL : (l_Count - 2) * Location.STARS_PER_LEVEL;
        }
    }

    public bool IsPreviewMystery
    {
        get
        {
            int l_Count = MysteryManager.Instance.GetMysteryInfo(this).m_GameCount;
            // True for mysteries with fewer than 10 games that are not short, which is the same
            // case in which TotalStars drops one game.
            return l_Count < 10 && MysteryManager.Instance.GetMysteryInfo(this).m_IsShortMystery == false;
        }
    }

    public MysteryData Data
    {
        get { return m_Data; }
    }

    #endregion

    #region Init
    public Mystery()
    {
    }

    public Mystery(MysteryDataHolder.MysteryDataInfo i_Data)
    {
        LinkedAsset = i_Data;
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Scans from the end down to index 1 and returns the first completed location. Index 0 is
    /// never tested, so 0 is returned both when only location 0 is done and when nothing is done;
    /// Continue tells these two cases apart.
    /// </summary>
    public int GetHighestLocationDone()
    {
        for (int i = m_Locations.Count-1; i > 0; i--)
        {
            if (Locations[i].m_Completed)
            {
                return i;
            }
        }
        return 0;
    }

    /// <summary>
    /// Silently ignores indexes outside the list and locked locations; otherwise it launches that
    /// location even if it is already completed.
    /// </summary>
    public void ContinueAtIndex(int i_MinigameIndex)
    {
        if (i_MinigameIndex < 0 || i_MinigameIndex >= Locations.Count)
        {
            return;
        }
        if (Locations[i_MinigameIndex].m_Locked == true)
        {
            return;
        }
        m_CurrentLocationIndex = i_MinigameIndex;
        LaunchMinigame();
    }

    /// <summary>
    /// Resumes one past the highest completed location, or at location 0 when none is completed.
    /// </summary>
    public void Continue()
    {
        // With locations 0 to 3 completed this gives 4. With none completed it gives 1, and the
        // check below moves it back to 0; with only location 0 completed it stays at 1.
        int l_MinigameIndex = GetHighestLocationDone() + 1;
        if (l_MinigameIndex == 1 && Locations.Count > 0 && !Locations[0].m_Completed)
        {
            l_MinigameIndex = 0;
        }
        // Past the last location nothing launches, and the current index is left unchanged.
        if (l_MinigameIndex >= Locations.Count)
        {
            return;
        }
        m_CurrentLocationIndex = l_MinigameIndex;
        LaunchMinigame();
    }

    public void Stop()
    {
        m_CurrentLocationIndex = -1;
    }

    public void Unlock()
    {
        m_Locked = false;

        // Skipped while Data is not loaded. The MysteryData default "None" is not empty, so it is
        // also pushed to the progression state.
        if (m_Data != null && !string.IsNullOrEmpty(m_Data.m_Villain))
        {
            ProgressionManager.Instance.VillainName = m_Data.m_Villain;
        }

        // Every call rerolls the count and replaces any followers earned before. UnityEngine's
        // integer Random.Range excludes its maximum, so the value falls between 10000 and 19998.
        m_AmountOfFollowers = Random.Range(10000, 19999);
    }

    public void Solve()
    {
        // This runs before m_Solved is set, so MysteryManager's check of the first ordered mystery
        // sees this mystery as it was before this call.
        MysteryManager.Instance.UnlockAllMysteries();

        // This branch runs only on the first solve of a short mystery, because m_Solved becomes
        // true at the end. It clears the bonanza coin flags of every ordered mystery and of each
        // of its locations, and during a bonanza event it queues the two bonanza popups.
        if (MysteryManager.Instance.GetMysteryInfo(this).m_IsShortMystery && !m_Solved)
        {            
            ProgressionManager.Instance.TalvivoMysteryCompleted = true;

            foreach (Mystery l_Mystery in MysteryManager.Instance.OrderedMysteries)
            {
                l_Mystery.m_AllBonanzaCoinsCollected = false;
                foreach (Location l_Location in l_Mystery.Locations)
                {
                    l_Location.m_BonanzaCoinsEarned = false;
                }
            }

            if (CostumeBonanzaManager.IsDuringBonanzaEvent())
            {
                WindowManager.Instance.AddWindow(WindowID.ID.BonanzaIntroPopup);
                WindowManager.Instance.AddWindow(WindowID.ID.TalvivoBonanzaCoinsAward);
            }
        }
        m_Solved = true;
    }

    public void EarnFollowers()
    {
        // Adds 999 to 9998, because the maximum is exclusive.
        m_AmountOfFollowers += Random.Range(999, 9999);
    }

    private void LaunchMinigame()
    {
        // Requires a valid current index and loaded Data; the scene comes from the minigame
        // subtype's GetSceneID override.
        LoadingWindow.m_NextScene = CurrentMinigameData.GetSceneID();
        WindowManager.Instance.AddWindow(WindowID.ID.LoadingWindow);
    }

    public void SetDownloaded()
    {
        m_Downloaded = true;
        m_UpToDate = true;
    }

    public void SetUpdateNeeded()
    {
        m_UpToDate = false;
    }

    public void SetAllBonanzaCoinsCollected()
    {
        m_AllBonanzaCoinsCollected = true;
    }

    public void LoadData()
    {
        // Loads only once; a second call, or a call without a LinkedAsset, does nothing.
        if (LinkedAsset != null && m_Data == null)
        {
            m_Data = LinkedAsset.m_ResourcesAsset.Load<MysteryData>();
            LoadLocations();
        }
    }

    /// <summary>
    /// Pairs location i with minigame entry i. Existing locations keep their saved progress and
    /// receive new Data, and missing ones are created. Locations beyond the minigame count are left
    /// untouched. Needs m_Data to be set.
    /// </summary>
    public void LoadLocations()
    {
        for (int i = 0; i < m_Data.m_Minigames.Count; i++)
        {
            if (i < Locations.Count)
            {
                m_Locations[i].Data = Data.m_Minigames[i];
            }
            else
            {
                m_Locations.Add(new Location(m_Data.m_Minigames[i]));
            }
        }
    }

    public void ResetData()
    {
        m_Locked = true;
        m_Solved = false;
        m_AmountOfFollowers = 0;
        m_Downloaded = false;
        m_UpToDate = true;

        if (m_Locations != null)
        {
            m_Locations.Clear();
        }
        else
        {
            m_Locations = new List<Location>();
        }

        // Creates one fresh location per game in LinkedAsset.m_GameCount, so LinkedAsset must be
        // set; only the first location is marked to unlock.
        for (int i = 0; i < LinkedAsset.m_GameCount; i++)
        {
            m_Locations.Add(new Location());
        }
        if (m_Locations.Count > 0)
        {
            m_Locations[0].m_ToUnlock = true;
        }
    }

    /// <summary>
    /// Reads fields in the same order WriteBinary writes them, so a change to either method must be
    /// mirrored in the other.
    /// </summary>
    public IDravatroSerializable ReadBinary(BinaryReader aInput)
    {       
        DravatroSerializerClass<List<Location>, Location>.Read(aInput, out m_Locations);
        DravatroSerializer<bool>.Read(aInput, ref m_Locked);
        DravatroSerializer<bool>.Read(aInput, ref m_Solved);
        DravatroSerializer<int>.Read(aInput, ref m_AmountOfFollowers);
        DravatroSerializer<bool>.Read(aInput, ref m_Downloaded);
        // Saves whose MysteryManager file version is below 3 lack the up-to-date flag, and those
        // below 5 lack the bonanza flag; for such saves these fields keep their current values.
        if (SaveGameManager.Instance.GetCurrentFileVersion(typeof(MysteryManager).ToString()) >= 3)
        {
            DravatroSerializer<bool>.Read(aInput, ref m_UpToDate);
        }

        if (SaveGameManager.Instance.GetCurrentFileVersion(typeof(MysteryManager).ToString()) >= 5)
        {
            DravatroSerializer<bool>.Read(aInput, ref m_AllBonanzaCoinsCollected);
        }

        return this;
    }

    public void WriteBinary(BinaryWriter aOutput)
    {
        // Writes every field unconditionally; ReadBinary skips the last two only for older save
        // versions.
        DravatroSerializerClass<List<Location>, Location>.Write(aOutput, m_Locations);
        DravatroSerializer<bool>.Write(aOutput, m_Locked);
        DravatroSerializer<bool>.Write(aOutput, m_Solved);
        DravatroSerializer<int>.Write(aOutput, m_AmountOfFollowers);
        DravatroSerializer<bool>.Write(aOutput, m_Downloaded);
        DravatroSerializer<bool>.Write(aOutput, m_UpToDate);
        DravatroSerializer<bool>.Write(aOutput, m_AllBonanzaCoinsCollected);
    }
    #endregion
}
