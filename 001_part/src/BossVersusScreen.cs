using IxvoTec;
using UnityEngine;

/// <summary>
/// Versus screen shown when a boss is presented. Play runs its Open or Close animation, and an
/// animation event calls TriggerInternalEvent at the moment the scene should change.
/// </summary>
[RequireComponent(typeof(Animator))]
public class BossVersusScreen : MonoBehaviour
{
    protected EventSlot _internalEventToTrigger = new EventSlot();

    public IEventRegister OnTriggerInternalEvent => _internalEventToTrigger;

    public void Play(string stateName)
    {
        GetComponent<Animator>().Play(stateName);
    }

    public void TriggerInternalEvent()
    {
        _internalEventToTrigger.Trigger();
    }
}
