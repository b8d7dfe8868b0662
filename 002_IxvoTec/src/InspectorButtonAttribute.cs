using System;
using UnityEngine;

/// <summary>
/// Shows a method as a button in the inspector (editor only).
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public class InspectorButtonAttribute : PropertyAttribute
{
}
