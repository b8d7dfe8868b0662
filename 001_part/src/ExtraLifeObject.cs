/*
 * Heals a colliding hero by LifeAmount; colliders without a HeroController are ignored.
 */
using UnityEngine;

public class ExtraLifeObject : WorldObject
{
    public int LifeAmount = 1;
    
    
    public void OnCollision(Collider2D collider)
    {
        var hero = collider.gameObject.GetComponent<HeroController>();
        if (hero == null) return;
        
        hero.GetDamageableBehaviour().Heal(LifeAmount);
    }
}
