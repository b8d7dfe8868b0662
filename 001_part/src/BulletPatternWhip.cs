/*
 * Fires each bullet at a running _startAngle that moves by a signed, scaled step. On every
 * _countToWhip-th bullet it flips the turn direction and inverts the scale factor. Awake saves the
 * starting values and OnPatternFinish restores them, so each volley starts the same way.
 */
using UnityEngine;

/// <summary>
/// Dispara balas en círculo, pero la dirección de las balas y la proporción de éstas cambia cada cierto tiempo.
/// </summary>
public class BulletPatternWhip : BulletPatternCircle
{
    [Header("Whip Bullet Pattern")]
    [SerializeField] protected int _countToWhip = 2;
    [SerializeField] protected float _angleModifier = 1;
    protected float _startAngleInit;
    int _currentBulletCount = 0;
    protected float _startVariationInit;
    protected bool _startBool;
    protected float _startAngleModifier;

    protected void Awake()
    {
        _currentBulletCount = 0;
        _startVariationInit = _angleVariation;
        _startBool = _clockDirection;
        _startAngleInit = _startAngle;
        _startAngleModifier = _angleModifier;
    }

    protected override bool ShotLogicRoutine(IBullet bullet, BulletConfig config)
    {
        if ((_currentBulletCount + 1) % _countToWhip == 0)
        {
            _clockDirection = !_clockDirection;
            _angleModifier = 1 / _angleModifier;
        }

        var angleVariation = _angleVariation;

        if (_clockDirection)
        {
            angleVariation *= -1;
        }

        bullet.gameObject.SetActive(true);
        bullet.ModifySpeed(config.SpeedModifier);

        // For example, with start 0, step 10, modifier 2, counter-clockwise and _countToWhip 2:
        // bullet one fires at 0, then start becomes 10 and step 20. Bullet two flips to clockwise
        // with modifier 0.5, fires at 10, then start becomes -10 and step 10.
        bullet.Shot(_startAngle, float.MinValue);
        _startAngle += angleVariation;
        _angleVariation *= _angleModifier;
        _currentBulletCount++;
        return true;
    }

    public override void OnPatternFinish()
    {
        _angleModifier = _startAngleModifier;
        _clockDirection = _startBool;
        _angleVariation = _startVariationInit;
        _startAngle = _startAngleInit;
        _currentBulletCount = 0;
        base.OnPatternFinish();
    }
}
