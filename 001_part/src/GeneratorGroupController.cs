/*
 * Starts the generator and runs two cinematics that temporarily move this object, and optionally a
 * buddy object found by name, under the cinematic's helper transform. Both cinematics register the
 * same finish handler, which moves both objects back to the scene root and raises the finish
 * event.
 */
using UnityEngine;

public class GeneratorGroupController : MonoBehaviour
{
    [SerializeField] private string _mechaBuddyObjName = "MechaBuddyProtect";
    [SerializeField] private CinematicObject _dieByMechaCinematic;
    [SerializeField] private CinematicObject _openGateCinematic;

    public VoidGameEvent OnStartGenerator;
    public VoidGameEvent OnStartEnterGateCinematic;
    public VoidGameEvent OnFinishEnterGateCinematic;

    [InspectorButton]
    public void StartGenerator()
    {
        OnStartGenerator.Trigger();
    }

    public void StartDieByMechaCinematic()
    {
        CinematicObject cinematicObject = Instantiate(_dieByMechaCinematic);
        // The buddy is looked up by name in the scene; if it is absent, only this object is
        // reparented.
        GameObject mechaObj = GameObject.Find(_mechaBuddyObjName);
        if (mechaObj != null)
        {
            mechaObj.transform.parent = cinematicObject.AuxTransform;
        }
        transform.parent = cinematicObject.AuxTransform;
        cinematicObject.OnFinishCinematic.Register(OnFinishCinematic);
        // Both cinematics raise this same start event.
        OnStartEnterGateCinematic.Trigger();
    }

    public void StartOpenGateCinematic()
    {
        CinematicObject cinematicObject = Instantiate(_openGateCinematic);
        transform.parent = cinematicObject.AuxTransform;
        cinematicObject.OnFinishCinematic.Register(OnFinishCinematic);
        OnStartEnterGateCinematic.Trigger();
    }

    private void OnFinishCinematic()
    {
        GameObject mechaObj = GameObject.Find(_mechaBuddyObjName);
        if (mechaObj != null)
        {
            // Parenting to null puts the object back at the scene root, not under any earlier
            // parent.
            mechaObj.transform.parent = null;
        }
        transform.parent = null;
        OnFinishEnterGateCinematic.Trigger();
    }
}
