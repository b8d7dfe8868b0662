/*
 * Runs keyed delays: a key selects a config, and a coroutine waits its time in scaled or unscaled
 * seconds, optionally one more frame, before firing its void event. StopAll cancels every pending
 * wait.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WaitAndTriggerVoidGameEvent : MonoBehaviour
{
    [SerializeField] private List<WaitAndTriggerVoidGameEventConfig> _eventsConfigs;
    public void DoWaitAndTriggerLogicByKey(String key)
    {
        if(string.IsNullOrEmpty(key)){
            Debug.LogWarning("WaitAndTriggerVoidGameEvent: key value don't can be null or empty!");
            return;
        }
        // Exact match; with repeated keys, the first config is used.
        var result = _eventsConfigs.Find(x => x.Key.Equals(key));
        if(result == null) {
            Debug.LogWarning("WaitAndTriggerVoidGameEvent: Can't find key with value \"" + key + "\"!");
            return;
        }

        // Each call starts its own coroutine, so calling twice before the wait ends fires the
        // event twice.
        StartCoroutine(WaitAndTrigger(result));
    }



    private IEnumerator WaitAndTrigger(WaitAndTriggerVoidGameEventConfig waitAndTriggerVoidGameEventConfig)
    {
        // Realtime waits keep counting while Time.timeScale is 0; the scaled branch does not.
        if (waitAndTriggerVoidGameEventConfig.UseUnscaledTime)
        {      
            // A zero or negative WaitTime skips the delay.
            if(waitAndTriggerVoidGameEventConfig.WaitTime > 0f)
                yield return new WaitForSecondsRealtime(waitAndTriggerVoidGameEventConfig.WaitTime);

            if (waitAndTriggerVoidGameEventConfig.WaitOneFrame) yield return new WaitForSecondsRealtime(Time.unscaledDeltaTime);
        }
        else
        {
            if (waitAndTriggerVoidGameEventConfig.WaitTime > 0f)
                yield return new WaitForSeconds(waitAndTriggerVoidGameEventConfig.WaitTime);

            // Resumes at the end of the current frame, after rendering.
            if (waitAndTriggerVoidGameEventConfig.WaitOneFrame) yield return new WaitForEndOfFrame();

        }
        waitAndTriggerVoidGameEventConfig.Events.Trigger();

    }

    public void StopAll()
    {
        StopAllCoroutines();
    }
}

[System.Serializable]
public class WaitAndTriggerVoidGameEventConfig
{
    public string Key;
    public float WaitTime;
    public bool WaitOneFrame;
    public bool UseUnscaledTime;
    public VoidGameEvent Events;
    
}
