/*
 * Field attribute that carries a method name and a button width for a custom property drawer; the
 * width defaults to kDefaultButtonWidth.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field)]

public class InspectorButtonAttribute : PropertyAttribute
{
    /// <summary>
    /// The field initializer copies this value, so changing it affects only attributes constructed
    /// afterwards.
    /// </summary>
    public static float kDefaultButtonWidth = 80;

    public readonly string MethodName;
    private float _buttonWidth = kDefaultButtonWidth;

    public InspectorButtonAttribute(string MethodName)
    {
        this.MethodName = MethodName;
    }

    public float ButtonWidth
    {
        get { return _buttonWidth; }
        set { _buttonWidth = value; }
    }
}
