/*
 * Pairs a bonus type name with its sprite; CostumeManager.GetBonusData finds it.
 */
using UnityEngine;
using DRAVATRO;

namespace CostumeSystem
{
    public class CostumeBonusData : MonoBehaviour
    {
        [Enum(typeof(CostumeBonusType))]
        public string m_BonusType;

        public Sprite m_Sprite;
    }
}
