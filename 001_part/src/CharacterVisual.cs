/*
 * Links a character's damage, death and movement events to its animator. Awake finds the
 * CharacterBehaviour on the base class's object and registers the three handlers. It also notes
 * whether "Speed" and "Death" parameters exist, so the handlers can skip them.
 */
using UnityEngine;

public class CharacterVisual : VisualBase
{
    protected CharacterBehaviour _character;

    protected bool _useDeath;
    protected bool _useSpeed;

    protected override void Awake()
    {
        base.Awake();

        _character = _myObject.GetComponent<CharacterBehaviour>();
        _character.GetDamageableBehaviour().OnDamageTaken.Register(OnDamaged);
        _character.GetDamageableBehaviour().OnDie.Register(OnDie);
        
        _character.GetMotor().OnMove.Register(OnMove);
        
        _useSpeed = _animator.ContainsParam("Speed");
        
        _useDeath = _animator.ContainsParam("Death");
    }

    protected virtual void OnMove(IMotor motor)
    {
        if (_useSpeed && gameObject.activeInHierarchy)
        {
            // Velocity magnitude times ten, truncated: a speed of 0.35 sets 3.
            _animator.SetInteger("Speed", (int)(motor.GetVelocity().magnitude * 10));
        }
    }

    protected virtual void OnDamaged(DamageInfo damageInfo)
    {
        // Blinks only when the base-class blink settings allow it and the object is active in the
        // hierarchy.
        if (_blink && canBlink && gameObject.activeInHierarchy)
            Blink();
    }
    
    protected virtual void OnDie(DamageInfo damageInfo)
    {
        if (_useDeath)
        {
            _animator.SetBool("Death", true);
        }
    }
}
