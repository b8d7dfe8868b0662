using UnityEngine;

/// <summary>
/// Trigger done by hand: every physics step the subclass's overlap query fills _results, and
/// OnTrigger is raised once for each collider found, for as long as it stays inside.
/// </summary>
public abstract class CustomTrigger : MonoBehaviour
{
    [SerializeField] protected LayerMask _layer;
    [SerializeField] protected int _maxResults = 10;

    protected Collider2D[] _results;

    /// <summary>
    /// Created here rather than in Awake, so subclasses can register before base.Awake.
    /// </summary>
    public Collider2DGameEvent OnTrigger = new Collider2DGameEvent();

    protected virtual void Awake()
    {
        _results = new Collider2D[_maxResults];
    }

    protected virtual void FixedUpdate()
    {
        int count = OverlapArea();
        for (int i = 0; i < count; i++)
        {
            OnTrigger.Setup(_results[i]);
            OnTrigger.Trigger();
        }
    }

    /// <summary>
    /// Fills _results and returns how many colliders it found.
    /// </summary>
    protected abstract int OverlapArea();
}
