using System;
using UnityEngine.Events;

/// <summary>
/// Binds a GlobalEvent to a response; the event calls the response each time it is raised.
/// </summary>
[Serializable]
public class GlobalEventListener
{
    public GlobalEvent Event;
    public GlobalEventResponse Response;

    public GlobalEventListener()
    {
        Response = new GlobalEventResponse();
    }

    public void OnEventRaised(GlobalEventInfo info)
    {
        Response.Invoke(info);
    }

    [Serializable]
    public class GlobalEventResponse : UnityEvent<GlobalEventInfo>
    {
    }
}
