/*
 * Stores hidden object data for each level in a serializable dictionary keyed by level name, which
 * is hidden from the inspector. Each entry holds the level name plus lists of path strings for
 * hidden objects and batteries.
 */
using UnityEngine;
using System.Collections.Generic;

public class HiddenObjectLevelDataHolder : MonoBehaviour
{
    [System.Serializable]
    public class LevelDataDictionary : SerializableDictionary<string, HiddenObjectLevelData> { }

    [System.Serializable]
    public class HiddenObjectLevelData
    {
        public string m_LevelName = string.Empty;

        public List<string> m_HiddenObjectsPaths = new List<string>();
        public List<string> m_BatteryPaths = new List<string>();
    }

    [HideInInspector]
    public LevelDataDictionary m_HiddenObjectLevelDatas = new LevelDataDictionary();

    public List<string> LevelNames
    {
        // Builds a fresh list from the dictionary keys on each read, so callers can change it
        // without touching the stored data; it is empty when no levels exist.
        get
        {
            List<string> levelNames = new List<string>();
            foreach (string name in m_HiddenObjectLevelDatas.Keys)
            {
                levelNames.Add(name);
            }

            return levelNames;
        }
    }

    public void ShowLevelNames()
    {
        string levelNames = "Level names : \n";
        List<string> names = LevelNames;
        for (int i = 0; i < names.Count; ++i)
        {
            levelNames += names[i] + ", ";
        }
    }
}
