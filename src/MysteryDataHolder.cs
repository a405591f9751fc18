/*
 * Prefab component that lists one MysteryDataInfo per mystery and resolves names either to those
 * entries or to loaded MysteryData assets. Awake fills a name-to-asset dictionary, which
 * GetMysteryData uses, while GetMysteryDataInfo searches the list directly and returns the first
 * match or null.
 */
using UnityEngine;
using System.Collections.Generic;
using DRAVATRO;

public class MysteryDataHolder : MonoBehaviour
{
    [System.Serializable]
    public class MysteryDataInfo
    {
        public string               m_Name;
        public ResourcesAsset       m_ResourcesAsset;
        public bool                 m_IncludeInBuild;  
        public int                  m_Index = -1;
        public WindowID.ID          m_SelectorID;
        public int                  m_GameCount;
        public bool                 m_IsShortMystery;
        public string               m_Bundle                = string.Empty;

        /// <summary>
        /// Leaves m_IsShortMystery at false.
        /// </summary>
        public MysteryDataInfo(string i_Name, ResourcesAsset i_Asset, bool i_IncludeInBuild, int i_Index, WindowID.ID i_SelectorID, int i_GameCount, string i_Bundle)
        {
            m_Name = i_Name;
            m_ResourcesAsset = i_Asset;
            m_IncludeInBuild = i_IncludeInBuild;
            m_Index = i_Index;
            m_SelectorID = i_SelectorID;
            m_GameCount = i_GameCount;
            m_Bundle = i_Bundle;
        }
    }

    public List<MysteryDataInfo> m_Data = new List<MysteryDataInfo>();

    Dictionary<string, ResourcesAsset> m_Dictionary = new Dictionary<string, ResourcesAsset>();

    void Awake()
    {
        InitDictionary();
    }

    public MysteryDataInfo GetMysteryDataInfo(string i_MysteryName)
    {
        foreach(MysteryDataInfo l_Data in m_Data)
        {
            if(l_Data.m_Name == i_MysteryName)
            {
                return l_Data;
            }
        }

        return null;
    }

    public MysteryData GetMysteryData(string i_Name)
    {
        if(!m_Dictionary.ContainsKey(i_Name))
        {
            return null;
        }

        // Loads through the stored ResourcesAsset on every call; unknown names return null.
        return m_Dictionary[i_Name].Load<MysteryData>();
    }

    void InitDictionary()
    {
        for(int i = 0; i < m_Data.Count; ++i)
        {
            // Dictionary.Add throws on a duplicate name, so every m_Name must be unique.
            m_Dictionary.Add(m_Data[i].m_Name, m_Data[i].m_ResourcesAsset);
        }
    }
}
