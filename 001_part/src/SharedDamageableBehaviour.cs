/*
 * Parent damageable whose hp is shared by the child damageables in its list. In Awake, each child
 * is given CustomTakeDamage as its custom take-damage callback, which routes the child's damage
 * into this parent's ProcessDamageLogic. Try-damage and damage events raised by a child are raised
 * again on the parent. For children not marked UseOwnDamageableForDestroy, the parent's
 * try-damage, damage and die events are also passed down to the child, and _cascading stops a
 * passed-down event from coming back up. Children can be forced to die once the shared Hp reaches
 * a threshold, and the parent's die event is raised at the end of the frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
    
using UnityEngine;

public class SharedDamageableBehaviour : DamageableBehaviour
{
    [SerializeField] private List<SharedDamageableConfig> _damageableBehavioursConfig;
    [SerializeField] private bool _acceptDamageInHimself = true;
    /// <summary>
    /// This is true only while ProcessCascateEvent triggers a child event, so the child's own
    /// re-raise handlers ignore that event.
    /// </summary>
    private bool _cascading;
		
    protected override void Awake()
    {
        base.Awake();
        SetCustomConfigForBehaviours();
    }

    private void SetCustomConfigForBehaviours()
    {
        for (int i = 0; i < _damageableBehavioursConfig.Count; i++)
        {
            SharedDamageableConfig damageableConfig = _damageableBehavioursConfig[i];
            DamageableBehaviour damageableToConfig = damageableConfig.DamageableBehaviour;
            
            damageableToConfig.SetCustomTakeDamage(CustomTakeDamage);
            // A dead child is removed from the list, so later threshold checks, immortality calls
            // and GetInternalDamageableObjects skip it.
            damageableToConfig.OnDie.Register(damageInfo =>
            {
                _damageableBehavioursConfig.Remove(damageableConfig);
            });
            
            damageableToConfig.OnTryDamageTaken.Register(damageInfo =>
            {
                // An event this parent forwarded down is not sent back up, which would loop.
                if (_cascading) return;
                OnTryDamageTaken.Setup(damageInfo);
                OnTryDamageTaken.Trigger();
            });
            damageableToConfig.OnDamageTaken.Register(damageInfo =>
            {
                if (_cascading) return;
                OnDamageTaken.Setup(damageInfo);
                OnDamageTaken.Trigger();
            });
			
            if (!damageableConfig.UseOwnDamageableForDestroy)
            {
                // The second argument is CheckRegisterEventIsInvalid, which reports true once the
                // child is destroyed or is inactive in the hierarchy.
                OnTryDamageTaken.Register(damageInfo =>
                {
                    // damageableToConfig is declared inside the loop, so each closure targets its
                    // own child; ref passes the child's own event field.
                    ProcessCascateEvent(damageInfo, damageableToConfig, ref damageableToConfig.OnTryDamageTaken);
                }, () => CheckRegisterEventIsInvalid(damageableToConfig));
                
                OnDamageTaken.Register(damageInfo=>
                {
                    ProcessCascateEvent(damageInfo, damageableToConfig, ref damageableToConfig.OnDamageTaken);
                }, ()=>CheckRegisterEventIsInvalid(damageableToConfig));
                
                OnDie.Register(damageInfo=>
                {
                    ProcessCascateEvent(damageInfo, damageableToConfig, ref damageableToConfig.OnDie);
                }, () => CheckRegisterEventIsInvalid(damageableToConfig));
            }
        }
    }

    private void ProcessCascateEvent(DamageInfo damageInfo,DamageableBehaviour damageableToConfig, ref DamageInfoGameEvent damageEvent)
    {
        // This skips the child that was itself damaged: that child already raised the event, and
        // passing it down again would fire that child's event twice.
        if (damageInfo.Damaged.gameObject.Equals(damageableToConfig.gameObject)) return;
        // The flag is set only around Trigger, so the child handlers registered above return early
        // during this call.
        _cascading = true;
        damageEvent.Setup(damageInfo);
        damageEvent.Trigger();
        _cascading = false;
    }

    private bool CheckRegisterEventIsInvalid(DamageableBehaviour damageableBehaviour)
    {
        return damageableBehaviour == null ||
               !damageableBehaviour.gameObject.activeInHierarchy;
    }

    public override bool ProcessDamageLogic(DamageInfo damageInfo)
    {
        if (IsDie) return false;
        
        // A null Damaged is treated as a hit on the parent itself. It is refused while
        // _acceptDamageInHimself is off.
        if (damageInfo.Damaged == null)
        {
            if (!_acceptDamageInHimself) return false;
			
            UpdateDamageInfoWithMyInfos(damageInfo);
        }
       
        bool isHited = false;
        // Try-damage fires before the immortality and CanTakeDamage checks, so listeners also see
        // attempts that are then rejected.
        OnTryDamageTaken.Setup(damageInfo);
        OnTryDamageTaken.Trigger();
            
        if (!CanTakeDamage(damageInfo) || _immortal) return isHited;

        // OnWillDie is raised before any damage is applied.
        if (WillDie(damageInfo))
        {
            OnWillDie.Setup(damageInfo);
            OnWillDie.Trigger();
        }
                
        if (_customTakeDamage != null)
        {
            isHited = _customTakeDamage.Invoke(damageInfo, TakeDamage);
        }
        else
        {
            isHited = TakeDamage(damageInfo);
        }

        if (isHited)
        {
		    // Example: a config with SharedHpValueToDestroy 5 and DestroyWhenSharedHpChange set
		    // has its child forced to die on the first successful hit that leaves the shared Hp at
		    // 5 or below. The check runs again on every later successful hit.
		    List<SharedDamageableConfig> destroyWhenChangeConfigs = _damageableBehavioursConfig.FindAll(x => x.DestroyWhenSharedHpChange);
            for (int i = 0; i < destroyWhenChangeConfigs.Count; i++)
            {
                SharedDamageableConfig sharedDamageableConfig = destroyWhenChangeConfigs[i];
                if (Hp <= sharedDamageableConfig.SharedHpValueToDestroy)
                {
                    sharedDamageableConfig.DamageableBehaviour.ForceDie();
                }
            }

            
            
            _lastDamageSource = damageInfo.DamageSource;
            _lastDamageTimer = Time.time;
            
            OnDamageTaken.Setup(damageInfo);
            OnDamageTaken.Trigger();

            if (Hp <= 0)
            {
                // Death is deferred to a coroutine so that OnDie fires at the end of the frame,
                // after the rest of this hit has been handled.
                StartCoroutine(CallOnDieInNextFrame(damageInfo));
            }
        }

        return isHited;
    }

    private IEnumerator CallOnDieInNextFrame(DamageInfo damageInfo)
    {
        yield return new WaitForEndOfFrame(); 
        OnDie.Setup(damageInfo);
        OnDie.Trigger();
    }

    /// <summary>
    /// Runs when a child is hit. The shared logic always runs first. The child's default TakeDamage
    /// also runs, but only when the hit landed on a child flagged UseOwnDamageableForDestroy, so
    /// that child loses its own hp as well; other children only affect the shared Hp.
    /// </summary>
    private bool CustomTakeDamage(DamageInfo damageInfo, Func<DamageInfo, bool> damagedDefaultTakeDamage)
    {
        bool damagedProcessDamageSuccess = ProcessDamageLogic(damageInfo);

        if (damagedProcessDamageSuccess &&
            !damageInfo.Damaged.Equals(gameObject))
        {
            SharedDamageableConfig sharedDamageableConfig = _damageableBehavioursConfig
                .Find(x => x.DamageableBehaviour.gameObject.Equals(damageInfo.Damaged));
            if (sharedDamageableConfig != null && sharedDamageableConfig.UseOwnDamageableForDestroy)
            {
                    damagedDefaultTakeDamage.Invoke(damageInfo);
            }
        }

        return damagedProcessDamageSuccess;
    }

    /// <summary>
    /// Immortality is passed on to every listed child, and any ProcessTemporarilyImmortality
    /// coroutine started by name is stopped.
    /// </summary>
    public override void SetImmortality(bool immortality)
    {
        _immortal = immortality;

        for (int i = 0; i < _damageableBehavioursConfig.Count; i++)
        {
            _damageableBehavioursConfig[i].DamageableBehaviour.SetImmortality(_immortal);
        }

        StopCoroutine("ProcessTemporarilyImmortality");
    }

    public override void EnableTemporarilyImmortality(float immortalityTime)
    {
        // While permanent immortality is on, a request for timed immortality is ignored.
        if (_immortal) return;

        for (int i = 0; i < _damageableBehavioursConfig.Count; i++)
        {
            _damageableBehavioursConfig[i].DamageableBehaviour.EnableTemporarilyImmortality(immortalityTime);
        }

        StopCoroutine("ProcessTemporarilyImmortality");

        // Unity cannot start a coroutine on an inactive GameObject, so the timer is skipped there,
        // although the children were still given their timed immortality.
        if (gameObject.activeInHierarchy)
            StartCoroutine("ProcessTemporarilyImmortality", immortalityTime);
    }

    /// <summary>
    /// Returns a new list that holds only the children still listed; children that have died were
    /// removed by their OnDie handlers.
    /// </summary>
    public List<GameObject> GetInternalDamageableObjects()
    {
        List<GameObject> gameObjects = new List<GameObject>();
        for (int i = 0; i < _damageableBehavioursConfig.Count; i++)
        {
            gameObjects.Add(_damageableBehavioursConfig[i].DamageableBehaviour.gameObject);
        }
        return gameObjects;
    }
    
    public void SetAcceptDamageInHimself(bool acceptDamageInHimself)
    {
        _acceptDamageInHimself = acceptDamageInHimself;
    }
    
}

[Serializable]
public class SharedDamageableConfig
{
    public DamageableBehaviour DamageableBehaviour;
    /// <summary>
    /// When set, the parent's events are not passed down to this child, and the child's default
    /// TakeDamage runs as well when it is hit.
    /// </summary>
    public bool UseOwnDamageableForDestroy;
    public bool DestroyWhenSharedHpChange;
    /// <summary>
    /// The child is forced to die once the shared Hp is at or below this value, but only when
    /// DestroyWhenSharedHpChange is set.
    /// </summary>
    public int SharedHpValueToDestroy;
}
