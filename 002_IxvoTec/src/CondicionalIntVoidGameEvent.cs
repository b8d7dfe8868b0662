/*
 * Routes an int to the void event of the first entry whose RangeValue accepts it through
 * InsideMaxInclude.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class CondicionalIntVoidGameEvent : MonoBehaviour
{
      [SerializeField] private List<CondicionalIntVoidEvents> _condicionalIntEvents;

    public void TriggerCondicinalIntEvent(int value)
    {
        // With no match, Find returns null, so nothing fires.
        _condicionalIntEvents.Find(x => x.Value.InsideMaxInclude(value))?.Events.Trigger();
    }
}

[System.Serializable]
public class CondicionalIntVoidEvents
{
    public RangeValue Value;
    public VoidGameEvent Events;
}
