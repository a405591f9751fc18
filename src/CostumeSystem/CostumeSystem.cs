/*
 * Manages purchasable costumes and puts them on characters. A Costume wraps a resource asset,
 * loads its CostumeData from the asset's prefab in LoadData, and persists only its bought flag;
 * buying subtracts the base price from the matching ProgressionManager currency. A
 * CostumeCharacter registers with CostumeManager while enabled and keeps one slot per CostumeType.
 * Equipping finds a child named "objFashion_" plus the costume name under the fashion root and
 * activates it; unequipping deactivates it, and special costumes also swap materials or set an
 * animator flag. Disabling a character empties every slot.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using DRAVATRO;
using DRAVATRO.Serialization;
using CutsceneSystem;
using Random = UnityEngine.Random;


namespace CostumeSystem
{
    public class Costume : IDravatroSerializable
    {
        /// <summary>
        /// Null until LoadData runs; Buy and CostumeCharacter.Equip both read it, so LoadData must
        /// run first.
        /// </summary>
        public global::CostumeData Data { get; set; }
        public ResourcesAsset LinkedAsset;

        private bool m_Bought;
        public bool Bought => m_Bought;

        public Costume()
        {
        }

        public Costume(ResourcesAsset i_Data)
        {
            LinkedAsset = i_Data;
        }

        public void LoadData()
        {
            // Loads the linked asset as a GameObject and takes its CostumeData component.
            Data = LinkedAsset.Load<GameObject>().GetComponent<CostumeData>();
        }

        /// <summary>
        /// Goes through Buy, so unlocking also charges the price.
        /// </summary>
        public void Unlock()
        {
            Buy();
        }

        /// <summary>
        /// Every costume reports itself unlocked, whatever its bought flag.
        /// </summary>
        public bool IsUnlocked()
        {
            return true;
        }

        public void Buy()
        {
            m_Bought = true;

            // Only these two currencies are charged: for example, 120 snacks with a base price of
            // 50 leaves 70. Any other currency value marks the costume bought at no cost, and each
            // call to Buy charges again.
            switch (Data.m_CostumeCurrency)
            {
                case CostumeData.CostumeCurrency.SelbevelSnacks:
                    Singleton<ProgressionManager>.Instance.SelbevelSnacks -= Data.m_BasePrice;
                    break;
                case CostumeData.CostumeCurrency.BonanzaCoins:
                    Singleton<ProgressionManager>.Instance.BonanzaCoins -= Data.m_BasePrice;
                    break;
            }
        }

        public void SetNotBought()
        {
            m_Bought = false;
        }

        /// <summary>
        /// Only the bought flag is read and written; Data and LinkedAsset are not part of the save.
        /// Returns this same instance.
        /// </summary>
        public IDravatroSerializable ReadBinary(BinaryReader aInput)
        {
            DravatroSerializer<bool>.Read(aInput, ref m_Bought);
            return this;
        }

        public void WriteBinary(BinaryWriter aOutput)
        {
            DravatroSerializer<bool>.Write(aOutput, m_Bought);
        }
    }


    public class CostumeCharacter : MonoBehaviour
    {
        [SerializeField] private Transform m_Root;
        [SerializeField] private Transform m_FashionRoot;
        [SerializeField] private Animator m_Animator;

        [SerializeField] private CutsceneSystem.CutsceneCharacter.VOInfo m_EquipVO;

        // Batman suit hack
        [Header("Batman costume")]
        [SerializeField] private SkinnedMeshRenderer m_SkinnedMeshRenderer;
        [SerializeField] private List<Material> m_RegularMaterials;
        [SerializeField] private List<Material> m_BatmanMaterials;

        public Animator Animator => m_Animator;
        public GameObject Root => m_Root.gameObject;
        public GameObject FashionRoot => m_FashionRoot.gameObject;

        /// <summary>
        /// Holds one entry per CostumeType, filled with null in Awake, containing the equipped data
        /// or null.
        /// </summary>
        private Dictionary<CostumeType, CostumeData> m_Equipment = new Dictionary<CostumeType, CostumeData>();

        [HideInInspector] public string CharacterName = String.Empty;
        public Action<CostumeCharacter> OnCharacter_Registered;
        public Action<CostumeCharacter> OnUnequip;

        private void Awake()
        {
            // Initialize equipment
            string[] enumNames = Enum.GetNames(typeof(CostumeType));
            // Adding every enum value up front means indexing by any CostumeType later always
            // finds a key.
            foreach (string typeName in enumNames)
            {
                CostumeType type = (CostumeType)Enum.Parse(typeof(CostumeType), typeName);
                m_Equipment.Add(type, null);
            }
        }

        private void OnEnable()
        {
            // Strips the instantiation suffix before registering, so "Scout(Clone)" becomes
            // "Scout".
            CharacterName = name.Replace("(Clone)", String.Empty);
            Singleton<CostumeManager>.Instance.AddCharacter(this);
            OnCharacter_Registered?.Invoke(this);
        }

        private void OnDisable()
        {
            // Unregistering is skipped when no CostumeManager exists.
            if (Singleton<CostumeManager>.Exists())
            {
                Singleton<CostumeManager>.Instance.RemoveCharacter(this);
            }
            string[] enumNames = Enum.GetNames(typeof(CostumeType));
            // Unequips every slot, including empty ones, so OnUnequip fires once for each
            // CostumeType.
            for (int i = 0; i < enumNames.Length; ++i)
            {
                CostumeType type = (CostumeType)Enum.Parse(typeof(CostumeType), enumNames[i]);
                Unequip(type);
            }
        }

        public void AddOnRegisteredCallback(Action<CostumeCharacter> i_Callback)
        {
            // Runs the callback at once for a character that is already enabled, then subscribes
            // it so it also runs on each later OnEnable.
            if (enabled)
            {
                i_Callback(this);
            }
            OnCharacter_Registered += i_Callback;
        }

        public Transform GetCostumeBone(CostumeData i_Data)
        {
            return GetBone("objFashion_" + i_Data.m_CostumeName, m_FashionRoot);
        }

        public CostumeData Equip(CostumeType i_Type, Costume i_Costume)
        {
            // Returns null and leaves the slot unchanged when the same data is already equipped or
            // no matching child exists under the fashion root; otherwise it stores the data in the
            // slot and returns it.
            if (m_Equipment[i_Type] != i_Costume.Data)
            {
                CostumeData data = null;
                Transform t = GetBone("objFashion_" + i_Costume.Data.m_CostumeName, m_FashionRoot);
                if (t != null)
                {
                    data = m_Equipment[i_Type] = i_Costume.Data;
                    t.gameObject.SetActive(true);
                    // Usual CostumeWindow cutscenes are unskippable, and if we use the skippable version, the right dialog is not used. So use different VO.
                    if (m_EquipVO != null && Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.CostumeWindow) != null)
                    {
                        Singleton<VOManager>.Instance.Play(m_EquipVO.VO, VOManager.PlayMode.Interrupt);
                    }

                    // Hack for Batman suit : change materials on the regular bat suit when equipped.
                    if (i_Costume.Data.m_CharacterExclusive)
                    {
                        EnableBatmanMaterials(true);
                    }
                    // Another hack for IMG costumes : activate an IMG animation state on animator
                    else if(i_Type == CostumeType.All)
                    {
                        m_Animator.SetBool("Talvivo", true);
                    }
                }

                if (data != null)
                {
                    return data;
                }
            }
            return null;
        }

        public void Unequip(CostumeType i_Type)
        {
            // For an empty slot nothing is deactivated, but the slot is still set to null and
            // OnUnequip still fires.
            if (m_Equipment[i_Type] != null)
            {
                Transform t = GetBone("objFashion_" + m_Equipment[i_Type].m_CostumeName, m_FashionRoot);
                if (t != null)
                {
                    t.gameObject.SetActive(false);
                }
                else
                {
                    // In the WallE costume character specific case 
                    Destroy(m_Equipment[i_Type].gameObject);
                }

                // Hack for Batman suit : change materials back to regular bat suit when unequipped.
                if (m_Equipment[i_Type].m_CharacterExclusive)
                {
                    EnableBatmanMaterials(false);
                }
                // Another hack for IMG costumes : deactivate the IMG animation state on animator
                else if(i_Type == CostumeType.All)
                {
                    m_Animator.SetBool("Talvivo", false);
                }
            }

            m_Equipment[i_Type] = null;
            OnUnequip?.Invoke(this);
        }

        public List<CostumeData> GetEquipmentList()
        {
            List<CostumeData> ReturnData = new List<CostumeData>();
            // Collects the non-null slots in dictionary order, so a character with nothing
            // equipped yields an empty list.
            foreach (KeyValuePair<CostumeType, CostumeData> kvp in m_Equipment)
            {
                if (kvp.Value != null)
                {
                    ReturnData.Add(kvp.Value);
                }
            }

            return ReturnData;
        }

        /// <summary>
        /// "Dirty hack" to change materials on the regular bat suit when equipped.
        /// </summary>
        public void EnableBatmanMaterials(bool i_Enable)
        {
            if (m_SkinnedMeshRenderer == null) return; // Needed for some guest characters

            // Renderer.materials returns a copy of the array, so entries are replaced in the copy
            // and the whole array is assigned back. Both lists need at least as many entries as
            // the renderer has materials.
            Material[] tmpMaterials = m_SkinnedMeshRenderer.materials;
            for (int i = 0; i < m_SkinnedMeshRenderer.materials.Length; i++)
            {
                tmpMaterials[i] = i_Enable ? m_BatmanMaterials[i] : m_RegularMaterials[i];
            }
            m_SkinnedMeshRenderer.materials = tmpMaterials;
        }

        private Transform GetBone(string i_BoneName, Transform i_ParentBone)
        {
            // Depth-first search that checks a node before its children and returns the first
            // match in that order, or null when nothing matches.
            if (i_BoneName == i_ParentBone.name)
                return i_ParentBone;

            for (int i = 0; i < i_ParentBone.childCount; i++)
            {
                Transform t = GetBone(i_BoneName, i_ParentBone.GetChild(i));
                if (t != null)
                {
                    return t;
                }
            }

            return null;
        }
    }
}
