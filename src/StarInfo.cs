/*
 * Builds a star goal's text by parsing m_Type into StarType on every call, which throws on an
 * unknown name. It formats m_Argument through that type's StarsData entry and puts the result at
 * "{0}" in the localized "id_Star_" string.
 */
using DRAVATRO;
using UnityEngine;

[System.Serializable]
public class StarInfo
{
    [SerializeField]
    public string m_Argument;

    [SerializeField]
    [Enum(typeof(StarType))]
    public string m_Type = StarType.CompleteLevel.ToString();

    public string GetDescription()
    {
        StarType l_StarType = (StarType)System.Enum.Parse(typeof(StarType), m_Type);
        string l_Argument = DRAVATRO.Singleton<StarsData>.Instance.GetStarByType(l_StarType).GetFormattedArgument(m_Argument);
        return DRAVATRO.Singleton<LocalizationManager>.Instance.GetString("id_Star_" + m_Type).Replace("{0}", l_Argument);
    }
}
