/*
 * Runs one volley as a coroutine. After an optional setup wait it spawns each configured entry
 * _count times, briefly activates each new bullet, then hands it to the subclass's
 * ShotLogicRoutine to aim and fire, destroying it if that returns false. StartLogic restarts the
 * coroutine and raises OnStart. OnEnd is raised when the routine ends, when StopLogic runs, or
 * when the global spawn flag turns off. CanShoot and StartLogic both honour the only-if-no-ball
 * option, and ShootBall caches whether any entry spawns a BulletBall.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using IxvoTec;
using UniRx;
using UnityEngine;

/// <summary>
/// Se encargar de definir los patrones de balas. Se instancian balas en forma de lluvia
/// </summary>
public abstract class BulletPatternBase : MonoBehaviour, IBulletPattern
{
    /// <summary>
    /// Identifica que patrón es el que lanza la bala.
    /// </summary>
    protected bool _shootBall;
    /// <summary>
    /// Marks the ShootBall cache as stale. It is set again on each start and enable, so the next
    /// read rescans _bullets.
    /// </summary>
    protected bool _dirt = true;
    [SerializeField] protected float _setupTime;
    [SerializeField] protected float _finishTime;
    [SerializeField] protected bool _onlyIfNoExistBall;
    [SerializeField] protected bool _ignoreParentRotation;
    [SerializeField] protected bool _isValidAsBallSource = true;

    protected EventSlot<IBulletPattern> _onStart = new EventSlot<IBulletPattern>();
    protected EventSlot<IBulletPattern> _onEnd = new EventSlot<IBulletPattern>();

    [SerializeField] protected List<BulletSpawnInfo> _bullets = new List<BulletSpawnInfo>();

    private CompositeDisposable _disposable = new CompositeDisposable();
    protected abstract bool ShotLogicRoutine(IBullet bullet, BulletConfig config);

    public float SetupTime => _setupTime;
    GameObject IBulletPattern.gameObject => gameObject;
    public IEventRegister<IBulletPattern> OnStart => _onStart;
    public IEventRegister<IBulletPattern> OnEnd => _onEnd;
    public bool ShootBall => GetIsShootBall();

    public bool IsValidAsBallSource => _isValidAsBallSource;

    public bool CanShoot
    {
        get
        {
            // A missing manager or flag does not block shooting; only an existing flag set to
            // false does.
            if (BulletManager.TryGetCanSpawnBulletRS(out var canSpawnBulletsRS) && 
                canSpawnBulletsRS.Value == false)
            {
                return false;
            }

            // With _onlyIfNoExistBall set, shooting waits until no simple ball is registered.
            return !_onlyIfNoExistBall || !BulletManager.HaveSimpleBalls();
        }
    }

    public void StartLogic()
    {
        _dirt = true;

        if (_onlyIfNoExistBall)
        {
            if (BulletManager.HaveSimpleBalls())
            {
                // StopLogic still raises OnEnd when this object is active, so a spawner waiting on
                // this pattern is told it finished.
                StopLogic();
                return;
            }
        }

        if (!isActiveAndEnabled)
        {
            return;
        }
        
        // Starting the coroutine by name lets StopCoroutine(nameof(SpawnRoutine)) find it, so a
        // restart cancels any volley already running.
        StopCoroutine(nameof(SpawnRoutine));
        _onStart.Trigger(this);
        StartCoroutine(nameof(SpawnRoutine));
    }

    protected void OnEnable()
    {
        _dirt = true;
        
        if (BulletManager.TryGetCanSpawnBulletRS(out var canSpawnBulletsRS))
        {
            // When spawning is turned off, every running coroutine here stops and the pattern
            // ends, so its spawner can shoot again once spawning is back on.
            _disposable.Add(
                canSpawnBulletsRS
                    .Subscribe(
                        canSpawn =>
                        {
                            if (!canSpawn)
                            {
                                StopAllCoroutines();
                                _onEnd.Trigger(this);
                            }
                        }
                    )
            );
        }
    }

    protected void OnDisable()
    {
        // Drops the flag subscription; OnEnable subscribes again.
        _disposable.Clear();
    }

    public virtual void StopLogic()
    {
        if (!isActiveAndEnabled)
        {
            return;
        }
        
        StopCoroutine(nameof(SpawnRoutine));

        _onEnd.Trigger(this);
    }

    bool GetIsShootBall()
    {
        if (_dirt)
        {
            // True when any entry's spawner source contains the BulletBall type. Entries with no
            // spawner or no source count as false.
            _shootBall = _bullets.Any(x => x._bullet != null && x._bullet.Source != null && x._bullet.Source.ContaisType<BulletBall>());
            _dirt = false;
        }

        return _shootBall;
    }
    
    public virtual IEnumerator SpawnRoutine()
    {
        bool startExecution = true;

        foreach (var spawnBulletInfo in _bullets)
        {
            // Entries without a source are skipped and do not trigger the setup wait.
            if (spawnBulletInfo._bullet.Source == null)
            {
                continue;
            }

            // The setup wait runs only once, before the first usable entry.
            if (startExecution)
            {
                startExecution = false;
                yield return new WaitForSeconds(_setupTime);
            }
            
            for (int i = 0; i < spawnBulletInfo._count; i++)
            {
                // There are three timings. A positive _shotDelay is waited out unless
                // _sameSpawmTime is set. Otherwise one FixedUpdate is awaited, unless
                // _forceOneFrame is set, which spawns with no wait. For example, _count 3 with
                // _shotDelay 0.1 spreads the bullets 0.1 s apart.
                if (!spawnBulletInfo._sameSpawmTime && spawnBulletInfo._shotDelay > 0)
                {
                    yield return new WaitForSeconds(spawnBulletInfo._shotDelay);
                }
                else if (!spawnBulletInfo._forceOneFrame)
                {
                    yield return new WaitForFixedUpdate();
                }

                var b = spawnBulletInfo._bullet.Spawn(gameObject);
                if (_ignoreParentRotation)
                {
                    b.gameObject.transform.rotation = Quaternion.identity;
                }

                var newBullet = b.gameObject.GetComponent<IBullet>();
                // The bullet is active through one end of frame and then hidden again, so
                // ShotLogicRoutine must reactivate it when it fires.
                newBullet.gameObject.SetActive(true);

                yield return new WaitForEndOfFrame();

                newBullet.gameObject.SetActive(false);
                
                // SpawnCount is the index within this entry and restarts at 0 for each entry.
                BulletConfig config =
                    new BulletConfig() { SpawnCount = i, SpeedModifier = spawnBulletInfo._speedModifier};
                
                if (!ShotLogicRoutine(newBullet, config))
                {
                    newBullet.ForceDestroy();
                }
            }
        }

        // After the finish wait, OnPatternFinish runs before OnEnd, so subclasses reset their
        // state first.
        if (_finishTime > 0)
        {
            yield return new WaitForSeconds(_finishTime);
        }

        OnPatternFinish();
        _onEnd.Trigger(this);
    }

    public virtual void OnPatternFinish()
    {
    }

    public void SetAllBallsSpeedModify(float speedModify)
    {
        foreach (var bulletInfo in _bullets)
        {
            // Overwrites every entry's modifier, which is passed to each later shot through
            // BulletConfig.
            bulletInfo._speedModifier = speedModify;
        }
    }
}

/// <summary>
/// Se encargar de guardar la información para realizar el Spawn de una bala.
/// </summary>
[System.Serializable]
public class BulletSpawnInfo
{
    public BulletSpawner _bullet;
    public bool _sameSpawmTime;
    public bool _forceOneFrame;
    public int _count = 1;
    public float _speedModifier = 1f;
    public float _shotDelay = 0.1f;
}

public class BulletConfig
{
    public int SpawnCount;
    
    [SerializeField] private float _speedModifier;
    public float SpeedModifier
    {
        get
        {
            // Values within 0.01 of zero read as 1 and are stored as 1. A modifier of 0 or 0.005
            // gives 1, while -0.5 stays -0.5.
            if (System.Math.Abs(_speedModifier) < 0.01f)
            {
                _speedModifier = 1;
            }
            return _speedModifier;
        }
        set
        {
            _speedModifier = value;
        }
    }
}
