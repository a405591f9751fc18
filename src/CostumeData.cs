/*
 * Serializable item definition for one costume: its visual, price and currency, its slot type and
 * bonus stored as enum names in strings, and placement data per character keyed by character name.
 * CostumeManager reads the name, bonus, price, currency and mystery link from it. CostumeManager
 * also calls GetType to learn which slot the costume fills for a given character.
 */
using System;
using System.IO;
using UnityEngine;

using DRAVATRO;
using DRAVATRO.Serialization;
using CostumeSystem;

[Serializable]
public class CostumeData : GameItem
{
    public GameObject m_Visual;
    public FingerInput m_Input;
    public bool m_CharacterExclusive = false;
    /// <summary>
    /// CostumeManager.CanBuyCostume compares this price with the player's balance of
    /// m_CostumeCurrency.
    /// </summary>
    public int m_BasePrice;
    public CostumeCurrency m_CostumeCurrency;

    [HideInInspector]
    public bool m_IsAvailableDuringThisBonanza = false;

    [Enum(typeof(CostumeType))]
    public string m_Type = CostumeType.None.ToString();

    [Enum(typeof(CostumeBonusType))]
    public string m_BonusType = CostumeBonusType.None.ToString();
    /// <summary>
    /// CostumeManager.GetBonusValue adds this once for each equipped costume whose bonus type
    /// matches, and halves it when the operation is multiplicative.
    /// </summary>
    public int m_BonusValue = 1;

    [HideInInspector]
    public ItemIconInfo m_ItemIconInfo;
    [HideInInspector]
    public CharactersDictionary m_CharactersInfos = new CharactersDictionary();

    [HideInInspector]
    public string m_CostumeName = String.Empty;
    [File("Assets\\Prefabs\\Mysteries\\Mysteries\\", "asset", true, "¬")]
    public string m_MysteryLinking = String.Empty;

    [Serializable]
    public class CharacterInfo
    {
        public string m_CharacterName;
        public string m_BoneName = "Root";
        public Vector3 m_Position = Vector3.zero;
        public Vector3 m_Rotation = Vector3.zero;
        public Vector3 m_Scale = Vector3.one;
        public Vector3 m_SnackTimeOffset = Vector3.zero;
        public Vector3 m_ColliderPosition = Vector3.zero;
        public Vector2 m_ColliderSize = Vector2.one;
    }

    [Serializable]
    public class CharactersDictionary : SerializableDictionary<string, CharacterInfo>
    { }

    /// <summary>
    /// Parses m_Type by name and ignores the character, so every character gets the same slot.
    /// Subclasses such as InflatableDuckCostumeData override it for each character. Enum.Parse
    /// throws if m_Type is not a CostumeType name.
    /// </summary>
    public virtual CostumeType GetType(string i_CharacterName)
    {
        return (CostumeType)Enum.Parse(typeof(CostumeType),m_Type);
    }

    public override void AddInIcon(Transform i_Parent)
    {
        AddInIcon_Internal(i_Parent, m_Visual.transform, m_ItemIconInfo);
    }

    public enum CostumeCurrency
    {
        SelbevelSnacks,
        BonanzaCoins,
    }
}
