/*
 * Prefab-held list of the costume assets that CostumeManager builds its catalog from.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CostumeSystem
{
    public class CostumeDataHolder : MonoBehaviour
    {
        public List<ResourcesAsset> m_CostumeDataInfos = new List<ResourcesAsset>();
    }
}
