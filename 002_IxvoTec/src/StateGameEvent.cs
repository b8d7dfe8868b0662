/*
 * Fires the void event of the first entry whose state name matches a given string, ignoring case.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class CondicionalStateVoidGameEvent : MonoBehaviour
{
      [SerializeField] private List<CondicionalStateVoidEvents> _condicionalStateEvents;

    public void TriggerCondicinalStateEvent(string condicionaState)
    {
        // Both sides are lowercased, so "Idle" and "IDLE" select the same entry.
        var condiciotalEvents = _condicionalStateEvents.Find(x => x.CondicionalState.ToLower().Equals(condicionaState.ToLower()));

        // An unmatched name only logs a warning.
        if(condiciotalEvents == null)
        {
            Debug.LogWarning("CondicionalState \"" + condicionaState + "\" not found in condicionalStateEvents!");
            return;
        }

        condiciotalEvents.Events.Trigger();
    }
}

[System.Serializable]
public class CondicionalStateVoidEvents
{
    public string CondicionalState;
    public VoidGameEvent Events;
}
