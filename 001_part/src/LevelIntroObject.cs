/*
 * Triggers OnDestroyEvent before calling Destroy on its GameObject, so listeners run first.
 */
using IxvoTec;
using UnityEngine;

public class LevelIntroObject : MonoBehaviour
{
    EventSlot _onDestroy = new EventSlot();

    public IEventRegister OnDestroyEvent { get { return _onDestroy; } }

    public void _Destroy()
    {
        _onDestroy.Trigger();
        Destroy(gameObject);
    }
}
