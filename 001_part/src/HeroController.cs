/*
 * Drives a player hero by turning move, attack, dash and buddy-attack requests into calls on the
 * motor, racket, dash and buddy components, and by reacting to damage, grab, push, charge and
 * collect events that Start wires up. The HeroState value gates input: Freeze blocks movement and
 * dash, and Cinematic blocks damage and moves the hero to its own layer. A hit opens an
 * invulnerability window that disables input, moves the hero to the HeroHurt layer and starts a
 * blink coroutine. FixedUpdate then counts time to give input back and to end the window. While
 * grabbed, the hero is slowed, and a coroutine releases grabbers as the player keeps changing
 * horizontal direction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using IxvoTec;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UniRx;
using Random = UnityEngine.Random;


/// <summary>
/// _damageableBehaviour and _motor are not declared here, so they come from CharacterBehaviour;
/// Awake must run before Start, which reads every component cached there.
/// </summary>
public class HeroController : CharacterBehaviour
{
    /// <summary>
    /// Only Normal lets LateUpdate clamp the hero to the screen; Freeze and Cinematic are checked
    /// throughout the input and timing methods below.
    /// </summary>
    public enum HeroState
    {
        Normal,
        Damage,
        Freeze,
        Cinematic,
    }

    /// <summary>
    /// DoMove triggers this only after the motor has actually moved, so listeners never see blocked
    /// moves.
    /// </summary>
    protected EventSlot<Vector2> _moveEvent = new EventSlot<Vector2>();
    public IEventTrigger<Vector2> TryMove => _moveEvent;
    public IEventRegister<Vector2> OnMove => _moveEvent;
    /// <summary>
    /// PressAttack fires this through TryAttack once its death and buddy checks pass; listeners
    /// registered through OnAttack decide what follows.
    /// </summary>
    protected EventSlot _atkEvent = new EventSlot();
    public IEventTrigger TryAttack => _atkEvent;
    public IEventRegister OnAttack => _atkEvent;
    /// <summary>
    /// Fired when control returns: from FixedUpdate once input is re-enabled after a hit, at the
    /// end of a push, and when a cinematic cuts an invulnerability window short.
    /// </summary>
    protected EventSlot _onRecovery = new EventSlot();
    public IEventRegister OnRecovery => _onRecovery;
    /// <summary>
    /// Every SetState call fires this, even when the state does not change.
    /// </summary>
    private EventSlot<HeroController> _onChangeState = new EventSlot<HeroController>();
    public IEventRegister<HeroController> OnChageState => _onChangeState;
    private ChargeBehaviour _chargeBehaviour;
    private DashBehaviour _dashBehaviour;

    [SerializeField] protected HeroState _state;
    protected RacketBehaviour _racket;
    private HeroPuPManager _internalPupManager;
    /// <summary>
    /// Seconds since the current invulnerability window began, advanced in FixedUpdate; every
    /// enable or disable resets it to 0.
    /// </summary>
    [SerializeField] protected float _cLastDmgTime;
    /// <summary>
    /// With 1 here and a ProtectedTime of 3, input returns after 1 s while immortality lasts until
    /// 3 s.
    /// </summary>
    [SerializeField] protected float _timeToFreeControlAfterHit = 1f;

    /// <summary>
    /// True during a post-hit window and throughout a cinematic; while it is set,
    /// EnableInvunerableTime returns early, so a second hit neither restarts the blink nor the
    /// timer.
    /// </summary>
    protected bool _invunerableTime;
    public HeroVisual Visual { get; protected set; }
    protected Material _material;
    [SerializeField] private ControlShakeGameEvent _humbleDamageEvent;
    [NonSerialized]
    public PlayerManager.Hero Hero;
    /// <summary>
    /// Compared literally against "P1"; any other value takes the player-two god-mode flag and
    /// humble-damage index 1.
    /// </summary>
    public string Player = "P1";

    public VoidGameEvent OnTakeDamageWithoutProtectedByShield;
    public VoidGameEvent OnRevive;

    [SerializeField] protected HeroLevelStatistics _levelStatistics;
    [SerializeField] protected BoolReactiveScriptable _playerInVictoryLoop;
    [SerializeField] protected BoolReactiveScriptable _p1GodModeEnabled;
    [SerializeField] protected BoolReactiveScriptable _p2GodModeEnabled;
    [SerializeField] protected StringReactiveScriptable _playerThatControlCharacter;

    protected TakePushBehaviour _takePushBehaviour;
    [SerializeField] private GameTargetRegister _gameTarget;
    public BuddyOwner BuddyController { get; protected set; }

    #region Getters

    /// <summary>
    /// Each of these getters looks up its component on first access and caches it in the backing
    /// field.
    /// </summary>
    public RacketBehaviour Racket => _racket ?? (_racket = GetComponentInChildren<RacketBehaviour>());

    public ChargeBehaviour ChargeBehaviour =>
        _chargeBehaviour ?? (_chargeBehaviour = GetComponentInChildren<ChargeBehaviour>());

    public DashBehaviour Dash =>
        _dashBehaviour ?? (_dashBehaviour = GetComponent<DashBehaviour>());

    public HeroPuPManager PupManager => _internalPupManager ?? (_internalPupManager = GetComponent<HeroPuPManager>());

    public HeroState State => _state;
    public HeroLevelStatistics LevelStatistics => _levelStatistics;
    public TakePushBehaviour TakePushBehaviour => _takePushBehaviour;

    private HeroProfile _profile;
    public HeroProfile Profile => _profile ?? (_profile = GetComponent<HeroProfile>());

    public CollectorBehaviour Collector { get; protected set; }
    public UserInput UserInput { get; protected set; }

    /// <summary>
    /// Holds the reactive subscriptions made in Start so OnDestroy can drop them all at once.
    /// </summary>
    protected CompositeDisposable _disposable = new CompositeDisposable();
    [SerializeField] protected GraspableBehaviour _graspableBehaviour;
    /// <summary>
    /// Set on the first grab and cleared only when no grabber remains, so the release coroutine
    /// runs once however many grabbers hold on.
    /// </summary>
    private bool _isGrabbed;

    /// <summary>
    /// When true, only the horizontal speed is scaled by the grab slowdown, so vertical movement
    /// stays at full speed.
    /// </summary>
    [SerializeField] private bool _grabChangeOnlyXVelocity = true;
    /// <summary>
    /// The number of horizontal direction changes the player must make before one grabber is
    /// released.
    /// </summary>
    [SerializeField] private int _changeDirectionCountToReleaseGrab = 6;
    /// <summary>
    /// When false, the count is set to one below the threshold after a release, so each further
    /// direction change frees another grabber.
    /// </summary>
    [SerializeField] private bool _resetDirectionCountWhenReleaseGrab;
    /// <summary>
    /// Real-time pause between releases, which is unaffected by time scale.
    /// </summary>
    [SerializeField] private float _delayToReleaseOther = 0.1f;

    #endregion

    #region Unity methods

    protected override void Awake()
    {
        base.Awake();

        BuddyController = GetComponent<BuddyOwner>();
        Collector = GetComponent<CollectorBehaviour>();
        Visual = GetComponentInChildren<HeroVisual>();
        UserInput = GetComponent<UserInput>();
        _takePushBehaviour = GetComponent<TakePushBehaviour>();
    }

    /// <summary>
    /// Re-enabling the hero starts it without leftover immortality or window timer; layer and input
    /// are left as they were.
    /// </summary>
    private void OnEnable()
    {
        _damageableBehaviour.SetImmortality(false);
        _invunerableTime = false;
        _cLastDmgTime = 0f;
    }

    private void OnDestroy()
    {
        _disposable.Dispose();
    }

    #endregion

    protected override void Start()
    {
        base.Start();

        // BlinkHero waits for this field, so a hit that arrives before Start still blinks once it
        // is set.
        _material = Visual.Material;

        _playerInVictoryLoop.SetValue(false);

        // Keeps Profile.CurrentBuddy in step with the buddy owner, because CustomTakeDamage and
        // CustomProcessPush read it.
        BuddyController.OnBuddyGet.Register((buddy) => Profile.CurrentBuddy = buddy);
        BuddyController.OnBuddyDie.Register((buddy) => Profile.CurrentBuddy = null);

        // Only power-up and buddy capsules are routed here; other collectable types are left to
        // other listeners.
        Collector.OnCollect.Register((collectable, collector) =>
        {
            switch (collectable.CType)
            {
                case CollectableType.PowerUp:
                    PupManager.OnCollectPowerUpCapsule(this, collectable as PowerUpCapsule);
                    break;
                case CollectableType.BuddyCapsule:
                    BuddyController.GetCapsule(collectable as BuddyCapsule);
                    break;
            }
        });

        // Seeds the statistics with the current HP before the change handler is registered, so the
        // asset never shows a stale value.
        LevelStatistics.OnHpChange(_damageableBehaviour.Hp);
        _damageableBehaviour.SetCustomCanTakeDamage(CustomCanTakeDamage);
        _damageableBehaviour.SetCustomTakeDamage(CustomTakeDamage);
        _damageableBehaviour.OnDamageTaken.Register(OnDamageTaken);
        _damageableBehaviour.OnHpChange.Register(OnHpChange);
        _damageableBehaviour.OnDie.Register(OnDie);

        _graspableBehaviour.OnGrabbed.Register(OnGrabbed);
        _graspableBehaviour.OnReleased.Register(OnGrabbedRelease);

        _takePushBehaviour.SetCustomProcessPush(CustomProcessPush);

        // Charge start and level changes recompute speed with the charge modifier; charge end
        // resets speed and, on success only, swings the racket with the charge's modifier.
        ChargeBehaviour.OnChargeStart.Register(behaviour =>
        {
            ProcessChangePlayerSpeedLogic();
        });

        ChargeBehaviour.OnChargeEnd.Register((behaviour, success) =>
        {
            ProcessChangePlayerSpeedLogic(false, true);
            if (!success)
                return;
            Racket.Racket(behaviour.Modifier);
        });

        ChargeBehaviour.OnLevelChange.Register((level) => { ProcessChangePlayerSpeedLogic(); });

        // ResetStatistics clears PlayerId, so the ID must be assigned after it, as here.
        _levelStatistics.ResetStatistics();
        _levelStatistics.PlayerId = Player;
        _playerThatControlCharacter.SetValue(Player);
        // _inArcadeMode is read only here, so SetArcadeMode must be called before Start to keep
        // god mode unwired.
        if (!_inArcadeMode)
        {
            if (Player == "P1")
            {
                _disposable.Add(_p1GodModeEnabled.Subscribe(b => _damageableBehaviour.SetHideImmortality(b)));
            }
            else
            {
                _disposable.Add(_p2GodModeEnabled.Subscribe(b => _damageableBehaviour.SetHideImmortality(b)));
            }
        }

        // The flag was set to false above, so this subscription begins by finishing any victory
        // loop.
        _disposable.Add(_playerInVictoryLoop.Subscribe(b =>
        {
            if (b)
                Visual.StartVictoryLoop();
            else
                Visual.FinishVictoryLoop();
        }));
    }


    /// <summary>
    /// Damage is refused only during a cinematic.
    /// </summary>
    private bool CustomCanTakeDamage(DamageInfo damageInfo)
    {
        return _state != HeroState.Cinematic;
    }

    /// <summary>
    /// While a buddy exists, it absorbs the hit: the default damage path is skipped and the call
    /// still reports true. The shield flag is added only when that buddy is a ProtectBuddy with its
    /// shield spawned.
    /// </summary>
    private bool CustomTakeDamage(DamageInfo damageInfo, Func<DamageInfo, bool> defaultTakeDamage)
    {
        if (Profile.CurrentBuddy != null)
        {
            Profile.CurrentBuddy.ProtectOwner(damageInfo);

            damageInfo.SetProtectByBuddy(true);
            if (Profile.CurrentBuddy is ProtectBuddy && ((ProtectBuddy) Profile.CurrentBuddy).ShieldIsSpawned)
            {
                damageInfo.SetProtectByShield(true);
            }

            return true;
        }
        else
            return defaultTakeDamage(damageInfo);
    }

    /// <summary>
    /// Hits a shield did not stop raise the event and drop every grabber. Every call stops dash and
    /// motor, cancels the charge without releasing it, and opens the invulnerability window.
    /// </summary>
    private void OnDamageTaken(DamageInfo info)
    {
        if (!info.ProtectedByShield)
        {
            OnTakeDamageWithoutProtectedByShield.Trigger();
            _graspableBehaviour.ForceReleaseAllGrabbers();
        }

        Dash.ForceStop();
        _motor.Stop();
        LevelStatistics.OnDamageTaken();
        CancelCharge(false);
        EnableInvunerableTime();
    }

    private void OnHpChange(int hp)
    {
        LevelStatistics.OnHpChange(hp);
    }

    /// <summary>
    /// Removing the game target and disabling input leaves the body in place; DieWithNoContinue
    /// destroys it later.
    /// </summary>
    private void OnDie(DamageInfo info)
    {
        _graspableBehaviour.ForceReleaseAllGrabbers();
        _motor.Stop();
        _gameTarget.RemoveTarget();
        UserInput.enabled = false;
    }

    private void OnGrabbed(GrabInfo grabInfo)
    {
        if (!_isGrabbed)
        {
            _isGrabbed = true;
            Dash.ForceStop();
            UserInput.SetCheckChangeXDirection(true);
            // The coroutine is started by name so that StopCoroutine by the same name can end it
            // in OnGrabbedRelease.
            StartCoroutine("CheckMoveReleaseRoutine");
        }

        ProcessChangePlayerSpeedLogic();
    }

    /// <summary>
    /// Speed is recomputed on every release, but the base speed comes back and the release check
    /// stops only once no grabber is left.
    /// </summary>
    private void OnGrabbedRelease(GameObject grabber)
    {
        _motor.Stop();
        ProcessChangePlayerSpeedLogic(true);

        if (!_graspableBehaviour.IsGrabbed())
        {
            _isGrabbed = false;
            UserInput.SetCheckChangeXDirection(false);
            StopCoroutine("CheckMoveReleaseRoutine");
        }
    }

    /// <summary>
    /// Runs each FixedUpdate and pushes the hero along the grabbers' combined pull. With input
    /// disabled, the move is zeroed first so only the pull acts.
    /// </summary>
    private void TryApplyConstantForceWhenIsGrabbed()
    {
        if (_state == HeroState.Freeze || _state == HeroState.Cinematic)
            return;

        // A dash that stops movement also suspends the pull.
        if (Dash.DashStopMovement() && Dash.IsDashing())
            return;

        if (_graspableBehaviour.IsGrabbed() && _graspableBehaviour.ConstantForceSum != 0)
        {
            if (!UserInput.enabled)
            {
                _motor.Move(Vector2.zero);
            }

            _motor.DoForce(_graspableBehaviour.ConstantForceSum * _graspableBehaviour.ConstantForceDirectionSum.normalized);
        }
    }

    /// <summary>
    /// Waits until UserInput counts the threshold of direction changes, for example 6, then either
    /// resets the count or sets it to 5 so the next change triggers again. After that it releases
    /// one random grabber, waits, and restarts itself by name while still grabbed.
    /// </summary>
    private IEnumerator CheckMoveReleaseRoutine()
    {
        yield return new WaitWhile(
            () => _changeDirectionCountToReleaseGrab > UserInput.ChangeXDirectionCount);

        if (_resetDirectionCountWhenReleaseGrab)
            UserInput.ResetCheckChangeXDirectionLogic();
        else
            UserInput.SetChangeXDirectionCount(_changeDirectionCountToReleaseGrab - 1);

        // The last grabber may have let go during the wait, so nothing is left to release.
        if (!_isGrabbed)
            yield break;

        _graspableBehaviour.TryReleaseRandomGrabber();

        yield return new WaitForSecondsRealtime(_delayToReleaseOther);

        if (_isGrabbed)
            StartCoroutine("CheckMoveReleaseRoutine");
    }

    /// <summary>
    /// Rebuilds the speed from base each time: reset, apply the charge modifier, then scale by the
    /// grab slowdown. For example, a charge modifier of 0.5 and a grab factor of 0.5 with X only
    /// give (0.25, 0.5). The whole call is skipped while dashing. It reads _chargeBehaviour
    /// directly, which the ChargeBehaviour getter filled in Start.
    /// </summary>
    private void ProcessChangePlayerSpeedLogic(bool onReleaseGrabber = false, bool onFinishCharge = false)
    {
        if (Dash.IsDashing())
            return;

        _motor.ResetSpeed();

        if (_chargeBehaviour.Charging)
        {
            _motor.SetSpeed(Vector2.one * _chargeBehaviour.Level.SpeedModifier);
        }

        // At charge end the speed goes back to base before grab scaling is applied.
        if (onFinishCharge)
        {
            if(!Dash.DashCancelCharge() || !Dash.IsDashing())
                _motor.ResetSpeed();
        }

        if (_graspableBehaviour.IsGrabbed())
        {
            if (_grabChangeOnlyXVelocity)
                _motor.SetSpeed(_motor.GetSpeed().WithX(_motor.GetSpeed().x * _graspableBehaviour.DecreaseSpeedPercent));
            else
                _motor.SetSpeed(_motor.GetSpeed() * _graspableBehaviour.DecreaseSpeedPercent);
        }

        // Releasing the last grabber clears any grab scaling left from the steps above.
        if (onReleaseGrabber && !_graspableBehaviour.IsGrabbed())
            _motor.ResetSpeed();
    }

    #region Interface Methods

    /// <summary>
    /// A dead hero loses input here. Because &amp;&amp; binds tighter than ||, the check reads
    /// Freeze, or a movement-stopping dash that is in progress.
    /// </summary>
    public virtual void DoMove(Vector2 direction)
    {
        if (GetDamageableBehaviour().IsDie)
        {
            UserInput.enabled = false;
            return;
        }

        if (_state == HeroState.Freeze || Dash.DashStopMovement() && Dash.IsDashing())
            return;

        _motor.Move(direction);
        _moveEvent.Trigger(direction);
    }

    public void PressAttack()
    {
        // A buddy attack in progress blocks racket attacks.
        if (GetDamageableBehaviour().IsDie || BuddyController.Attacking)
            return;

        if (Dash.DashStopWhenAttack() && Dash.IsDashing())
        {
            Dash.ForceStop();
        }

        TryAttack.Trigger();
    }

    /// <summary>
    /// The plain swing uses the profile's fixed force; charged swings use the charge modifier from
    /// Start instead.
    /// </summary>
    public void Attack()
    {
        if (GetDamageableBehaviour().IsDie || !Racket.CanAttack)
            return;

        Racket.Racket(Profile.RacketForce);
    }

    public void TryUseBuddyAttack()
    {
        // The buddy attack needs the ready button, and neither the buddy nor the racket may
        // already be attacking.
        if (!BuddyController.ReadyBuddyAttackBtn || BuddyController.Attacking || Racket.Attacking)
            return;

        if (GetDamageableBehaviour().IsDie)
            return;

        if (Dash.DashStopWhenAttack() && Dash.IsDashing())
        {
            Dash.ForceStop();
        }

        BuddyController.TryUseBuddyAttack();
    }

    public void CancelCharge(bool release)
    {
        ChargeBehaviour.DisableCharge(release);
    }

    public bool CheckCharge()
    {
        return ChargeBehaviour.CanCharge();
    }

    /// <summary>
    /// A push that would hurt the buddy is absorbed when the buddy protects against pushes: the
    /// default is skipped and false is returned. Otherwise the recovery coroutine starts before the
    /// default push runs.
    /// </summary>
    public bool CustomProcessPush(PushInfo pushInfo, bool stop, Func<PushInfo, bool, bool> defaultProcessPush)
    {
        if (pushInfo.HurtPlayerBuddy && BuddyController.BuddyProtectTakePush)
        {
            BuddyController.ProtectTakePush(Profile.CurrentBuddy);
            return false;
        }

        StartCoroutine(TakePushRoutine(pushInfo));
        return defaultProcessPush(pushInfo, stop);
    }

    /// <summary>
    /// Cancels charge and dash at once, then waits the push's deceleration in real time before
    /// returning to Normal and firing recovery.
    /// </summary>
    private IEnumerator TakePushRoutine(PushInfo pushInfo)
    {
        CancelCharge(false);
        Dash.ForceStop();
        
        yield return new WaitForSecondsRealtime(pushInfo.DecelerationTime);
        
        // A cinematic that started during the push keeps the hero until it releases it.
        if (_state != HeroState.Cinematic)
            SetState(HeroState.Normal);
        _onRecovery.Trigger();
    }

    /// <summary>
    /// Restarts the blink for ProtectedTime, makes the hero immortal, moves it to the HeroHurt
    /// layer and disables input; FixedUpdate later undoes these.
    /// </summary>
    public void EnableInvunerableTime()
    {
        if (_invunerableTime)
            return;

        StopCoroutine("BlinkHero");
        StartCoroutine("BlinkHero", Profile.ProtectedTime);

        _damageableBehaviour.SetImmortality(true);
        _invunerableTime = true;
        _cLastDmgTime = 0f;
        gameObject.ChangeCurrentAndChildrenLayersWithSameLayer(LayerMask.NameToLayer("HeroHurt"), gameObject.layer);
        UserInput.enabled = false;
    }

    /// <summary>
    /// The clamp runs after movement each frame, and only in Normal, so Damage, Freeze and
    /// Cinematic positions are left as they are.
    /// </summary>
    protected void LateUpdate()
    {
        if (_state == HeroState.Normal)
        {
            var position = transform.position;
            AutoCorrectLevelLimits.NormalizePositionInsideScreen(ref position);
            transform.position = position;
        }
    }

    /// <summary>
    /// Only a hero that is already dead is destroyed; calls on a live hero do nothing.
    /// </summary>
    public void DieWithNoContinue()
    {
        if (!GetDamageableBehaviour().IsDie)
            return;

        DestroyThis();
    }

    /// <summary>
    /// The window timer pauses while dead or in a cinematic. With ProtectedTime 3, Freeze turns to
    /// Normal after 3 / 5.5 ≈ 0.55 s, input returns at 1 s, and the window closes at 3 s. The grab
    /// pull is applied every step whatever the state of the window.
    /// </summary>
    protected virtual void FixedUpdate()
    {
        if (_invunerableTime && !GetDamageableBehaviour().IsDie && _state != HeroState.Cinematic)
        {
            _cLastDmgTime += Time.fixedDeltaTime;

            if (!UserInput.enabled && _cLastDmgTime >= _timeToFreeControlAfterHit)
            {
                UserInput.enabled = true;
                _onRecovery.Trigger();
            }

            if (_cLastDmgTime >= Profile.ProtectedTime)
            {
                DisableInvunerableTime();
            }
            else 
            {
                if (_cLastDmgTime > (Profile.ProtectedTime / 5.5f) && _state == HeroState.Freeze)
                    SetState(HeroState.Normal);
            }
        }

        TryApplyConstantForceWhenIsGrabbed();
    }
    
    /// <summary>
    /// The layer goes back to Hero only if the hero is still on HeroHurt; input and the blink
    /// coroutine are not touched here.
    /// </summary>
    public void DisableInvunerableTime()
    {
        _invunerableTime = false;
        _damageableBehaviour.SetImmortality(false);
        _cLastDmgTime = 0f;

        if (gameObject.layer == LayerMask.NameToLayer("HeroHurt"))
        {
            gameObject.ChangeCurrentAndChildrenLayersWithSameLayer(LayerMask.NameToLayer("Hero"), gameObject.layer);
        }
    }

    /// <summary>
    /// Leaving Cinematic is undone before the new state is stored, and entering it is set up after,
    /// so both helpers see the matching _state.
    /// </summary>
    public void SetState(HeroState state)
    {
        if (_state == HeroState.Cinematic && state != HeroState.Cinematic)
        {
            DisableCinematicMode();
        }

        _state = state;

        if (state == HeroState.Cinematic)
        {
            EnableCinematicMode();
        }

        _onChangeState.Trigger(this);
    }

    /// <summary>
    /// A running hit window is ended first, which gives input back with a recovery event and stops
    /// the blink at full alpha. Setting _invunerableTime afterwards keeps new hits from opening a
    /// window, and FixedUpdate does not count during Cinematic.
    /// </summary>
    private void EnableCinematicMode()
    {
        if (Dash.IsDashing())
            Dash.ForceStop();

        _motor.Stop();

        if (_invunerableTime)
        {
            DisableInvunerableTime();

            if (!UserInput.enabled)
            {
                UserInput.enabled = true;
                _onRecovery.Trigger();
            }

            StopCoroutine("BlinkHero");
            _material.color = _material.color.WithAlpha(1f);
        }

        _invunerableTime = true;
        _damageableBehaviour.SetImmortality(true);

        UserInput.enabled = true;
        gameObject.ChangeCurrentAndChildrenLayersWithSameLayer(LayerMask.NameToLayer("Cinematic"), gameObject.layer);
    }

    /// <summary>
    /// Clears the cinematic immortality and forces the Hero layer, because DisableInvunerableTime
    /// only swaps the layer away from HeroHurt.
    /// </summary>
    private void DisableCinematicMode()
    {
        DisableInvunerableTime();

        UserInput.enabled = true;
        gameObject.ChangeCurrentAndChildrenLayersWithSameLayer(LayerMask.NameToLayer("Hero"), gameObject.layer);
    }

    public void OnDash()
    {
        // Only dashes configured to cancel charge drop it, and never with release.
        if(Dash.DashCancelCharge())
            CancelCharge(false);
    }
    
    public void PressDash(Vector2 direction)
    {
        // Dashing is refused while dead, grabbed, frozen, or while the racket or the buddy is
        // attacking.
        if (GetDamageableBehaviour().IsDie || _graspableBehaviour.IsGrabbed() || _state == HeroState.Freeze || Racket.Attacking || BuddyController.Attacking)
            return;

        Dash.DoDash(direction);
    }
    
    public void RelaseDash()
    {
        // Releasing still works while grabbed or attacking, so a dash started earlier can always
        // be let go.
        if (GetDamageableBehaviour().IsDie || _state == HeroState.Freeze)
            return;

        Dash.ReleaseDash();
    }
    #endregion


    /// <summary>
    /// Toggles alpha between 0 and 1 once tBlink exceeds 0.085 s. With a fixedDeltaTime of 0.02,
    /// the first flip, to 0, comes on the sixth step and later flips every five steps. At the end
    /// the colour captured at the start is restored with alpha 1.
    /// </summary>
    private IEnumerator BlinkHero(float duration)
    {
        var waitForFixedUpdate = new WaitForFixedUpdate();
        float t = 0f;
        float tBlink = 0f;
        float blinkDelay = 0.085f;
        int flashAmount = 1;

        yield return new WaitUntil(() => _material != null);

        var color = _material.color;
        color.a = 1f;

        while (t <= duration)
        {
            yield return waitForFixedUpdate;
            t += Time.fixedDeltaTime;
            if (tBlink > blinkDelay)
            {
                tBlink = 0f;
                flashAmount = flashAmount == 1 ? 0 : 1;
                _material.color = new Color(_material.color.r, _material.color.g, _material.color.b, flashAmount);
            }

            tBlink += Time.fixedDeltaTime;
        }

        _material.color = color.WithAlpha(1f);
    }

    /// <summary>
    /// StopAllCoroutines ends every coroutine on this component, including blink, grab release and
    /// push recovery, before the walk starts.
    /// </summary>
    public void MoveToCinematic(Vector3 playerPosition, Action action)
    {
        Dash.ForceStop();
        ChargeBehaviour.DisableCharge(true);
        StopAllCoroutines();
        StartCoroutine(DoMoveToCinematic(playerPosition, action));
    }

    /// <summary>
    /// Calls DoMove each frame toward the target until it is within 0.1 units in the XY plane, then
    /// stops the motor and runs the optional callback.
    /// </summary>
    private IEnumerator DoMoveToCinematic(Vector3 playerPosition, Action action)
    {
        while (Vector2.Distance(playerPosition.ToVector2(), transform.position.ToVector2()) > 0.1f)
        {
            var direction = (playerPosition - transform.position).normalized;
            DoMove(direction);
            yield return null;
        }

        _motor.Stop();
        action?.Invoke();
    }

    /// <summary>
    /// The same setup as MoveToCinematic, but the hero is placed at once and no callback runs.
    /// </summary>
    public void SkipMoveToCinematic(Vector3 playerPosition)
    {
        Dash.ForceStop();
        ChargeBehaviour.DisableCharge(true);
        StopAllCoroutines();
        transform.position = playerPosition;
    }

    private bool _inArcadeMode;
    public void SetArcadeMode(bool arcadeMode)
    {
        _inArcadeMode = arcadeMode;
    }
    
    public void MakeDamageHumble()
    {
        if (_humbleDamageEvent == null || _state == HeroState.Cinematic)
            return;

        // P1 maps to index 0, and any other player to 1.
        _humbleDamageEvent.SetPlayerAndTrigger(Player == "P1" ? 0 : 1);
    }
}

/// <summary>
/// Gives the GameEvent base class a serialized HeroUnityEvent to invoke with a HeroController.
/// </summary>
[Serializable]
public class HeroGameEvent : GameEvent<HeroController>
{
    [SerializeField] private HeroUnityEvent _event;

    public override UnityEngine.Events.UnityEventBase GetUnityEvent()
    {
        return _event;
    }
}

/// <summary>
/// A concrete subclass is needed for Unity to serialize a generic UnityEvent field.
/// </summary>
[Serializable]
public class HeroUnityEvent : UnityEngine.Events.UnityEvent<HeroController>
{
}
