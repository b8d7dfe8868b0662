/*
 * A singleton registry of live enemies. EnemyBase registers itself on enable and unregisters on
 * disable; enemies whose GiveBalls is true are also kept in _ballShooters. On enemy death it
 * credits the killing hero, increments the shared kill counter and raises OnEnemyKillEvent. Static
 * queries return false when no instance is active. DestroyAllEnemies kills or force-destroys
 * everything tracked and then empties the list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EnemyManager : Singleton<EnemyManager>
{
    [SerializeField]
    protected List<EnemyBase> _allEnemies = new List<EnemyBase>();
    [SerializeField]
    protected List<EnemyBase> _ballShooters = new List<EnemyBase>();
    [SerializeField]
    private IntReactiveScriptable _totalEnemiesKilled;
    public VoidGameEvent OnRemoveBallShootersEvent = new VoidGameEvent();
    public EnemyBaseGameEvent OnEnemyEnableEvent = new EnemyBaseGameEvent();
    public EnemyBaseGameEvent OnEnemyKillEvent = new EnemyBaseGameEvent();

    public static bool HaveBallSource()
    {
        // Answers false rather than touching the instance when it is missing or disabled.
        if (_instance == null || !_instance.isActiveAndEnabled)
        {
            return false;
        }
        return Instance._ballShooters.Any();
    }

    public static bool HaveAnyEnemy()
    {
        if (_instance == null || !_instance.isActiveAndEnabled)
        {
            return false;
        }

        return Instance._allEnemies.Count > 0;
    }

    /// <summary>
    /// Resolves the hero responsible for a hit. It checks the attacker itself first, then the
    /// source of a DamageTrigger, then the owner of a BulletBasic.
    /// </summary>
    private HeroController GetHeroControllerInAttacker(GameObject attacker)
    {
        HeroController heroController = attacker.GetComponent<HeroController>();
        if (heroController == null)
        {
            DamageTrigger damageTrigger = attacker.GetComponent<DamageTrigger>();
            // A DamageTrigger with no source falls through to the bullet check instead of
            // stopping.
            if (damageTrigger != null && damageTrigger.From() != null)
            {
                heroController = damageTrigger.From().GetComponent<HeroController>();
            }
            else
            {
                BulletBasic bulletBasic = attacker.GetComponent<BulletBasic>();
                if (bulletBasic != null && bulletBasic.GetOwner() != null)
                {
                    heroController = bulletBasic.GetOwner().GetComponent<HeroController>();
                }
            }
        }

        return heroController;
    }

    public static void OnEnemyEnable(EnemyBase enemyBase)
    {
        // GiveBalls is evaluated at enable and again at disable, so both lists follow its value at
        // those two moments.
        if (enemyBase.GiveBalls())
        {
            Instance._ballShooters.Add(enemyBase);
        }

        Instance._allEnemies.Add(enemyBase);
        // The event carries the enemy that was just added.
        Instance.OnEnemyEnableEvent.Setup(enemyBase);
        Instance.OnEnemyEnableEvent.Trigger();
    }

    public static void OnEnemyDisable(EnemyBase enemyBase)
    {
        if (_instance == null || !_instance.isActiveAndEnabled)
        {
            return;
        }
        if (enemyBase.GiveBalls())
        {
            Instance._ballShooters.Remove(enemyBase);
            // Listeners are told whenever a ball shooter is removed.
            Instance.OnRemoveBallShootersEvent.Trigger();
        }

        Instance._allEnemies.Remove(enemyBase);
    }

    public void DestroyAllEnemies()
    {
        // Iterates from the end so any removal from _allEnemies during the loop does not skip the
        // remaining entries.
        for (int i = Instance._allEnemies.Count - 1; i >= 0; i--)
        {
            var enemie = Instance._allEnemies[i];
            if (enemie != null)
            {
                var damageableBehaviour = enemie.GetDamageableBehaviour();
                // Mortal enemies inside the level limits take damage equal to their current Hp
                // with a null attacker. That goes through the normal damage logic, and OnEnemyDie
                // then credits no hero.
                if (AutoCorrectLevelLimits.InsideLimits(enemie.gameObject, false) && 
                    !damageableBehaviour.Immortal)
                {
                    var damageInfo = DamageInfo.CreateDamageInfo(damageableBehaviour.Hp, null, null, AttackType.None);
                    enemie.GetDamageableBehaviour().ProcessDamageLogic(damageInfo);
                }
                else if (!damageableBehaviour.Immortal || enemie.Profile.Id.Equals("InvulnerableBlock"))
                {
                    enemie.ForceDestroy();
                }
            }
        }
        // The list is cleared even for enemies that were left alive.
        _allEnemies.Clear();
    }

    public static void OnEnemyDie(DamageInfo damageInfo, EnemyBase enemyBase)
    {
        // Only checks that an instance exists, unlike the enable checks in the static queries.
        if(_instance == null)
        {
            return;
        }
        if (damageInfo.Attacker != null)
        {
            var heroController = Instance.GetHeroControllerInAttacker(damageInfo.Attacker);
            if(heroController != null)
            {
                heroController.LevelStatistics.OnKillEnemy();
            }
        }

        // The kill count rises on every reported death, with or without a credited hero.
        Instance._totalEnemiesKilled.SetValue(Instance._totalEnemiesKilled.Value + 1);
        Instance.OnEnemyKillEvent.Setup(enemyBase);
        Instance.OnEnemyKillEvent.Trigger();
    }
}
