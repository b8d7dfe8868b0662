/*
 * Looks up an entry by id and fires one of its two void events, depending on whether that entry's
 * BooleanGlobalEvent is active at call time.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class CondicionalVoidGameEventByGlobalEvent : MonoBehaviour
{
      [SerializeField] private List<CondicionalVoidGameEventByGlobalEventInfo> _condicionalEventsInfo;

    public void TriggerCondicinalIntEvent(string id)
    {
        // Exact, case-sensitive match; when ids repeat, the first entry with that id wins.
        var condicionalEvent = _condicionalEventsInfo.Find(x => x.Id.Equals(id));
        // An unknown id is logged as an error and fires neither event.
        if(condicionalEvent == null)
        {
            Debug.LogError("Can't find CondicionalVoidGameEventByGlobalEvent with id = " + id);
            return;
        }

        if (condicionalEvent.BooleanGlobalEvent.IsActivate())
            condicionalEvent.IsActiveEvents.Trigger();
        else
            condicionalEvent.IsDesactiveEvents.Trigger();

    }

}

[System.Serializable]
public class CondicionalVoidGameEventByGlobalEventInfo
{
    public string Id;
    public BooleanGlobalEvent BooleanGlobalEvent;
    public VoidGameEvent IsActiveEvents;
    public VoidGameEvent IsDesactiveEvents;
}
