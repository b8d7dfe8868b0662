using System;
using UnityEngine;

/// <summary>
/// Shows an enum field as a flags mask in the inspector (editor only).
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class EnumFlagsAttribute : PropertyAttribute
{
}
