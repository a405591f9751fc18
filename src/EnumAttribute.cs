using System;
using UnityEngine;

/// <summary>
/// Carries the enum type whose names a string field holds, for a property drawer.
/// </summary>
public class EnumAttribute : PropertyAttribute
{
    public Type m_Enum;

    public EnumAttribute(Type i_Enum)
    {
        m_Enum = i_Enum;
    }
}
