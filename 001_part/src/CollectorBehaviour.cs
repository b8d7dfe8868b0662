/*
 * Collects pickups: each collider newly reported by the trigger base is offered to its
 * ICollectable, and OnCollect is raised only when that collectable accepts.
 */
using IxvoTec;
using UnityEngine;

/// <summary>
/// Collects every collectable its collider overlaps and raises OnCollect for each one.
/// </summary>
public class CollectorBehaviour : CustomTrigger, ICollector
{
    private Collider2D _collider;

    private EventSlot<ICollectable, ICollector> _onCollect = new EventSlot<ICollectable, ICollector>();
    public IEventRegister<ICollectable, ICollector> OnCollect => _onCollect;

    protected override void Awake()
    {
        base.Awake();

        _collider = GetComponent<Collider2D>();
        OnTrigger.Register(TryCollect);
    }

    protected override int OverlapArea()
    {
        // While the collider is off nothing is found, so nothing is collected.
        if (!_collider.enabled) return 0;

        // The query covers the collider's axis-aligned bounds on _layer, and at most
        // _results.Length colliders are found.
        return Physics2D.OverlapAreaNonAlloc(_collider.bounds.min, _collider.bounds.max, _results, _layer);
    }

    private void TryCollect(Collider2D other)
    {
        var collectable = other.GetComponent<ICollectable>();
        if (collectable != null && collectable.TryCollect(this))
            _onCollect.Trigger(collectable, this);
    }
}
