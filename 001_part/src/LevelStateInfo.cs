using UnityEngine;

/// <summary>
/// Asset pairing one LevelState value with its data, looked up by exact value.
/// </summary>
[CreateAssetMenu(fileName = "LevelStateInfo", menuName = "GameLevel/State/LevelStateInfo")]
public class LevelStateInfo : ScriptableObject
{
    public LevelState LevelState;
}
