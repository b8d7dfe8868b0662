/*
 * Hero contact handling: OnTrigger hits are forwarded to any ContactBehaviour on the other object,
 * and overlap queries use this object's collider bounds.
 */
using UnityEngine;

public class HeroContactController : ContactBehaviour
{
    protected Collider2D _collider;
    protected HeroController _hero;

    protected override void Awake()
    {
        base.Awake();
        
        _collider = GetComponent<Collider2D>();
        _hero = GetComponent<HeroController>();

        OnTrigger.Register(OnTriggerCollider, null);
    }

    private void OnTriggerCollider(Collider2D other)
    {
        var behaviour = other.gameObject.GetComponent<ContactBehaviour>();

        if (behaviour != null) 
            OnDoContact(behaviour);
    }
    
    protected override int OverlapArea()
    {
        // A disabled collider reports zero overlaps without running a query.
        if (!_collider.enabled) {
            return 0;
        }
        
        return Physics2D.OverlapAreaNonAlloc(_collider.bounds.min, _collider.bounds.max, _results, (int)_layer);
    }

    /// <summary>
    /// The other behaviour receives this hero as its contact.
    /// </summary>
    public override void OnDoContact(ContactBehaviour other) => other.OnDoContact(this);
    
}
