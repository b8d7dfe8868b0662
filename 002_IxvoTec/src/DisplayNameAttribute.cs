using System;
using UnityEngine;

/// <summary>
/// Labels the elements of an array field in the inspector (editor only).
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class DisplayNameAttribute : PropertyAttribute
{
    public readonly string Name;

    public DisplayNameAttribute(string name)
    {
        Name = name;
    }
}
