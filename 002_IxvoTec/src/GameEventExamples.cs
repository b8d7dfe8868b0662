using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sample wiring of single-value and two-value events set up in code.
/// </summary>
internal sealed class GameEventExamples : MonoBehaviour
{
    public WorldObjectGameEvent OnDestroyEvent;
    public WorldObjectGameEvent OnForceDestroyEvent;
    public GameEventCustomClassTest OnTestTAndJ;

    [SerializeField] RangeValue _value;

     public void Start()
    {
        // Example of WorldObjectEvent base class
        OnDestroyEvent.Setup(GetComponent<WorldObject>());
        
        // Example of Two Types of variables T = WorldObject and J = Class defined by us
        OnTestTAndJ.Setup(OnDestroyEvent.ValueT, _value);
    }
    // Example of method called by Unity Event system Trigger by the Scriptable Object - WorldObject parameter
    public void DynamicCall(WorldObject o)
    {
        Debug.Log(o);
    }

    // Example of method called by Unity Event system Trigger by the Scriptable Object - WorldObject and class parameter
    public void DynamicCall(WorldObject o, RangeValue value)
    {
        Debug.Log(" Owner: " + o + " Value: " + value);
    }

    [InspectorButton]
    public void TestTrigger()
    {
        // Logs a warning and does nothing if no WorldObject was found on this object.
        OnDestroyEvent.Trigger();
    }

    [InspectorButton]
    public void TestTrigger2()
    {
        OnTestTAndJ.Trigger();
    }
}
