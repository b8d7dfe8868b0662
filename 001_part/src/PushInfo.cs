/*
 * Carries one push from the object that causes it to the object that receives it: force,
 * direction, optional deceleration time and the HurtPlayerBuddy flag. Instances come only from
 * CreatePushInfo, and To stays null until the receiving TakePushBehaviour fills it in.
 */
using UnityEngine;

public class PushInfo
{
    private GameObject _from;
    public GameObject From { get { return _from; } }
    private GameObject _to;
    public GameObject To { get { return _to; } }
    private float _pushForce;
    public float PushForce { get { return _pushForce; } }
    /// <summary>
    /// Negative infinity means no deceleration time was chosen; HaveDecelerationTime and
    /// TakePushBehaviour test for exactly this value.
    /// </summary>
    private float _decelerationTime = Mathf.NegativeInfinity;
    public float DecelerationTime { get { return _decelerationTime; } }
    private Vector2 _direction;
    public Vector2 Direction { get { return _direction; } }
    private bool _hurtPlayerBuddy;
    public bool HurtPlayerBuddy { get { return _hurtPlayerBuddy; } }

    /// <summary>
    /// False until SetToInfo is called with a non-null object.
    /// </summary>
    public bool HaveToInfo { get { return _to != null; } }

    public bool HaveDecelerationTime { get { return !_decelerationTime.Equals(Mathf.NegativeInfinity); } }

    private PushInfo()
    {
    }

    public static PushInfo CreatePushInfo(GameObject from, float pushForce, Vector2 direction)
    {
        PushInfo pushInfo = new PushInfo();
        pushInfo.SetPushInitialInfo(from, pushForce, direction);

        return pushInfo;
    }

    public void SetPushInitialInfo(GameObject from, float pushForce, Vector2 direction)
    {
        _from = from;
        _pushForce = pushForce;
        _direction = direction;
    }

    public void SetToInfo(GameObject to)
    {
        _to = to;
    }

    public void SetDecelerationTimeInfo(float decelarationTime)
    {
        _decelerationTime = decelarationTime;
    }

    public void SetHurtPlayerBuddy(bool hurtPlayerBuddy)
    {
        _hurtPlayerBuddy = hurtPlayerBuddy;
    }
}
