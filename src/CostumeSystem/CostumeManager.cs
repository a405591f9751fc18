/*
 * Singleton that owns the costume catalog, each character's equipped slots and the live characters
 * that show them. Awake clones the data holder, and Start fills m_Costumes from it, keyed by each
 * asset's object name, then registers with the save system. LoadGame later replaces both
 * dictionaries, relinks catalog entries to current assets and raises OnSaveLoaded, which runs
 * LoadData. Equip and the Unequip overloads change m_Equipments and the matching CostumeCharacter
 * together, so saved slots and what is displayed stay in step.
 */
using System;
using System.Collections.Generic;
using System.IO;

using UnityEngine;

using DRAVATRO;
using DRAVATRO.Serialization;

namespace CostumeSystem
{
    public class CostumeManager : Singleton<CostumeManager>
    {
        [SerializeField]
        private CostumeDataHolder m_DataPrefab = null;
        [SerializeField]
        private CostumeBonusData[] m_BonusData = null;

        /// <summary>
        /// Runtime clone of m_DataPrefab. Its asset list decides which costumes exist, and most
        /// methods index m_Costumes by those assets' object names.
        /// </summary>
        private CostumeDataHolder m_Data;
        private Dictionary<string, Costume> m_Costumes = new Dictionary<string, Costume>();
        /// <summary>
        /// Keyed by character name, with each CostumeInfo mapping slot values to costume names.
        /// Entries come from AddCharacter or from a loaded save, and SaveGame stores this map.
        /// </summary>
        private Dictionary<string, CostumeInfo> m_Equipments = new Dictionary<string, CostumeInfo>();
        private Dictionary<string, CostumeCharacter> m_RegisteredCharacters = new Dictionary<string, CostumeCharacter>();

        public Action OnSaveLoaded;

        /// <summary>
        /// Chooses how GetBonusValue combines matching bonuses.
        /// </summary>
        public enum BonusOperation
        {
            Additive,
            Multiplicative
        }

        /// <summary>
        /// base.Awake runs first, then the holder is cloned under this object. Start's
        /// InitDictionary needs m_Data, so the clone must exist before Start.
        /// </summary>
        public override void Awake()
        {
            base.Awake();

            m_Data = Instantiate(m_DataPrefab, transform);
        }

        private void Start()
        {
            InitDictionary();
            AssetbundleManager.Instance.RegisterOnBundleLoaded(OnBundleLoaded);
            OnSaveLoaded += OnSave_Loaded;
            // Registers under the class's full type name with load, save and reset callbacks.
            SaveGameManager.Instance.Register(GetType().ToString(), LoadGame, SaveGame, ResetData);
        }

        public override void OnDestroy()
        {

        }

        /// <summary>
        /// Asks each catalog Costume to load its data. The indexer throws if an asset has no
        /// catalog entry, and both InitDictionary and LoadGame add one for every asset.
        /// </summary>
        public void LoadData()
        {
            for (int i = 0; i < m_Data.m_CostumeDataInfos.Count; ++i)
            {
                m_Costumes[m_Data.m_CostumeDataInfos[i].GetObjectName()].LoadData();
            }
        }

        public Costume GetCostume(string i_CostumeName)
        {
            if (m_Costumes.ContainsKey(i_CostumeName))
            {
                return m_Costumes[i_CostumeName];
            }

            return null;
        }

        /// <summary>
        /// Linear search by enum name that returns the first match, or null when none matches.
        /// </summary>
        public CostumeBonusData GetBonusData(CostumeBonusType i_Type)
        {
            for (int i = 0; i < m_BonusData.Length; ++i)
            {
                if (m_BonusData[i].m_BonusType == i_Type.ToString())
                {
                    return m_BonusData[i];
                }
            }

            return null;
        }

        public CostumeCharacter GetCharacterByName(string i_Name)
        {
            if (m_RegisteredCharacters.ContainsKey(i_Name))
            {
                return m_RegisteredCharacters[i_Name];
            }

            return null;
        }

        /// <summary>
        /// Walks the catalog in holder order and returns the data of costumes whose Bought flag is
        /// set.
        /// </summary>
        public List<CostumeData> GetUnlockedCostumes()
        {
            List<CostumeData> unlockedCostumes = new List<CostumeData>();

            for (int i = 0; i < m_Data.m_CostumeDataInfos.Count; ++i)
            {
                if (m_Costumes[m_Data.m_CostumeDataInfos[i].GetObjectName()].Bought)
                {
                    unlockedCostumes.Add(m_Costumes[m_Data.m_CostumeDataInfos[i].GetObjectName()].Data);
                }
            }

            return unlockedCostumes;
        }

        public List<Costume> GetAllCostumes()
        {
            List<Costume> allCostumes = new List<Costume>();

            foreach (Costume costume in m_Costumes.Values)
            {
                allCostumes.Add(costume);
            }

            return allCostumes;
        }

        /// <summary>
        /// Registers the character under its name, replacing any earlier one, and creates an empty
        /// CostumeInfo the first time. It then re-applies the saved slots to the live character.
        /// Slots whose name is empty or not in the catalog are skipped. The pairs are copied to a
        /// list first so slots can be written while walking them.
        /// </summary>
        public void AddCharacter(CostumeCharacter i_Character)
        {
            m_RegisteredCharacters[i_Character.CharacterName] = i_Character;

            if (!m_Equipments.ContainsKey(i_Character.CharacterName))
            {
                m_Equipments.Add(i_Character.CharacterName, new CostumeInfo());
            }

            List<KeyValuePair<int, string>> toEquip = new List<KeyValuePair<int, string>>();

            foreach (KeyValuePair<int, string> equipment in m_Equipments[i_Character.CharacterName].m_Costumes)
            {
                toEquip.Add(equipment);
            }

            for (int i = 0; i < toEquip.Count; ++i)
            {
                if (m_Costumes.ContainsKey(toEquip[i].Value))
                {
                    m_Equipments[i_Character.CharacterName].m_Costumes[toEquip[i].Key] = toEquip[i].Value;
                    m_RegisteredCharacters[i_Character.CharacterName].Equip((CostumeType)toEquip[i].Key, m_Costumes[toEquip[i].Value]);
                }
            }

            // Runs after the saved slots are applied, so a duck saved in SelbevelDoo's body slot
            // is moved to the accessory slot.
            ReplaceRubberDuckBuoy();
        }

        public void RemoveCharacter(CostumeCharacter i_Character)
        {

        }

        /// <summary>
        /// There are three outcomes. A different costume clears the All slot and the current
        /// costume of i_Type, records the new name and returns the character's Equip result. The
        /// costume already in the slot, or null, only empties the slot and returns null. For
        /// example, if a slot holds A, equipping A empties it and equipping B swaps A for B. Both
        /// dictionaries need an entry for i_CharacterName, or the lookups throw.
        /// </summary>
        public CostumeData Equip(string i_CharacterName, CostumeType i_Type, Costume i_Costume)
        {
            if (i_Costume != null)
            {
                string toRemove = m_Equipments[i_CharacterName].m_Costumes[(int)i_Type];

                if (toRemove != i_Costume.Data.m_CostumeName)
                {
                    // Unequip default.
                    Unequip(i_CharacterName, CostumeType.All);

                    if (toRemove != string.Empty)
                    {
                        Unequip(i_CharacterName, i_Type);                        
                    }

                    // An All costume replaces everything the character wears, and each worn
                    // costume is removed from every character wearing it through Unequip(Costume).
                    if (i_Type == CostumeType.All)
                    {
                        UnequipAll(i_CharacterName);
                    }

                    m_Equipments[i_CharacterName].m_Costumes[(int)i_Type] = i_Costume.Data.m_CostumeName;
                    
                    return m_RegisteredCharacters[i_CharacterName].Equip(i_Type, i_Costume);
                }
                else
                {
                    Unequip(i_CharacterName, i_Type);
                }
            }
            else
            {
                Unequip(i_CharacterName, i_Type);
            }

            return null;
        }

        /// <summary>
        /// Does nothing when the slot is missing or already empty, which lets Equip call it without
        /// checking first.
        /// </summary>
        private void Unequip(string i_CharacterName, CostumeType i_Type)
        {
            if (m_Equipments[i_CharacterName].m_Costumes.ContainsKey((int)i_Type) && m_Equipments[i_CharacterName].m_Costumes[(int)i_Type] != string.Empty)
            {
                m_Equipments[i_CharacterName].m_Costumes[(int)i_Type] = string.Empty;
                m_RegisteredCharacters[i_CharacterName].Unequip(i_Type);
            }
        }

        /// <summary>
        /// Asks the costume which slot it fills for each character, since this can differ by
        /// character, and empties that slot only where it holds this costume.
        /// </summary>
        public void Unequip(Costume i_Costume)
        {
            CostumeType type;

            foreach (KeyValuePair<string, CostumeInfo> costumeInfo in m_Equipments)
            {
                type = i_Costume.Data.GetType(costumeInfo.Key);

                if (costumeInfo.Value.m_Costumes[(int)type] == i_Costume.Data.m_CostumeName)
                {
                    Unequip(costumeInfo.Key, type);
                }
            }
        }

        public bool IsCostumeUsed(string i_CostumeName)
        {
            foreach (KeyValuePair<string, CostumeInfo> kvp in m_Equipments)
            {
                foreach (KeyValuePair<int, string> equipment in kvp.Value.m_Costumes)
                {
                    if (equipment.Value == i_CostumeName)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public bool HasNewCostumes()
        {
            return false;
        }

        /// <summary>
        /// A name worn in several slots or by several characters appears once for each occurrence.
        /// </summary>
        public List<string> GetAllCostumesUsedNames()
        {
            List<string> allUsedCostumes = new List<string>();

            foreach(KeyValuePair<string, CostumeInfo> kvp in m_Equipments)
            {
                foreach(KeyValuePair<int, string> equipment in kvp.Value.m_Costumes)
                {
                    if (!string.IsNullOrEmpty(equipment.Value))
                    {
                        allUsedCostumes.Add(equipment.Value);
                    }
                }
            }

            return allUsedCostumes;
        }

        /// <summary>
        /// Returns zero in demo mode. Additive sums m_BonusValue of every equipped costume with a
        /// matching bonus type across all characters; Multiplicative starts at 1 and adds half of
        /// each value. For example, two matching costumes worth 2 each give 4 additive and 1 + 1 +
        /// 1 = 3 multiplicative. Every non-empty slot name must be in m_Costumes, or the lookup
        /// throws.
        /// </summary>
        public float GetBonusValue(CostumeBonusType i_Type, BonusOperation i_Operation)
        {
            float value = 0f;
            float multiplier = 1f;

            if (!ApplicationManager.Instance.m_Demo)
            {
                if (i_Operation == BonusOperation.Multiplicative)
                {
                    value = 1f;
                    multiplier = 0.5f;
                }

                foreach (KeyValuePair<string, CostumeInfo> kvp in m_Equipments)
                {
                    Dictionary<int, string> equipments = kvp.Value.m_Costumes;

                    foreach (KeyValuePair<int, string> equipment in equipments)
                    {
                        if (equipment.Value != string.Empty)
                        {
                            CostumeData data = m_Costumes[equipment.Value].Data;

                            if (data.m_BonusType == i_Type.ToString())
                            {
                                value += data.m_BonusValue * multiplier;
                            }
                        }
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Returns an empty list for an unknown character. A slot name missing from the catalog
        /// adds null, because GetCostume returns null for it.
        /// </summary>
        public List<Costume> GetCharacterCostumes(string i_CharacterName)
        {
            List<Costume> equipments = new List<Costume>();

            if (m_Equipments.ContainsKey(i_CharacterName))
            {
                foreach (KeyValuePair<int, string> equipment in m_Equipments[i_CharacterName].m_Costumes)
                {
                    if (equipment.Value != string.Empty)
                    {
                        equipments.Add(GetCostume(equipment.Value));
                    }
                }
            }

            return equipments;
        }

        public CostumeData GetCostumeDataByName(string i_Name)
        {
            return m_Costumes.ContainsKey(i_Name) ? m_Costumes[i_Name].Data : null;
        }

        /// <summary>
        /// Only compares the balance of the costume's currency with m_BasePrice and spends nothing.
        /// An equal balance is enough, and a currency not listed returns false.
        /// </summary>
        public bool CanBuyCostume(Costume i_CostumeToBuy)
        {
            switch (i_CostumeToBuy.Data.m_CostumeCurrency)
            {
                case CostumeData.CostumeCurrency.SelbevelSnacks:
                    return ProgressionManager.Instance.SelbevelSnacks >= i_CostumeToBuy.Data.m_BasePrice;

                case CostumeData.CostumeCurrency.BonanzaCoins:

                    return ProgressionManager.Instance.BonanzaCoins >= i_CostumeToBuy.Data.m_BasePrice;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Uses Add, so it needs an empty dictionary and distinct object names in the holder.
        /// </summary>
        private void InitDictionary()
        {
            for (int i = 0; i < m_Data.m_CostumeDataInfos.Count; ++i)
            {
                m_Costumes.Add(m_Data.m_CostumeDataInfos[i].GetObjectName(), new Costume(m_Data.m_CostumeDataInfos[i]));
            }
        }

        private void UnlockAllCostumes()
        {
            for (int j = 0; j < m_Data.m_CostumeDataInfos.Count; ++j)
            {
                if (!m_Costumes[m_Data.m_CostumeDataInfos[j].GetObjectName()].IsUnlocked())
                {
                    m_Costumes[m_Data.m_CostumeDataInfos[j].GetObjectName()].Unlock();
                }
            }
        }

        /// <summary>
        /// Collects locked costumes whose linked mystery comes strictly before i_MysteryIndex and
        /// picks one at random. Random.Range with int bounds excludes the upper bound, so the index
        /// runs from 0 to Count-1. Returns null when no costume qualifies.
        /// </summary>
        private Costume GetRandomLockedCostumeBeforeMystery(int i_MysteryIndex)
        {
            List<Costume> lockedCostumes = new List<Costume>();

            for (int j = 0; j < m_Data.m_CostumeDataInfos.Count; ++j)
            {
                string costumeName = m_Data.m_CostumeDataInfos[j].GetObjectName();

                int mysteryLinkIndex = MysteryManager.Instance.GetMysteryOrder(m_Costumes[m_Data.m_CostumeDataInfos[j].GetObjectName()].Data.m_MysteryLinking);

                if (!m_Costumes[costumeName].IsUnlocked() && mysteryLinkIndex < i_MysteryIndex)
                {
                    lockedCostumes.Add(m_Costumes[costumeName]);
                }
            }

            if (lockedCostumes.Count > 0)
            {
                int random = UnityEngine.Random.Range(0, lockedCostumes.Count);
                return lockedCostumes[random];
            }

            return null;
        }


        /// <summary>
        /// Same selection as the method above, but only for costumes linked to exactly
        /// i_MysteryIndex.
        /// </summary>
        private Costume GetRandomLockedCostumeInMystery(int i_MysteryIndex)
        {
            List<Costume> lockedCostumes = new List<Costume>();

            for (int j = 0; j < m_Data.m_CostumeDataInfos.Count; ++j)
            {
                string costumeName = m_Data.m_CostumeDataInfos[j].GetObjectName();

                int mysteryLinkIndex = MysteryManager.Instance.GetMysteryOrder(m_Costumes[m_Data.m_CostumeDataInfos[j].GetObjectName()].Data.m_MysteryLinking);

                if (!m_Costumes[costumeName].IsUnlocked() && mysteryLinkIndex == i_MysteryIndex)
                {
                    lockedCostumes.Add(m_Costumes[costumeName]);
                }
            }

            if (lockedCostumes.Count > 0)
            {
                int random = UnityEngine.Random.Range(0, lockedCostumes.Count);
                return lockedCostumes[random];
            }

            return null;
        }

        /// <summary>
        /// Unlocks the first locked costume in the dictionary's enumeration order, which is not
        /// promised to match holder order, and stops there.
        /// </summary>
        private void UnlockNextCostume()
        {
            foreach (KeyValuePair<string, Costume> costume in m_Costumes)
            {
                if (!costume.Value.IsUnlocked())
                {
                    costume.Value.Unlock();
                    break;
                }
            }
        }

        /// <summary>
        /// GetCharacterCostumes returns a new list, so Unequip can change m_Equipments while this
        /// loop runs. Each costume is removed from every character wearing it, not only from
        /// i_Character.
        /// </summary>
        private void UnequipAll(string i_Character)
        {
            foreach (Costume costume in GetCharacterCostumes(i_Character))
            {
                Unequip(costume);
            }
        }

        private void OnBundleLoaded(AssetBundle i_Bundle)
        {
            if(i_Bundle.name == "generic")
            {
                
            }
        }

        private void OnSave_Loaded()
        {
            LoadData();
        }

        /// <summary>
        /// Rebuilds the catalog from a fresh clone of the holder, then raises OnSaveLoaded so the
        /// costumes load their data.
        /// </summary>
        public void ResetData()
        {
            m_Costumes = new Dictionary<string, Costume>();
            Destroy(m_Data);
            m_Data = Instantiate(m_DataPrefab, transform);
            InitDictionary();
            if (OnSaveLoaded != null)
                OnSaveLoaded();
        }

        /// <summary>
        /// Writes the catalog first and the equipment map second; LoadGame reads them in the same
        /// order.
        /// </summary>
        public void SaveGame(BinaryWriter ao_OutputStream)
        {
            DravatroSerializerClass<Dictionary<string, Costume>, string, Costume>.Write(ao_OutputStream, m_Costumes);
            DravatroSerializerClass<Dictionary<string, CostumeInfo>, string, CostumeInfo>.Write(ao_OutputStream, m_Equipments);
        }

        /// <summary>
        /// Replaces both dictionaries from the stream and fills any slot keys the save lacks. It
        /// adds fresh entries for holder assets missing from the save and points saved entries at
        /// the current asset through LinkedAsset. Then it raises OnSaveLoaded.
        /// </summary>
        public void LoadGame(BinaryReader ao_InputStream)
        {
            DravatroSerializerClass<Dictionary<string, Costume>, string, Costume>.Read(ao_InputStream, out m_Costumes);
            DravatroSerializerClass<Dictionary<string, CostumeInfo>, string, CostumeInfo>.Read(ao_InputStream, out m_Equipments);
            foreach (CostumeInfo c in m_Equipments.Values)
                c.UpdateCostumeInfo();
            for (int i = 0; i < m_Data.m_CostumeDataInfos.Count; ++i)
            {
                if (!m_Costumes.ContainsKey(m_Data.m_CostumeDataInfos[i].GetObjectName()))
                    m_Costumes.Add(m_Data.m_CostumeDataInfos[i].GetObjectName(), new Costume(m_Data.m_CostumeDataInfos[i]));
                else
                    m_Costumes[m_Data.m_CostumeDataInfos[i].GetObjectName()].LinkedAsset = m_Data.m_CostumeDataInfos[i];
            }
            if (OnSaveLoaded != null)
                OnSaveLoaded();
        }

        /// <summary>
        /// If SelbevelDoo is registered and its body slot holds a costume whose name contains
        /// "InflatableDuck", that slot is emptied and the same costume is equipped as an accessory.
        /// This matches what InflatableDuckCostumeData.GetType returns for that character.
        /// </summary>
        private void ReplaceRubberDuckBuoy()
        {
            if (m_Equipments.ContainsKey("SelbevelDoo") && m_RegisteredCharacters.ContainsKey("SelbevelDoo"))
            {
                string costumeName = m_Equipments["SelbevelDoo"].m_Costumes[(int)CostumeType.Body];

                if (!string.IsNullOrEmpty(costumeName) && costumeName.Contains("InflatableDuck"))
                {
                    Unequip("SelbevelDoo", CostumeType.Body);
                    Equip("SelbevelDoo", CostumeType.Accessory, GetCostume(costumeName));
                }
            }
        }
    }
}
