/*
 * Serializable local offset, Euler rotation and scale for placing an item icon.
 */
using System;
using UnityEngine;

[Serializable]
public class ItemIconInfo
{
    public Vector3 m_Offset;
    public Vector3 m_Rotation;
    public Vector3 m_Scale;
}
