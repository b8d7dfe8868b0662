using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fires the events of the path a sibling PathWalker runs, each once, as the walker passes them.
/// </summary>
public class PathEventReader : MonoBehaviour
{
    private PathCurveEvent[] _events = new PathCurveEvent[0];
    private readonly List<PathCurveEvent> _triggeredEvents = new List<PathCurveEvent>();

    public void SetEvents(PathCurveEvent[] events)
    {
        _events = events;
    }

    public void ClearTriggeredEvents()
    {
        _triggeredEvents.Clear();
    }

    public void ReadEvents(PathWalker walker, float currentPercent)
    {
        foreach (var curveEvent in _events)
        {
            if (curveEvent.Event == null || _triggeredEvents.Contains(curveEvent) || !curveEvent.CurrentPercentIsBiggerThanTarget(currentPercent))
                continue;

            _triggeredEvents.Add(curveEvent);
            curveEvent.Event.Execute(walker);
        }
    }
}
