using UnityEngine;

/// <summary>
/// Reacts when its world object is destroyed through DestroyThis; a forced destroy is ignored.
/// </summary>
public abstract class OnDestroyCreate : MonoBehaviour
{
    private void Awake()
    {
        GetComponent<WorldObject>().OnDestroy.Register(OnDestroyEvent);
    }

    protected abstract void OnDestroyEvent(WorldObject obj);
}
