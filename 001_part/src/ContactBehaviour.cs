using UnityEngine;

/// <summary>
/// Trigger whose contacts are settled in pairs: one side finds the other and calls its
/// OnDoContact, and each subclass picks its reaction to the side it meets.
/// </summary>
public abstract class ContactBehaviour : CustomTrigger
{
    protected BoxCollider2D _boxCollider;
    protected CircleCollider2D _circleCollider;

    /// <summary>
    /// No reaction unless a subclass gives one.
    /// </summary>
    public virtual void OnDoContact(ContactBehaviour other)
    {
    }
}
