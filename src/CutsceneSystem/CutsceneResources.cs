/*
 * Holds the shared assets that cutscene events draw on: the speech bubble, the swipe finger
 * prefab, and lists of character, emoji and item assets. Awake indexes each list by the asset's
 * object name. The getters then resolve a name to a loaded prefab component or to emoji settings.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CutsceneSystem
{
    public class CutsceneResources : MonoBehaviour
    {
        [SerializeField]
        private CutsceneBubble m_SpeakBubble;

        public CutsceneBubble SpeakBubble
        {
            get
            {
                return m_SpeakBubble;
            }
        }

        [SerializeField]
        private GameObject m_SwipeFinger;

        public GameObject SwipeFinger
        {
            get
            {
                return m_SwipeFinger;
            }
        }

        [SerializeField]
        ResourcesAsset[] m_CharactersInfo;

        public ResourcesAsset[] CharactersResourcesAssets {
            get {
                return m_CharactersInfo;
            }
        }


        Dictionary<string, ResourcesAsset> m_Characters = new Dictionary<string, ResourcesAsset>();

        [System.Serializable]
        public class EmojisDataInfo
        {
            public ResourcesAsset m_Sprite;
            public float m_MinDelay = 0.3f;
            public float m_MaxDelay = 0.8f;
        }

        [SerializeField]
        EmojisDataInfo[] m_EmojisInfo;

        Dictionary<string, EmojisDataInfo> m_Emojis = new Dictionary<string, EmojisDataInfo>();

        [SerializeField]
        ResourcesAsset[] m_ItemsInfo;

        Dictionary<string, ResourcesAsset> m_Items = new Dictionary<string, ResourcesAsset>();

        void Awake()
        {
            //Add char data
            for (int i=0; i<m_CharactersInfo.Length; ++i)
            {
                // Keys are the assets' object names, so two entries with the same name make Add
                // throw and stop the rest of Awake.
                m_Characters.Add(m_CharactersInfo[i].GetObjectName(), m_CharactersInfo[i]);
            }

            //Add emoji data
            for (int i=0; i<m_EmojisInfo.Length; ++i)
            {
                // Emoji entries are keyed by their sprite's object name, so each entry needs a
                // sprite assigned.
                m_Emojis.Add(m_EmojisInfo[i].m_Sprite.GetObjectName(), m_EmojisInfo[i]);
            }

            //Add item data
            for(int i=0; i<m_ItemsInfo.Length; ++i) {
                m_Items.Add(m_ItemsInfo[i].GetObjectName(), m_ItemsInfo[i]);
            }
        }

        public CutsceneCharacter GetCharacter(string i_Name)
        {
            // Both checks guard the load: an unknown or non-loadable name returns null instead.
            if(m_Characters.ContainsKey(i_Name) && m_Characters[i_Name].Loadable) {
                GameObject prefab = m_Characters[i_Name].Load<GameObject>();
                // Returns the component on the loaded prefab itself; callers such as ShowItemEvent
                // instantiate a copy.
                return prefab.GetComponent<CutsceneCharacter>();
            }
            return null;
        }

        public EmojisDataInfo GetEmojis(string i_Name)
        {
            if(m_Emojis.ContainsKey(i_Name))
            {
                return m_Emojis[i_Name];
            }
            return null;
        }

        public CutsceneItem GetItem(string i_Name) {
            
            // Unlike GetCharacter there is no lookup check, so an unknown name throws
            // KeyNotFoundException.
            GameObject prefab = m_Items[i_Name].Load<GameObject>();
            return prefab.GetComponent<CutsceneItem>();
        }
    }
}
