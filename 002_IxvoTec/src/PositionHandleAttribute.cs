using System;
using UnityEngine;

/// <summary>
/// Draws a scene handle for a Vector3 or list of Vector3 field (editor only).
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class PositionHandleAttribute : PropertyAttribute
{
}
