/*
 * A trigger region whose overlap query fills _results with colliders inside a circle centred on
 * the transform position plus the collider offset, and returns the count.
 */
using UnityEngine;

[RequireComponent(typeof(CircleCollider2D))]
public class TriggerCircleRegion : TriggerColliderRegion
{
	protected CircleCollider2D _collider;
    
    protected override void Awake()
    {
        base.Awake();

        _collider = GetComponent<CircleCollider2D>();
    }

    protected override int OverlapArea()
    {
        // Only the x scale sizes the radius, so a radius of 0.5 at scale (2, 3) tests a circle of
        // radius 1.
        return Physics2D.OverlapCircleNonAlloc((Vector2)transform.position + _collider.offset, _collider.radius * transform.localScale.x, _results, (int)_layer);
    }
}
