/*
 * Gathers timeline progress objects from enabled GameTimeProgressBehaviour children, inactive ones
 * included, and raises editor events when the background is enabled or disabled.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LevelBackground : MonoBehaviour
{
    public VoidGameEvent OnEnableEvent;
    public VoidGameEvent OnDisableEvent;
    public List<GameTimeProgressExecution> GetProgressObjects()
    {
        return GetComponentsInChildren<GameTimeProgressBehaviour>(true).Where(y => y.enabled).Select(t => t.GetGameProgressObject()).ToList();
    }

    public void Setup2Boss(bool b)
    {

    }

    
    private void OnEnable()
    {
        OnEnableEvent.Trigger();
    }
    private void OnDisable()
    {
        OnDisableEvent.Trigger();
    }
}
