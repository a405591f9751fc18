using UnityEngine;
using CostumeSystem;

/// <summary>
/// For this costume, SelbevelDoo wears it as an accessory; every other character uses the configured
/// type.
/// </summary>
public class InflatableDuckCostumeData : CostumeData
{
    private const string SELBEVEL_NAME = "SelbevelDoo";

    public override CostumeType GetType(string i_CharacterName)
    {
        if(i_CharacterName == SELBEVEL_NAME)
        {
            return CostumeType.Accessory;
        }

        return (CostumeType)System.Enum.Parse(typeof(CostumeType), m_Type);
    }
}
