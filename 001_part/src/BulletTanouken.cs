/*
 * A bullet that homes on a fixed _destination. Each normalization points its velocity straight at
 * the destination, the base class rescales it to the current speed, and the bullet destroys itself
 * once within _minDistanceToDestination. Copies carry over the destination, threshold and illusion
 * flag only when the reference is also this type.
 */
using UnityEngine;

public class BulletTanouken : BulletBasic
{
    [SerializeField]
    private Vector3 _destination;

    [SerializeField]
    private float _minDistanceToDestination = 0.01f;

    [SerializeField]
    private bool _isIllusion;

    public void SetDestination(Vector2 newDestination)
    {
        _destination = newDestination;
    }

    protected override void NormalizeSpeed()
    {
        // Exactly at the destination the direction is zero, so the base gives a leftward
        // minimum-speed velocity just before the arrival check destroys the bullet.
        _body.velocity = (_destination - transform.position).normalized;
        base.NormalizeSpeed();
        CheckForDestinationArrival();
    }

    private void CheckForDestinationArrival()
    {
        if ((transform.position - _destination).magnitude <= _minDistanceToDestination)
        {
            DestroyThis();
        }
    }

    protected override void CopyValueFrom(BulletBasic refe)
    {
        base.CopyValueFrom(refe);
        var tanoukenRefe = refe as BulletTanouken;

        if (tanoukenRefe == null)
        {
            return;
        }

        _destination = tanoukenRefe._destination;
        _minDistanceToDestination = tanoukenRefe._minDistanceToDestination;
        _isIllusion = tanoukenRefe._isIllusion;
    }
}
