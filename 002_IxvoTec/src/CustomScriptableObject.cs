using UnityEngine;

/// <summary>
/// Base of the project's data assets.
/// </summary>
public abstract class CustomScriptableObject : ScriptableObject
{
}
