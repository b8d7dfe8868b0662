using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the objects that live in a level. DestroyThis raises OnDestroy (drops and other
/// reactions follow it) and ForceDestroy raises OnForceDestroy only; either way an object with a
/// pool UID goes back to its pool instead of being destroyed.
/// </summary>
public class WorldObject : MonoBehaviour, IPoolComponent, ICleanUp
{
    [SerializeField] private string _poolUID;

    public WorldObjectGameEvent OnDestroy = new WorldObjectGameEvent();
    public WorldObjectGameEvent OnForceDestroy = new WorldObjectGameEvent();

    protected bool _isApplicationQuitting;
    protected bool _destroying;

    public string UID => _poolUID;

    protected virtual void OnEnable()
    {
    }

    protected virtual void OnDisable()
    {
    }

    protected virtual void Start()
    {
        if (!string.IsNullOrEmpty(_poolUID))
            PoolManager.OnStartPooled(this);
    }

    private void OnApplicationQuit()
    {
        _isApplicationQuitting = true;
    }

    public void DestroyThis()
    {
        _destroying = true;
        OnDestroy.Setup(this);
        OnDestroy.Trigger();
        DestroyLogic();
    }

    public void DestroyThis(float delay)
    {
        if (delay <= 0f || !isActiveAndEnabled)
        {
            DestroyThis();
            return;
        }
        StartCoroutine(DestroyAfter(delay));
    }

    private IEnumerator DestroyAfter(float delay)
    {
        _destroying = true;
        yield return new WaitForSeconds(delay);
        DestroyThis();
    }

    /// <summary>
    /// The removal DestroyThis ends with; subclasses add what happens as the object goes.
    /// </summary>
    protected virtual void DestroyLogic()
    {
        Remove();
    }

    public virtual void ForceDestroy()
    {
        _destroying = true;
        OnForceDestroy.Setup(this);
        OnForceDestroy.Trigger();
        Remove();
    }

    public virtual void CleanUp(GameObject reference)
    {
    }

    private void Remove()
    {
        _destroying = false;
        if (string.IsNullOrEmpty(_poolUID))
            Destroy(gameObject);
        else
            PoolManager.OnDestroyPooled(this);
    }
}
