/*
 * Asset describing one mystery: its file name, ordering index, selector window ID kept as a
 * string, bundle name, build flag, villain name, and the minigame list that Mystery.LoadLocations
 * maps one to one onto locations.
 */
using System.Collections.Generic;
using UnityEngine;
using DRAVATRO;

public class MysteryData : ScriptableObject
{
    public string                           m_FileName;
    public int                              m_Index                 = -1;

    [Enum(typeof(WindowID.ID))]
    public string                           m_SelectorID            = WindowID.ID.None.ToString();

    public string                           m_Bundle                = "generic";
    public bool                             m_IncludeInBuild        = true;

    public string                           m_Villain               = "None";

    [SerializeField]
    public List<MinigameDataWrapper>        m_Minigames = new List<MinigameDataWrapper>();
}
