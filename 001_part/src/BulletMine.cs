/*
 * A mine shot that travels toward a point some random fraction of the way to its aim target. It
 * brakes to a stop there and destroys itself _lifeTimeAfter seconds later. AimShot sets the
 * stopping point and the braking distance. NormalizeSpeed runs each physics step but does nothing
 * until AimShot has set _totalDistance. CleanUp zeroes this state so the instance can be reused.
 */
using IxvoTec;
using UnityEngine;
public class BulletMine : BulletBasic
{
    protected Vector3 target;
    [SerializeField]
    protected float _lifeTimeAfter = 1f;
    //Velocity config
    [SerializeField]
    protected RangeValue _percentToSlow = new RangeValue(0.5f, 0.5f);
    [SerializeField]
    protected RangeValue _percentToStop = new RangeValue(1f, 1f);
    protected float _startMinSpeed;
    protected float _totalDistance;
    protected float _targetDistance;
    protected float _currentDistance;
    protected float _acceleration;
    private bool _startSlow;
    protected Vector3 _vectorDistance;

    private void OnMineStopped()
    {
        _totalDistance = 0f;
        Invoke("DestroyThis", _lifeTimeAfter);
    }

    protected override void NormalizeSpeed()
    {
        // Zero means the mine has not been aimed yet or has already stopped. OnMineStopped sets
        // this back to zero, so a stop is handled only once.
        if(_totalDistance == 0)
        {
            return;
        }

        _currentDistance = _totalDistance - Vector3.Distance(target, transform.position);

        // Braking starts once the next step would pass _targetDistance. Example: a total of 10
        // with a slow fraction of 0.5 starts braking after 5 units.
        if (_currentDistance + (_body.velocity.magnitude * Time.fixedDeltaTime) >= _targetDistance)
        {
            if (!_startSlow)
            {
                // a = -v²/(2d) is the constant deceleration that stops within distance d, scaled
                // here to a per-step change. Example: v 4 and d 2 give -4 per second, or -0.08 per
                // step at 0.02 seconds.
                _acceleration = -(_body.velocity.magnitude * _body.velocity.magnitude) / (Vector3.Distance(target, transform.position)) / 2;
                _acceleration *= Time.fixedDeltaTime;
                _startSlow = true;
            }

            // Speed is clamped at zero so braking cannot reverse the mine.
            _speed.Value = Mathf.Max(0f, (_speed.Value + _acceleration));
        }

        _body.velocity = _body.velocity.normalized * _speed.Value;

        if(_body.velocity == Vector2.zero && !this._destroying)
        {
            OnMineStopped();
        }
    }

    public override void AimShot(Vector2 targetPosition, float speed = float.MinValue)
    {
        base.AimShot(targetPosition, speed);
        // The speed may brake below the minimum shot speed, down to a stop.
        _speed = new LimitedFloat(0f, _speed.Max, _speed.Value);
        Vector3 target2d = targetPosition.ToVector3(transform.position.z);

        float distToStop = _percentToStop.GetRandomValue();

        // Example: a fraction of 1 stops exactly at the target, and 0.5 stops halfway there.
        target = transform.position + (target2d - transform.position) * distToStop;

        _totalDistance = Vector3.Distance(target, transform.position);
        _targetDistance = _totalDistance * _percentToSlow.GetRandomValue();
        return;
    }

    public override void CleanUp(GameObject reference)
    {
        base.CleanUp(reference);

        _currentDistance = 0;
        _totalDistance = 0;
        _targetDistance = 0;
        _acceleration = 0;
        _startSlow = false;
    }
}
