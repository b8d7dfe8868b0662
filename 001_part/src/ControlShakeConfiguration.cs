using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Configuration of active players controllers shake
/// </summary>
public class ControlShakeConfiguration : ScriptableObject
{
    /// <summary>
    /// One vibration switch per player, indexed by player position in this list.
    /// </summary>
    public List<BoolReactiveScriptable> playerShakeCondition;

    /// <summary>
    /// Get the control vibration value based on its list index
    /// </summary>
    /// <param name="index">Index to search</param>
    public bool GetOnIndex(int index)
    {
        // An index outside the list returns false, so unknown players count as having vibration
        // off.
        if (index < 0 || index > playerShakeCondition.Count - 1)
        {
            return false;
        }

        return playerShakeCondition[index].Value;
    }

    /// <summary>
    /// Change the control vibration value to true based on its list index
    /// </summary>
    /// <param name="index">Index to search</param>
    public void EnableOnIndex(int index)
    {
        // An index outside the list does nothing.
        if (index < 0 || index > playerShakeCondition.Count - 1)
        {
            return;
        }

        // This forces a notification so subscribers fire even when the value is already true.
        playerShakeCondition[index].SetValueAndForceNotify(true);
    }

    /// <summary>
    /// Change the control vibration value to false based on its list index
    /// </summary>
    /// <param name="index">Index to search</param>
    public void DisableOnIndex(int index)
    {
        if (index < 0 || index > playerShakeCondition.Count - 1)
        {
            return;
        }

        // This notifies even when the value is already false.
        playerShakeCondition[index].SetValueAndForceNotify(false);
    }
}
