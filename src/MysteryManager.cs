/*
 * Owns every Mystery, keyed by the name of its MysteryDataHolder entry, plus the subset ordered by
 * asset index that gameplay walks through. Awake instantiates the holder prefab. Start registers
 * LoadGame, SaveGame and ResetData with SaveGameManager; either ResetData or LoadGame then builds
 * the dictionary, rebuilds the ordered list and sets m_Loaded, and until then CurrentMystery is
 * null. OnMinigameSuccess records a finished location, and CheckForMysteryUnlock then opens the
 * next location or the next ordered mystery. Members that index OrderedMysteries[0] expect at
 * least one ordered mystery.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using DRAVATRO;
using DRAVATRO.SaveGame;
using DRAVATRO.Serialization;

public class MysteryManager : Singleton<MysteryManager>
{
    [SerializeField]
    private MysteryDataHolder   m_MysteryDataPrefab;

    [SerializeField]
    bool m_EnableBuyDvdPopupOnLastMystery;

    private MysteryDataHolder   m_MysteryDataHolder;

    /// <summary>
    /// Holds every mystery, including those left out of m_MysteriesOrdered; StarsEarned and
    /// SaveGame cover all of them.
    /// </summary>
    private Dictionary<string, Mystery>   m_Mysteries;

    private bool                        m_Loaded = false;
    private Mystery                     m_CurrentMystery;

    public System.Action<Mystery> OnMysteryUnlocked;

    /// <summary>
    /// Contains only mysteries with a linked asset, a non-negative index and the include flag,
    /// sorted by that index.
    /// </summary>
    private List<Mystery> m_MysteriesOrdered = new List<Mystery>();

    #region Getter & Setter

    public Mystery CurrentMystery
    {
        get { return IsInitialized() ? m_CurrentMystery : null; }
    }

    public List<Mystery> OrderedMysteries
    {
        get { return m_MysteriesOrdered; }
    }

    public int CurrentMysteryIndex
    {
        // Returns -1 when there is no current mystery or it is not in the ordered list.
        get { return m_MysteriesOrdered.IndexOf(CurrentMystery); }
    }

    public bool IsInLastMystery
    {
        // With no current mystery, this is true only when the ordered list is empty.
        get { return CurrentMysteryIndex == m_MysteriesOrdered.Count - 1; }
    }

    public bool EnableBuyDvdPopupOnLastMystery
    {
        get { return m_EnableBuyDvdPopupOnLastMystery; }
    }

    /// <summary>
    /// Returns -1 when no mystery is named "Talvivo" or that mystery is left out of the ordered
    /// list.
    /// </summary>
    public int TalvivoIndex
    {
        get { return GetMysteryOrder("Talvivo"); }
    }

    public static bool IsPlayingMinigame
    {
        // Reading CurrentMinigameData needs the selected mystery's Data to be loaded once a
        // location index is set.
        get { return MysteryManager.Exists() && MysteryManager.Instance.CurrentMystery != null && MysteryManager.Instance.CurrentMystery.CurrentMinigameData != null; }
    }

    public int StarsEarned
    {
        get
        {
            int l_Value = 0;
            foreach(Mystery l_Mystery in m_Mysteries.Values)
            {
                foreach (Location l_Location in l_Mystery.Locations)
                {
                    for (int i = 0; i < Location.STARS_PER_LEVEL; i++)
                    {
                        if (l_Location.IsStarUnlocked(i))
                        {
                            l_Value++;
                        }
                    }
                }
            }
            
            return l_Value;
        }
    }

    #endregion

    #region Init
    public override void Awake()
    {
        base.Awake();        
        // Instantiating the active holder runs its Awake at this point, so its name dictionary
        // exists before ResetData or LoadGame reads m_Data.
        m_MysteryDataHolder = Instantiate(m_MysteryDataPrefab, transform);
    }

    void Start()
    {
        // The key is this type's name, the same key Mystery.ReadBinary uses to look up the save
        // file version.
        SaveGameManager.Instance.Register(this.GetType().ToString(), LoadGame, SaveGame, ResetData);
    }
    #endregion

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    #region Public methods
    public void SelectMystery(string i_MysteryKey)
    {
        // Throws KeyNotFoundException for an unknown key.
        m_CurrentMystery = m_Mysteries[i_MysteryKey];
    }

    public void StopCurrentMystery()
    {
        // Requires a current mystery; its location index is cleared before it is dropped.
        m_CurrentMystery.Stop();
        m_CurrentMystery = null;
    }

    public bool IsInitialized()
    {
        return m_Loaded;
    }

    public void UnlockAllMysteriesAndLevels()
    {
        // Unlocks every ordered mystery and forces each of its locations open and completed,
        // raising the location event per location and the mystery event per mystery; stars are
        // left unchanged.
        for (int i = 0; i < m_MysteriesOrdered.Count; i++)
        {
            m_MysteriesOrdered[i].Unlock();

            for (int j = 0; j < m_MysteriesOrdered[i].Locations.Count; j++)
            {
                Location l_Location = m_MysteriesOrdered[i].Locations[j];
                l_Location.m_ToUnlock = false;

                l_Location.m_Locked = false;
                l_Location.m_Completed = true;

                if (m_MysteriesOrdered[i].OnLocation_Unlocked != null)
                {
                    m_MysteriesOrdered[i].OnLocation_Unlocked(l_Location);
                }
            }
            if (OnMysteryUnlocked != null)
            {
                OnMysteryUnlocked(m_MysteriesOrdered[i]);
            }
        }
    }

    public void OnMinigameSuccess()
    {
        if (MysteryManager.Instance.CurrentMystery != null)
        {
            // Followers are earned only the first time a location is completed; replays just set
            // the flag again.
            if (CurrentMystery.CurrentLocation.m_Completed == false)
            {
                CurrentMystery.EarnFollowers();
            }
            CurrentMystery.CurrentLocation.m_Completed = true;

            // Outside a bonanza event the coin flag is left as it was.
            if(CostumeBonanzaManager.IsDuringBonanzaEvent())
            {
                CurrentMystery.CurrentLocation.m_BonanzaCoinsEarned = true;
            }

            CheckForMysteryUnlock();
        }
    }

    public void CheckForMysteryUnlock()
    {
        if (CurrentMystery == null)
        {
            return;
        }
        // For example, with five locations and current index 2, location 3 is flagged if it is
        // locked. At index 4 the sum is 5, so the next ordered mystery is unlocked instead.
        int l_Index = CurrentMystery.CurrentLocationIndex + 1;
        if (l_Index < CurrentMystery.Locations.Count)
        {
            Location l_Location = CurrentMystery.Locations[l_Index];
            if (l_Location != null && l_Location.m_Locked)
            {
                // This only flags the location to unlock; m_Locked stays true here.
                l_Location.m_ToUnlock = true;
                if (CurrentMystery.OnLocation_Unlocked != null)
                {
                    CurrentMystery.OnLocation_Unlocked(l_Location);
                }
            }
        }
        else
        {
            int l_MysteryIndex = CurrentMysteryIndex + 1;
            // Does nothing after the last ordered mystery or when the next one is already
            // unlocked.
            if (l_MysteryIndex < m_MysteriesOrdered.Count && m_MysteriesOrdered[l_MysteryIndex].Locked)
            {
                m_MysteriesOrdered[l_MysteryIndex].Unlock();
                if (OnMysteryUnlocked != null)
                {
                    OnMysteryUnlocked(m_MysteriesOrdered[l_MysteryIndex]);
                }
            }
        }
    }

    public void UnlockAllMysteries()
    {
        // Does nothing until the first ordered mystery is solved. After that, each call runs
        // Unlock on every ordered mystery, which rerolls their follower counts.
        if (OrderedMysteries[0].Solved == false)
        {
            return;
        }
        foreach (Mystery l_Mystery in OrderedMysteries)
        {
            l_Mystery.Unlock();
        }        
    }

    /// <summary>
    /// Returns the last index of the leading run of unlocked ordered mysteries. Unlocked, unlocked,
    /// locked gives 1; a locked first mystery gives -1; and no locked mystery gives Count - 1.
    /// </summary>
    public int GetLastIncompleteMysteryIndex()
    {
        int l_MysteryIndex = -1;
        for (int i = 0; i < m_MysteriesOrdered.Count; i++)
        {
            if (m_MysteriesOrdered[i].Locked == true)
            {
                return l_MysteryIndex;
            }
            l_MysteryIndex++;
        }
        return l_MysteryIndex;
    }

    /// <summary>
    /// Returns -1 when the name is unknown or the mystery is not in the ordered list.
    /// </summary>
    public int GetMysteryOrder(string i_MysteryName)
    {
        int l_Result = -1;
        if (m_Mysteries.ContainsKey(i_MysteryName))
        {
            int l_Index = m_MysteriesOrdered.IndexOf(m_Mysteries[i_MysteryName]);
            if (l_Index != -1)
            {
                l_Result = l_Index;
            }
        }

        return l_Result;
    }

    public MysteryDataHolder.MysteryDataInfo GetMysteryInfo(Mystery i_Mystery)
    {
        // Searches the holder list by name, returns null when no entry matches, and needs the
        // mystery to have a LinkedAsset.
        return m_MysteryDataHolder.GetMysteryDataInfo(i_Mystery.LinkedAsset.m_Name);
    }

    public BaseWindow CheckForMysteriesUnlockPopup()
    {
        // Shows the unlock popup at most once, recorded in the progression flag, and only after
        // the first ordered mystery is solved; otherwise it returns null.
        if(ProgressionManager.Instance.MysteriesUnlockedPopup || !OrderedMysteries[0].Solved)
        {
            return null;
        }

        WindowManager.Instance.AddWindow(WindowID.ID.UnlockMysteriesPopup);
        ProgressionManager.Instance.MysteriesUnlockedPopup = true;

        return WindowManager.Instance.GetWindow(WindowID.ID.UnlockMysteriesPopup);
    }

    void CreateOrderedMysteriesList()
    {
        m_MysteriesOrdered.Clear();

        foreach (Mystery l_Mystery in m_Mysteries.Values)
        {
            // Mysteries that fail these checks stay in the dictionary and in saves but are skipped
            // by ordered progression.
            if (l_Mystery.LinkedAsset != null 
                && l_Mystery.LinkedAsset.m_Index >= 0 
                && l_Mystery.LinkedAsset.m_IncludeInBuild)
            {
                m_MysteriesOrdered.Add(l_Mystery);
            }
        }

        m_MysteriesOrdered.Sort(SortMysteries);
    }

    private int SortMysteries(Mystery a, Mystery b)
    {
        return a.LinkedAsset.m_Index.CompareTo(b.LinkedAsset.m_Index);
    }

    private void AddMystery(MysteryDataHolder.MysteryDataInfo i_DataInfo)
    {       
        // Null entries are skipped; a name already in the dictionary makes Add throw.
        if(i_DataInfo != null)
        {
            Mystery l_Mystery = new Mystery(i_DataInfo);
            m_Mysteries.Add(i_DataInfo.m_Name, l_Mystery);

            // Gives the new mystery its locked state and one location per game.
            l_Mystery.ResetData();
        }
    }

    public void ResetData()
    {
        // Replaces all progress with fresh mysteries, of which only the first ordered one ends up
        // unlocked.
        m_Mysteries = new Dictionary<string, Mystery>();

        for (int i = 0; i < m_MysteryDataHolder.m_Data.Count; i++)
        {
            AddMystery(m_MysteryDataHolder.m_Data[i]);
        }

        CreateOrderedMysteriesList();

        if (m_MysteriesOrdered.Count > 0)
        {
            m_MysteriesOrdered[0].Unlock();
        }

        m_Loaded = true;
    }

    public void SaveGame(BinaryWriter ao_OutputStream)
    {
        DravatroSerializerClass<Dictionary<string, Mystery>, string, Mystery>.Write(ao_OutputStream, m_Mysteries);
    }

    public void LoadGame(BinaryReader ao_InputStream)
    {       
        // LinkedAsset is not part of the saved data, so the loop below relinks each loaded mystery
        // by name.
        DravatroSerializerClass< Dictionary<string, Mystery>, string, Mystery>.Read(ao_InputStream, out m_Mysteries);

        for (int i = 0; i < m_MysteryDataHolder.m_Data.Count; i++)
        {
            if(m_Mysteries.ContainsKey(m_MysteryDataHolder.m_Data[i].m_Name))
            {
                m_Mysteries[m_MysteryDataHolder.m_Data[i].m_Name].LinkedAsset = m_MysteryDataHolder.m_Data[i];
            }
            else
            {
                // Holder entries missing from the save get fresh state. Saved mysteries without a
                // holder entry keep a null LinkedAsset and drop out of the ordered list.
                AddMystery(m_MysteryDataHolder.m_Data[i]);
            }
        }

        // Unlike ResetData, this unlocks no mystery; lock states come from the save.
        CreateOrderedMysteriesList();
        
        m_Loaded = true;
    }
    #endregion

}
