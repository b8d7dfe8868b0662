using UnityEngine;

/// <summary>
/// Destroys its object a set time after it starts (never, with a time of 0 or less), or at once
/// through _Destroy, e.g. from an animation event.
/// </summary>
public class DestroyAt : MonoBehaviour
{
    [SerializeField] protected float _destroyTime;

    protected virtual void Start()
    {
        if (_destroyTime > 0f)
            Destroy(gameObject, _destroyTime);
    }

    public void _Destroy()
    {
        Destroy(gameObject);
    }
}
