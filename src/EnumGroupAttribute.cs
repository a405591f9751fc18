/*
 * Property attribute holding an enum type and an optional prefix string that defaults to empty.
 */
using System;
using UnityEngine;

public class EnumGroupAttribute : PropertyAttribute
{
    public Type m_Enum;
    public string m_Prefix;

    public EnumGroupAttribute(Type i_Enum, string i_Prefix = "")
    {
        m_Enum = i_Enum;
        m_Prefix = i_Prefix;
    }
}
