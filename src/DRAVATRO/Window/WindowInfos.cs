/*
 * Maps window IDs to resource assets through two parallel serialized lists: GetWindow finds the
 * ID's index and calls Load on the asset at that index, or returns null when the ID is absent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DRAVATRO.Window
{
    // ScriptableObject containing all resources required for window system.
    public class WindowInfos : ScriptableObject
    {
        [SerializeField]
        private List<WindowID.ID> m_Ids;
        /// <summary>
        /// Must stay index-aligned with m_Ids.
        /// </summary>
        [SerializeField]
        private List<ResourcesAsset> m_Assets;
		
        public Object GetWindow(WindowID.ID iId)
        {
            // With duplicate IDs, only the first match is used.
            int _index = m_Ids.IndexOf(iId);
            if(_index != -1)
            {
                return m_Assets[_index].Load();
            }
            return null;
        }
    }
}
