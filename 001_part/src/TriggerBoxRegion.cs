/*
 * A trigger region whose overlap query fills _results with colliders inside this box's world
 * bounds on the _layer mask, and returns the count.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class TriggerBoxRegion : TriggerColliderRegion
{
    protected BoxCollider2D _collider;

    protected override void Awake()
    {
        base.Awake();

        _collider = GetComponent<BoxCollider2D>();
    }

    protected override int OverlapArea()
    {
        return Physics2D.OverlapAreaNonAlloc(_collider.bounds.min, _collider.bounds.max, _results, (int)_layer);
    }
}
