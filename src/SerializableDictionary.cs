using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Dictionary stored as two parallel serialized lists, m_Keys and m_Values (in a prefab:
/// "m_Keys": ["a", "b"], "m_Values": [ {...}, {...} ]). The pairs are put into the dictionary the
/// first time it is read through the indexer or Keys; a key listed twice keeps its last value.
/// Subclasses are declared [Serializable] with fixed type arguments.
/// </summary>
[Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
{
    [SerializeField] private List<TKey> m_Keys = new List<TKey>();
    [SerializeField] private List<TValue> m_Values = new List<TValue>();

    /// <summary>
    /// Not serialized, so a copy made by Instantiate fills itself again from its copied lists.
    /// </summary>
    private bool m_Filled;

    public new TValue this[TKey i_Key]
    {
        get
        {
            Fill();
            return base[i_Key];
        }
    }

    public new KeyCollection Keys
    {
        get
        {
            Fill();
            return base.Keys;
        }
    }

    private void Fill()
    {
        if (m_Filled)
            return;

        m_Filled = true;
        for (int i = 0; i < m_Keys.Count && i < m_Values.Count; ++i)
        {
            base[m_Keys[i]] = m_Values[i];
        }
    }
}
