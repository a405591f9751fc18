/*
 * Builds one bonus entry per costume of the character named in m_CharacterName, using data from
 * the costume manager. Init clears the entries it made before, then makes new ones from the prefab
 * under m_Container. m_CharacterName must be set before Init is called.
 */
using CostumeSystem;
using DRAVATRO;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BonusPanel : MonoBehaviour
{
    //
    // Editor Members
    //

    [SerializeField] private Image m_Background = null;
    [SerializeField] private Transform m_Container = null;
    [SerializeField] private ResourcesAsset m_BonusDisplayPrefab = null;
    [HideInInspector] public string m_CharacterName = string.Empty;


    //
    // Member variables
    //

    private List<BonusDisplay> m_BonusDisplays = new List<BonusDisplay>();


    //
    // Public Methods
    //

    public void Init()
    {
        // Destroys the entries from the last call, so calling Init again does not add duplicates.
        ResetDisplays();

        var costumes = Singleton<CostumeManager>.Instance.GetCharacterCostumes(m_CharacterName);
        for (int i = 0; i < costumes.Count; ++i)
        {
            var display = m_BonusDisplayPrefab.Instantiate<GameObject>(m_Container, true).GetComponent<BonusDisplay>();

            display.transform.localPosition = Vector3.zero;
            display.transform.localEulerAngles = Vector3.zero;
            display.transform.localScale = Vector3.one;

            // Enum.Parse throws if the stored bonus type string matches no CostumeBonusType name.
            var type = (CostumeBonusType)System.Enum.Parse(typeof(CostumeBonusType), costumes[i].Data.m_BonusType);
            display.m_Icon.sprite = Singleton<CostumeManager>.Instance.GetBonusData(type).m_Sprite;

            string sign = "+";
            // This bonus type is shown as a multiplier, so a value that prints as 2 reads "x2".
            // Every other type reads "+2".
            if (type == CostumeBonusType.IncreaseSelbevelSnacksReward)
            {
                sign = "x";
            }

            display.m_Label.text = sign + costumes[i].Data.m_BonusValue;
            m_BonusDisplays.Add(display);
        }

        // The background is hidden when the character has no costumes, so an empty panel draws
        // nothing.
        m_Background.enabled = (costumes.Count > 0);
    }


    //
    // Private Methods
    //

    private void ResetDisplays()
    {
        for (int i = 0; i < m_BonusDisplays.Count; ++i)
        {
            // Destroy removes each object at the end of the frame. The list is cleared at once
            // below, so the new entries are kept apart from the old ones.
            Destroy(m_BonusDisplays[i].gameObject);
        }

        m_BonusDisplays.Clear();
    }
}
