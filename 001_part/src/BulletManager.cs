/*
 * Tracks live bullets, which register and unregister themselves through the enable and disable
 * hooks. Balls go into one of two lists according to IgnoreBallList, and other bullets go into a
 * third. UpdateBallsStates runs on each ball disable, on each mass destruction and on
 * EnemyManager's ball-shooter removal event. It prunes stale balls and, when no ball is left to
 * play with and no ball source remains, fires the configured global event. Static queries read
 * these lists, and the spawn flag is exposed so patterns can gate their shots.
 */
using System.Collections.Generic;
using System.Linq;
using IxvoTec;
using UnityEngine;

/// <summary>
/// Se encarga de la gestión de las balas que están activas.
/// </summary>
public class BulletManager : Singleton<BulletManager>
{
    [SerializeField] protected List<BulletBall> _basicBallList = new List<BulletBall>();
    [SerializeField] protected List<BulletBall> _othersBallList = new List<BulletBall>();
    [SerializeField] protected List<BulletBasic> _nonBallBullets = new List<BulletBasic>();

    [SerializeField] protected EventSlot<IBullet> _onCreateBullet;
    [SerializeField] private GlobalEvent _globalEventWhenNotHaveBalls;
    [SerializeField] private BoolReactiveScriptable _canSpawnBulletsRS;

    /// <summary>
    /// Returns false when no instance or no flag exists, so callers can skip the spawn gate instead
    /// of reading through a null.
    /// </summary>
    public static bool TryGetCanSpawnBulletRS(out BoolReactiveScriptable canSpawnBulletsRS)
    {
        if (Instance == null)
        {
            canSpawnBulletsRS = null;
            return false;
        }
        
        canSpawnBulletsRS = Instance._canSpawnBulletsRS;
        
        return canSpawnBulletsRS != null;
    }


    /// <summary>
    /// Evento invocado cuando se crea una bala
    /// </summary>
    public static EventSlot<IBullet> OnCreateBullet
    {
        get
        {
            // The slot is created on first access, so registrations never hit a null slot even
            // when none was assigned in the inspector.
            if (Instance._onCreateBullet == null)
            {
                Instance._onCreateBullet = new EventSlot<IBullet>();
            }
            return Instance._onCreateBullet;
        }
    }


    public void Start()
    {
        // The handler is registered together with a condition that becomes true once this manager
        // is no longer active and enabled.
        EnemyManager.Instance.OnRemoveBallShootersEvent.Register(UpdateBallsStates, () => !isActiveAndEnabled);
    }

    private void UpdateBallsStates()
    {
        if (_instance == null || !_instance.isActiveAndEnabled)
        {
            return;
        }

        // While enemies remain and at least one ball is listed, only destroyed or inactive balls
        // are pruned and the method returns. The global event is considered only when there are no
        // enemies or no listed balls.
        if (EnemyManager.HaveAnyEnemy())
        {
            if (_instance._othersBallList.Any() || _instance._basicBallList.Any())
            {
                if (_othersBallList.Any())
                {
                    ValidateAndRemoveBallFromList(_othersBallList);
                }

                if (_basicBallList.Any())
                {
                    ValidateAndRemoveBallFromList(_basicBallList);
                }
                return;
            }
        }
        
        // With no enemies or no balls, the event is still held back while EnemyManager reports a
        // ball source, or when no event is assigned.
        if (_instance._globalEventWhenNotHaveBalls == null || EnemyManager.HaveBallSource())
        {
            return;
        }
        
        _instance._globalEventWhenNotHaveBalls.Trigger(_instance);
    }

    void ValidateAndRemoveBallFromList(List<BulletBall> ballList)
    {
        // ToList takes a snapshot of the matches first, so removing from ballList does not change
        // the collection being enumerated.
        foreach (var bullet in ballList.Where((x) => x == null || !x.gameObject.activeInHierarchy).ToList())
        {
            ballList.Remove(bullet);
        }
    }
    
    public static bool HaveSimpleBalls()
    {
        return Instance._basicBallList.Count > 0;
    }

    public static bool HaveAnyBall()
    {
        return Instance._basicBallList.Count + Instance._othersBallList.Count > 0;
    }
    
    public static List<BulletBall> GetBalls()
    {
        // Union also drops a ball that appears in both lists.
        return Instance._basicBallList.Union(Instance._othersBallList).ToList();
    }

    public static void DestroyBulletsWithLayer(LayerMask layerMask, SpawnSource effectOnDestroy = null)
    {
        var bullets = FindObjectsOfType<BulletBasic>();

        foreach (var bullet in bullets.ToList())
        {
            // Bullets whose layer is in the mask are kept. Every other active bullet is destroyed,
            // after the optional effect is spawned at its position.
            if (bullet.isActiveAndEnabled && !layerMask.Contains(bullet.gameObject.layer))
            {
                if (effectOnDestroy != null)
                {
                    SpawnInfo spawnInfo = new SpawnInfo();
                    spawnInfo.SetPosition(bullet.transform.position);

                    effectOnDestroy.Spawn(spawnInfo);
                }
                
                bullet.DestroyThis();
            }
        }

        Instance.UpdateBallsStates();
    }

    public static void OnBulletEnable(BulletBasic bullet)
    {
        // Balls are tracked by OnBallBulletEnable instead, so they never enter the non-ball list.
        if (bullet is BulletBall)
        {
            return;
        }

        Instance._nonBallBullets.Add(bullet);
    }

    public static void OnBulletDisable(BulletBasic bullet)
    {
        // This checks the backing field, so a disable that happens after the manager is gone does
        // nothing.
        if (_instance == null)
        {
            return;
        }
        
        Instance._nonBallBullets.Remove(bullet);
    }
    
    public static void OnBallBulletEnable(BulletBall bulletBasic)
    {
        if (bulletBasic.IgnoreBallList)
        {
            Instance._othersBallList.Add(bulletBasic);
            return;
        }
        
        Instance._basicBallList.Add(bulletBasic);
    }

    public static void OnBallBulletDisable(BulletBall bulletBasic)
    {
        if (_instance == null)
        {
            return;
        }
        
        // Removal uses the same IgnoreBallList test as OnBallBulletEnable, so a ball is removed
        // from the list it was added to only if the flag is unchanged.
        if (bulletBasic.IgnoreBallList)
        {
            Instance._othersBallList.Remove(bulletBasic);
        }
        else
        {
            Instance._basicBallList.Remove(bulletBasic);
        }
        
        Instance.UpdateBallsStates();
    }
}
