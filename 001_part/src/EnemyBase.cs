/*
 * Shared enemy behaviour built on CharacterBehaviour. It registers with EnemyManager one frame-end
 * after being enabled and unregisters on disable. It reports deaths to EnemyManager and, unless
 * _customDestroy is set, destroys itself on death. The _triggedEnemyEnable flag ties registration
 * and unregistration together, so only an enemy that was actually registered is removed.
 * Subclasses extend it by overriding GiveBalls, which EnemyManager uses to track ball shooters,
 * and OnDamageTaken.
 */
using System.Collections;
using UnityEngine;

public class EnemyBase : CharacterBehaviour, IEnemy
{
    [SerializeField]
    protected bool _disableMoveOnHit;
    [SerializeField]
    protected bool _customDestroy;

    protected WaveObject _waveObjectBehaviour;
    protected bool _triggedEnemyEnable;

    private BaseProfile _profile;

    public IMotor Motor { get { return _motor; } }
    public WaveObject WaveObject { get { return _waveObjectBehaviour; } }
    /// <summary>
    /// Looked up lazily and cached on first access.
    /// </summary>
    public BaseProfile Profile { get { return _profile ?? (_profile = GetComponent<BaseProfile>()); } }

    public bool IsSame(IEnemy enemy)
    {
        // Enemies count as the same when their profile ids match ignoring case.
        return enemy.Profile.Id.ToLowerInvariant() == Profile.Id.ToLowerInvariant();
    }

    protected override void Awake()
    {
        base.Awake();

        _waveObjectBehaviour = GetComponent<WaveObject>();

        _damageableBehaviour.OnDamageTaken.Register(OnDamageTaken);
        _damageableBehaviour.OnDie.Register(damageInfo =>
        {
            // The death is reported before the optional destroy.
            EnemyManager.OnEnemyDie(damageInfo, this);
            if (!_customDestroy)
            {
                DestroyThis();
            }
        });
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        StartCoroutine("WaitAndTriggerEnemyEnable");
    }

    private IEnumerator WaitAndTriggerEnemyEnable()
    {
        // Reset before waiting, so a disable that comes before the end of the frame does not
        // unregister an enemy that was never registered.
        _triggedEnemyEnable = false;
        yield return new WaitForEndOfFrame();
        _triggedEnemyEnable = true;
        EnemyManager.OnEnemyEnable(this);
    }

    protected override void OnDisable()
    {
        // Stops a registration still pending when the enemy is disabled in the same frame it was
        // enabled.
        StopCoroutine("WaitAndTriggerEnemyEnable");
        base.OnDisable();
        // Unregistration is skipped while the application is quitting.
        if (!_isApplicationQuitting && _triggedEnemyEnable)
        {
            EnemyManager.OnEnemyDisable(this);
        }
    }
    GameObject IEnemy.gameObject
    {
        get { return gameObject; }
    }

    public virtual bool GiveBalls()
    {
        return false;
    }

    public override void CleanUp(GameObject reference)
    {
        base.CleanUp(reference);
        var tempEnemyBase = reference.GetComponent<EnemyBase>();
        if (tempEnemyBase == null)
        {
            return;
        }
        var tempProfile = Profile;
        // Passes this enemy's profile by ref to the reference enemy's profile Clone. That call
        // returns early when the reference has no EnemyBase.
        tempEnemyBase.Profile.Clone(ref tempProfile);
    }

    protected virtual void OnDamageTaken(DamageInfo damageInfo)
    {
        if (_disableMoveOnHit)
        {
            // With _disableMoveOnHit set, any damage takes the enemy out of its wave.
            _waveObjectBehaviour.RemoveFromWave();
        }
    }
}
