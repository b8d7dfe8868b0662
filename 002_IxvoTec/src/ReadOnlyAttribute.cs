using System;
using UnityEngine;

/// <summary>
/// Shows a field greyed out in the inspector (editor only).
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class ReadOnlyAttribute : PropertyAttribute
{
}
