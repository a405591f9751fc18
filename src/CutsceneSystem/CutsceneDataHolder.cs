/*
 * Maps cutscene names to their data assets. Awake copies the serialized name and asset pairs into
 * a dictionary, and GetCutsceneData loads the matching CutsceneData on request.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CutsceneSystem
{
    public class CutsceneDataHolder : MonoBehaviour
    {        
        [System.Serializable]
        public class CutsceneDataInfo
        {
            public string m_Name;
            public ResourcesAsset m_ResourcesAsset;

            public CutsceneDataInfo(string i_Name, ResourcesAsset i_Asset)
            {
                m_Name = i_Name;
                m_ResourcesAsset = i_Asset;
            }
        }

        public List<CutsceneDataInfo> m_Data = new List<CutsceneDataInfo>();
        Dictionary<string, ResourcesAsset> m_Dictionary = new Dictionary<string, ResourcesAsset>();

        void Awake()
        {
            InitDictionary();
        }

        void InitDictionary()
        {
            for (int i = 0; i < m_Data.Count; i++)
            {
                // Dictionary.Add throws on a repeated or null name, so each m_Name in the list
                // must be unique and set.
                m_Dictionary.Add(m_Data[i].m_Name, m_Data[i].m_ResourcesAsset);
            }
        }

        public CutsceneData GetCutsceneData(string i_Name)
        {
            // An unknown name, or any call made before Awake has filled the dictionary, yields
            // null rather than an exception.
            if(m_Dictionary.ContainsKey(i_Name) == false)
            {
                return null;
            }
            return m_Dictionary[i_Name].Load<CutsceneData>();
        }
    }
}
