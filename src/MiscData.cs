/*
 * Singleton registry of animator, material and 2D physics material assets set in the inspector.
 * Awake indexes each array by the asset's object name into its own dictionary, and each getter
 * loads the asset on request through its ResourcesAsset, returning null for any name that was
 * never registered.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DRAVATRO;

public class MiscData : Singleton<MiscData>
{
    [SerializeField]
    private ResourcesAsset[] m_AnimatorInfos = new ResourcesAsset[0];
    [SerializeField]
    private ResourcesAsset[] m_MaterialInfos = new ResourcesAsset[0];
    [SerializeField]
    private ResourcesAsset[] m_PhysicsMaterialInfos = new ResourcesAsset[0];

    private Dictionary<String, ResourcesAsset> m_AnimatorsData = new Dictionary<string, ResourcesAsset>();
    private Dictionary<String, ResourcesAsset> m_MaterialsData = new Dictionary<string, ResourcesAsset>();
    private Dictionary<String, ResourcesAsset> m_PhysicsMaterialsData = new Dictionary<string, ResourcesAsset>();

    public override void Awake()
    {
        // Base setup runs before the lookup tables are filled.
        base.Awake();

        for (var i = 0; i < m_AnimatorInfos.Length; ++i)
        {
            // Dictionary.Add throws on a repeated name, which stops Awake and leaves the later
            // entries and tables unfilled.
            m_AnimatorsData.Add(m_AnimatorInfos[i].GetObjectName(), m_AnimatorInfos[i]);
        }

        for (var i = 0; i < m_MaterialInfos.Length; ++i)
        {
            m_MaterialsData.Add(m_MaterialInfos[i].GetObjectName(), m_MaterialInfos[i]);
        }

        for (var i = 0; i < m_PhysicsMaterialInfos.Length; ++i)
        {
            m_PhysicsMaterialsData.Add(m_PhysicsMaterialInfos[i].GetObjectName(), m_PhysicsMaterialInfos[i]);
        }
    }

    public RuntimeAnimatorController GetAnimator(string i_Name)
    {
        // Lookups are case-sensitive exact matches on the name given by GetObjectName.
        if (m_AnimatorsData.ContainsKey(i_Name))
        {
            return m_AnimatorsData[i_Name].Load<RuntimeAnimatorController>();
        }

        return null;
    }

    public Material GetMaterial(string i_Name)
    {
        if (m_MaterialsData.ContainsKey(i_Name))
        {
            return m_MaterialsData[i_Name].Load<Material>();
        }

        return null;
    }

    public PhysicsMaterial2D GetPhysicsMaterial(string i_Name)
    {
        if (m_PhysicsMaterialsData.ContainsKey(i_Name))
        {
            return m_PhysicsMaterialsData[i_Name].Load<PhysicsMaterial2D>();
        }

        return null;
    }
}
