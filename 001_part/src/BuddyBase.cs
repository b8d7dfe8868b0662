/*
 * Makes a companion follow its owner, cycle between a tired and a ready state on a fixed-step
 * timer, run its attack logic and turn into its next level. FixedUpdate drives the cycle. With no
 * Target nothing happens. While upgrading, only the upgrade delay counts down. Otherwise the buddy
 * follows and adds to _attackCooldown until Profile.IntervalLogic is reached, then raises
 * OnReadyForAttack. TryAttack spends that readiness and raises OnStartLogic. RoutineLogic, reached
 * through _DoLogic or a subclass override, restarts the timer. Upgrade spawns Profile.NextBuddy,
 * passes it the owner and timer state, then destroys this object.
 */
using System;
using System.Collections;
using UnityEngine;

public abstract class BuddyBase : CharacterBehaviour, IBuddy
{
    [SerializeField]
    private Sprite _hudSprite;

    [SerializeField]
    private string _wordText;

    [SerializeField]
    protected bool _enableGravityWhenDie = true;

    [SerializeField]
    protected Vector2 _dieForce = new Vector2(-100, 150);

    /// <summary>
    /// Set by SetupTarget and cleared by Leave or by a lethal hit in ProtectOwner; FixedUpdate and
    /// RoutineFollow do nothing while it is null.
    /// </summary>
    public IBuddyOwner Target { get; protected set; }
    public Sprite HudSprite { get { return _hudSprite; } }
    public Rigidbody2D Body { get { return _body ?? (_body = GetComponent<Rigidbody2D>()); } }
    public BuddyProfile Profile { get { return _profile ?? (_profile = GetComponent<BuddyProfile>()); } }

    /// <summary>
    /// Seconds spent in the current upgrade lock; reset to 0 when the lock ends.
    /// </summary>
    protected float _upgradeTime;
    /// <summary>
    /// Seconds of fixed steps since the last attack; compared against Profile.IntervalLogic.
    /// </summary>
    protected float _attackCooldown;
    protected bool _upgrading;
    protected Rigidbody2D _body;

    /// <summary>
    /// A new buddy starts tired, so it must count up to the interval before it can attack.
    /// </summary>
    protected bool _isTired = true;
    protected bool _follow = true;

    [SerializeField]
    protected bool _usePhysicsWhenDie;
    [SerializeField]
    protected bool _protectTakePush;
    /// <summary>
    /// True from a successful TryAttack until RoutineLogic runs; it pauses the cooldown in between.
    /// </summary>
    protected bool _isTryAttacking;
    public IBuddyOwnerGameEvent OnSetupTarget = new IBuddyOwnerGameEvent();

    [SerializeField]
    private SpawnSource BuddyUpgradeEffect;

    protected BuddyProfile _profile;

    public IBuddyGameEvent OnUpgrading { get { return _onUpgrading; } }
    public IBuddyGameEvent OnStartLogic { get { return _onStartLogic; } }
    public IBuddyOwnerGameEvent OnStartFollow { get { return _onStartFollow; } }
    public IBuddyGameEvent OnReadyForAttack { get { return _onReadyForAttack; } }
    public VoidGameEvent OnBuddyWillBeUpgraded { get { return _onBuddyWillBeUpgraded; } }

    [SerializeField]
    private IBuddyGameEvent _onUpgrading;
    [SerializeField]
    private IBuddyGameEvent _onStartLogic;
    [SerializeField]
    private IBuddyOwnerGameEvent _onStartFollow;
    [SerializeField]
    private IBuddyGameEvent _onReadyForAttack;
    [SerializeField]
    private VoidGameEvent _onBuddyWillBeUpgraded;
    public VoidGameEvent OnBuddyAttackFail;
    public virtual void RoutineLogic()
    {
        // Subclasses run their attack and then call this base, which restarts the timer from zero
        // and lets WaitTiredFinish count again.
        _attackCooldown = 0;
        _isTryAttacking = false;
    }

    public void SetupTarget(IBuddyOwner target)
    {
        // Setting the same owner again returns early, so events are not re-raised and the cooldown
        // is not rewound.
        if (Target == target)
        {
            return;
        }

        Target = target;
        _follow = true;
        OnSetupTarget.Setup(target);
        OnSetupTarget.Trigger();
        // Starts the timer one second short of the interval, e.g. IntervalLogic 5 gives 4, so the
        // buddy is ready after about one second of fixed steps.
        _attackCooldown = Profile.IntervalLogic - 1;
    }

    public void RefreshAttackTimer()
    {
        // A full interval makes the next WaitTiredFinish step mark the buddy ready, provided it is
        // tired and not mid-attack.
        _attackCooldown = Profile.IntervalLogic;
    }

    public void StartFollow(IBuddyOwner target)
    {
        // SetupTarget may return early for the same owner, but OnStartFollow is still raised with
        // the current Target.
        SetupTarget(target);
        OnStartFollow.Setup(Target);
        OnStartFollow.Trigger();
    }

    protected virtual void FixedUpdate()
    {
        if (Target == null)
        {
            return;
        }

        // During the upgrade lock the buddy neither follows nor advances its cooldown.
        if (_upgrading)
        {
            ProcessUpgrade();
            return;
        }

        if (_follow)
        {
            RoutineFollow();
        }

        // The cooldown only advances while tired and not waiting for RoutineLogic.
        if (_isTired && !_isTryAttacking)
        {
            WaitTiredFinish();
        }
    }

    protected virtual void WaitTiredFinish()
    {
        // E.g. with a 0.02 s step and IntervalLogic 5, readiness comes after 250 steps counted
        // from 0.
        _attackCooldown += Time.fixedDeltaTime;
        if (_attackCooldown >= Profile.IntervalLogic)
        {
            TurnReadForAttack();
        }
    }

    protected virtual void TurnReadForAttack()
    {
        _isTired = false;
        OnReadyForAttack.Setup(this);
        OnReadyForAttack.Trigger();
    }

    private void ProcessUpgrade()
    {
        _upgradeTime += Time.fixedDeltaTime;

        // The comparison is strict, so the lock lasts a little longer than UpgradeDelay.
        if (_upgradeTime > Profile.UpgradeDelay)
        {
            _upgrading = false;
            _upgradeTime = 0;
        }
    }

    public virtual void RoutineFollow()
    {
        if (Target == null)
        {
            return;
        }

        // The offset is subtracted: owner at (3,2) with OffSet (1,0) gives a destination of (2,2).
        _motor.MoveTo((Vector2)Target.gameObject.transform.position - Profile.OffSet);
    }

    [InspectorButton]
    public void ForceGetHero()
    {
        // Hands this buddy to the scene's hero owner through CatchBuddy at the hero's position,
        // then destroys this instance.
        var hero = FindObjectOfType<HeroController>().GetComponent<IBuddyOwner>();
        hero.CatchBuddy(this, hero.gameObject.transform.position);
        Destroy(gameObject);
    }

    public virtual void Leave()
    {
        // Coroutines stop before the owner releases the buddy, so a pending upgrade routine cannot
        // run after leaving.
        StopAllCoroutines();
        Target.RelaseBuddy(this);
        Target = null;
    }

    public virtual IBuddy Upgrade()
    {
        Vector3 position = transform.position;
        // The new buddy receives OnUpgrade while this object still exists, so it can copy this
        // buddy's fields before Destroy.
        BuddyBase upgradedBuddy = Create.Object(Profile.NextBuddy, position, transform.rotation);
        upgradedBuddy.OnUpgrade(Target, this);
        Destroy(gameObject);

        return upgradedBuddy;
    }

    public virtual void OnUpgrade(IBuddyOwner target, IBuddy previousBuddy)
    {
        // The previous buddy's fields are read directly, so it must be a BuddyBase.
        var buddy = previousBuddy as BuddyBase;

        StartFollow(target);

        OnUpgrading.Setup(this);
        OnUpgrading.Trigger();

        _upgrading = true;
        // Overwrites the value StartFollow just set, so the upgraded buddy keeps the old timer and
        // tired state.
        _attackCooldown = buddy._attackCooldown;
        _isTired = buddy._isTired;

        // A previous buddy already at or past its interval makes the new one ready at once.
        if (_attackCooldown >= buddy.Profile.IntervalLogic)
        {
            TurnReadForAttack();
        }
    }

    public bool CheckCanUpgrade(IBuddy buddy)
    {
        // Only a buddy with the same Id, on a profile that has a next level, can be merged.
        return buddy.Profile.Id == Profile.Id && Profile.NextBuddy != null;
    }

    public bool CheckIsTheSameBuddy(IBuddy buddy)
    {
        var othersId = buddy.Profile.Id;
        var thisId = Profile.Id;

        // Compares the part of each Id before the first "lvl", so "buddy01lvl01" and
        // "buddy01lvl02" both give "buddy01" and match.
        return othersId.Substring(0, othersId.IndexOf("lvl", StringComparison.Ordinal)) == thisId.Substring(0, thisId.IndexOf("lvl", StringComparison.Ordinal));
    }

    /// <summary>
    /// The callback always runs: with null when the upgrade is refused, or with the new buddy after
    /// the coroutine.
    /// </summary>
    public void TryUpgrade(IBuddy buddy, Action<IBuddy> callback)
    {
        if (CheckCanUpgrade(buddy))
        {
            StartCoroutine(UpgradeBuddyRoutine(callback));
        }
        else
        {
            callback.Invoke(null);
        }
    }

    protected IEnumerator UpgradeBuddyRoutine(Action<IBuddy> callback)
    {
        if (BuddyUpgradeEffect != null)
        {
            BuddyUpgradeEffect.Spawn(gameObject);
            // OnBuddyWillBeUpgraded fires only when an upgrade effect is assigned.
            OnBuddyWillBeUpgraded.Trigger();
        }

        // Waits Time.deltaTime seconds, about one frame, before swapping in the new buddy.
        yield return new WaitForSeconds(Time.deltaTime);

        var newBuddy = Upgrade();
        callback.Invoke(newBuddy);
    }

    public virtual void ProtectOwner(DamageInfo damageInfo)
    {
        // Lethality is checked before the damage is applied, and the result decides the death
        // handling below.
        bool willDie = _damageableBehaviour.WillDie(damageInfo);
        _damageableBehaviour.ProcessDamageLogic(damageInfo);

        if (willDie)
        {
            StopAllCoroutines();
            Target.BuddyDie(this);
            Target = null;

            if (_usePhysicsWhenDie)
            {
                // Makes the body dynamic so physics can move it after death.
                Body.isKinematic = !_usePhysicsWhenDie;
                if (_enableGravityWhenDie)
                {
                    Body.gravityScale = 0.5f;
                }

                _motor.SetEnabled(false);
                // With the default _dieForce of (-100,150), the body is pushed left and up.
                Body.AddForce(_dieForce);
            }
        }
    }

    public virtual bool BuddyProtectTakePush()
    {
        return _protectTakePush;
    }

    public void _DoLogic()
    {
        RoutineLogic();
    }

    public void _Destroy()
    {
        DestroyThis();
    }

    public virtual void TryAttack()
    {
        // On success, readiness is spent and the cooldown stays paused until RoutineLogic. On
        // failure, only OnBuddyAttackFail is raised and no state changes.
        if (!_isTired)
        {
            _attackCooldown = 0;
            _isTired = true;
            _isTryAttacking = true;
            OnStartLogic.Setup(this);
            OnStartLogic.Trigger();
        }
        else
        {
            OnBuddyAttackFail.Trigger();
        }
    }

    public virtual void ForceReadyToAtk()
    {
        // A buddy that is already ready is left alone, so the ready event is not raised twice.
        if (!_isTired)
        {
            return;
        }

        TurnReadForAttack();
    }

    public override void ForceDestroy()
    {
        // Stopping coroutines first keeps an upgrade routine from calling Upgrade on an object
        // being destroyed.
        StopAllCoroutines();
        base.ForceDestroy();
    }
}
