using UnityEngine;

/// <summary>
/// Base of the heroes, enemies and buddies: a world object with the damageable and the motor found
/// on it. The getters also work before Awake, for visuals that wake first.
/// </summary>
public abstract class CharacterBehaviour : WorldObject
{
    protected DamageableBehaviour _damageableBehaviour;
    protected IMotor _motor;

    protected virtual void Awake()
    {
        GetDamageableBehaviour();
        GetMotor();
    }

    public DamageableBehaviour GetDamageableBehaviour()
    {
        if (_damageableBehaviour == null)
            _damageableBehaviour = GetComponent<DamageableBehaviour>();
        return _damageableBehaviour;
    }

    public IMotor GetMotor()
    {
        if (_motor == null)
            _motor = GetComponent<IMotor>();
        return _motor;
    }
}
