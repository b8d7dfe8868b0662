/*
 * Rigidbody2D projectile base class. It registers with BulletManager on enable and disable, and it
 * holds the body's speed at _speed.Value every physics step. After damage callbacks it destroys
 * itself shortly afterwards, depending on two flags. The Shot overloads turn an angle or a target
 * into a direction, then fix the speed and rotation. CleanUp resets a reused instance from a
 * reference GameObject through the virtual CopyValueFrom, which subclasses extend, and then raises
 * OnReset. Awake must run before any velocity method, because _body is assigned there.
 */
using System.Collections;
using IxvoTec;
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class BulletBasic : WorldObject, IBullet
{
    [SerializeField]
    protected int _damage = 1;

    [SerializeField]
    protected LimitedFloat _speed = new LimitedFloat(1f, float.MaxValue, 1f);

    [SerializeField]
    protected bool _destroyOnDoDamage = true;

    [SerializeField]
    protected bool _destroyOnTryDoDamage = true;

    [SerializeField]
    private GameObject _owner;

    [SerializeField]
    protected bool _ignoreBallList = false;

    [SerializeField]
    protected float _shotAngleOffset = 0f;

    protected Rigidbody2D _body;

    protected Vector3 _targetPosition;

    /// <summary>
    /// When this is false, FixedUpdate leaves the velocity entirely to physics.
    /// </summary>
    protected bool normalizeSpeed = true;

    private EventSlot<IBullet> _onReset = new EventSlot<IBullet>();

    public LimitedFloat Speed { get
        {
            return _speed;
        }
    }

    public IEventRegister<IBullet> OnReset { get { return _onReset; } }
    public bool IgnoreBallList { get
        {
            return _ignoreBallList;
        }
    }

    public bool DestroyOnDamage { get => _destroyOnDoDamage; set => _destroyOnDoDamage = value; }

    protected virtual void Awake()
    {
        _body = GetComponent<Rigidbody2D>();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        BulletManager.OnBulletEnable(this);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // The manager is not notified while the application is quitting.
        if(!_isApplicationQuitting)
        {
            BulletManager.OnBulletDisable(this);
        }
    }

    public void SetSpeedNormalization(bool value)
    {
        normalizeSpeed = value;
    }

    protected virtual void FixedUpdate()
    {
        NormalizeSpeed();
    }

    protected virtual void NormalizeSpeed()
    {
        if(normalizeSpeed)
        {
            // Normalizing a zero vector gives zero, so a stopped body stays stopped here. The
            // check below restarts it leftward at the minimum speed.
            _body.velocity = _speed.Value * _body.velocity.normalized;
            if (_body.velocity == Vector2.zero)
            {
                _body.velocity = Vector2.left * _speed.Min;
            }
        }
    }

    protected virtual void NormalizeRotation()
    {
        var dir = _body.velocity;
        // Example: velocity (0, 1) gives 90 degrees, so the object's right axis points along its
        // motion.
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
    }

    public void SetOwner(GameObject owner)
    {
        _owner = owner;
    }

    public GameObject GetOwner()
    {
        return _owner;
    }

    public virtual void OnTryDamage(DamageInfo damageInfo)
    {
        if (_destroyOnTryDoDamage)
        {
            // Destruction is delayed by the coroutine's short wait instead of happening inside the
            // damage callback.
            StartCoroutine("WaitUpdateAndDestroy");
        }
    }

    public virtual void OnDoDamage(DamageInfo damageInfo)
    {
        // When both flags are set, OnTryDamage has already scheduled destruction, so nothing is
        // started here. The activeSelf check matters because Unity cannot start a coroutine on an
        // inactive object.
        if (_destroyOnDoDamage && !_destroyOnTryDoDamage && gameObject.activeSelf)
        {
            StartCoroutine("WaitUpdateAndDestroy");
        }
    }

    private IEnumerator WaitUpdateAndDestroy()
    {
        // The wait lasts one frame's deltaTime in seconds.
        yield return new WaitForSeconds(Time.deltaTime);
        DestroyThis();
    }

    public virtual void Shot(float angle, float speed = float.MinValue)
    {
        Vector2 direction = Quaternion.AngleAxis(angle, Vector3.forward) * Vector3.right;
        Shot(direction, speed);
    }

    public virtual void AimShot(Vector2 targetPosition, float speed = float.MinValue)
    {
        Vector2 direction = targetPosition - (Vector2)transform.position;

        Shot(direction, speed);
    }

    public virtual void Shot(Vector2 direction, float speed = float.MinValue)
    {
        // float.MinValue is the sentinel for "no speed given", and it maps to _speed.Min.
        if (speed == float.MinValue)
        {
            speed = _speed.Min;
        }
        
        // When normalization is on, NormalizeSpeed then rescales to _speed.Value, so the given
        // speed only persists with normalization off. A zero direction ends up moving left at the
        // minimum speed.
        _body.velocity = direction.normalized * speed;
        NormalizeSpeed();
        NormalizeRotation();
    }

    public virtual void ModifySpeed(float speedModifier)
    {
        // The scaled speed is applied to the body immediately, without waiting for the next
        // physics step.
        _speed.Value *= speedModifier;
        NormalizeSpeed();
    }

    public virtual void DisableCollisionWith(Collider2D obj)
    {
        Physics2D.IgnoreCollision(GetComponent<Collider2D>(), obj, true);
    }

    public T CreateBulletFromBullet<T>(T prefab) where T : BulletBasic
    {
        // The clone spawns with the same position, rotation and parent, then takes owner and
        // values from this bullet.
        T bullet = Instantiate(prefab, transform.position, transform.rotation, transform.parent);

        bullet.UpdateFromReference(this);

        return bullet;
    }

    public void UpdateFromReference<T>(T reference) where T : BulletBasic
    {
        SetOwner(reference.GetOwner());
        CopyValueFrom(reference);
    }

    public void CopyValueFrom(IBullet other)
    {
        // The method returns without changes when the other bullet carries no BulletBasic
        // component.
        if(other.gameObject == null)
        {
            return;
        }

        BulletBasic otherBasic = other.gameObject.GetComponent<BulletBasic>();

        if (otherBasic == null)
        {
              return;
        }

        // This resolves to the protected overload, which copies settings and velocity. The
        // following lines set velocity and owner again and then renormalize.
        CopyValueFrom(otherBasic);
        _body.velocity = otherBasic._body.velocity;
        _owner = otherBasic._owner;
        NormalizeSpeed();
    }

    public override void CleanUp(GameObject reference)
    {
        base.CleanUp(reference);
        
        // OnReset is raised only when the reference carries a BulletBasic.
        BulletBasic bullet = reference.GetComponent<BulletBasic>();

        if(bullet == null)
        {
            return;
        }

        CopyValueFrom(bullet);
        _onReset.Trigger(this);
    }

    protected virtual void CopyValueFrom(BulletBasic refe)
    {
        _destroyOnDoDamage = refe._destroyOnDoDamage;
        _destroyOnTryDoDamage = refe._destroyOnTryDoDamage;
        _damage = refe._damage;
        _speed = refe._speed;
        transform.rotation = refe.transform.rotation;
        transform.position = refe.transform.position;
        gameObject.layer = refe.gameObject.layer;
        _owner = refe._owner;
        SetVelocity(refe.GetVelocity());
    }

    /// <summary>
    /// This matches CopyValueFrom but leaves both destroy flags and the body velocity untouched.
    /// </summary>
    public void CopyValuesWithoutDestroyAndVelocityConfigs(BulletBasic refe)
    {
        _damage = refe._damage;
        _speed = refe._speed;
        transform.rotation = refe.transform.rotation;
        transform.position = refe.transform.position;
        gameObject.layer = refe.gameObject.layer;
        _owner = refe._owner;
    }

    public void SetVelocity(Vector2 newVelocity)
    {
        _body.velocity = newVelocity;
    }

    public Vector2 GetVelocity()
    {
        return _body.velocity;
    }

    public Vector2 GetDirection()
    {
        return _body.velocity.normalized;
    }
}
