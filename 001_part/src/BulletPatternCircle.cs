/*
 * Fires each bullet at _startAngle plus _angleVariation times its spawn index, turning the
 * negative way when _clockDirection is set.
 */
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Lanza balas en todas direcciones. Tipo un rayo de sol.
/// </summary>
public class BulletPatternCircle : BulletPatternBase
{
    [Header("Circle Bullet Pattern")]
    [SerializeField] protected float _startAngle;
    [SerializeField] protected float _angleVariation;
    [SerializeField] protected bool _clockDirection = true;
    
    protected override bool ShotLogicRoutine(IBullet bullet, BulletConfig config)
    {
        // With _startAngle 0, _angleVariation 30 and SpawnCount 2, the offset is 60, so a
        // clockwise shot goes at -60 degrees.
        var angleVariation = _angleVariation * config.SpawnCount;

        if (_clockDirection)
        {
            angleVariation *= -1;
        }
        
        bullet.gameObject.SetActive(true);
        bullet.ModifySpeed(config.SpeedModifier);
        
        bullet.Shot(_startAngle + angleVariation, float.MinValue);
        return true;
    }
}
