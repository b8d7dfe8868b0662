/*
 * Drives a boss opponent in a pong-style fight as a small state machine of Defense, Attack and
 * Other. FixedUpdate reads shared boolean global events to pick the state, and public callbacks
 * such as OnFinishServe, OnFinishAttack and OnDamageTaken move it along. In Defense the boss
 * predicts which ball will reach its racket line first and moves or follows toward it. It swings
 * when that ball enters a box around it and may teleport to the predicted point, while repeated
 * swings can lengthen the racket cooldown or tire it. Racket, tired, teleport and attack timers
 * are coroutines started by name, and OnDamageTaken stops them all and resets their flags.
 * Attributes come from the first config whose HP range holds the shared HP, and both scores count
 * either up from zero or down from hit points.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(FollowTargetPositionBehaviour))]
[RequireComponent(typeof(Motor2D))]
public class TennistarController : MonoBehaviour
{
    /// <summary>
    /// Half-width of the racket box around the view centre on x.
    /// CheckPointIsInsideDefenseRacketViewBox accepts a ball when its x distance from that centre
    /// is at most this value, and LeftRacketViewPosition sits this far left of the centre.
    /// </summary>
    [SerializeField] private float _xDistanceToAttack = 0.37f;
    /// <summary>
    /// Half-height of the same box on y, so the box spans twice this value vertically around the
    /// view centre.
    /// </summary>
    [SerializeField] private float _yDistanceToAttack = 0.27f;
    /// <summary>
    /// Horizontal shift from the transform to the view centre; this x is also the line that balls
    /// must not have passed to be considered by GetNearBall and TryGetNearInterceptionBall.
    /// </summary>
    [SerializeField] private float _xViewOffset = 0.06f;
    /// <summary>
    /// Vertical shift of the box centre only; it does not affect which balls are considered.
    /// </summary>
    [SerializeField] private float _yViewOffset = 0.06f;
    /// <summary>
    /// Vertical limits for the body: passed to the follow behaviour in Awake and used to clamp both
    /// walking targets and teleport targets.
    /// </summary>
    [SerializeField] private float _yMaxPosition = 1.03f;
    [SerializeField] private float _yMinPosition = -1.03f;
    /// <summary>
    /// True counts both scores up from zero; false starts the boss score at its max HP and the
    /// player score at the summed HP of registered heroes, then counts them down.
    /// </summary>
    [SerializeField] private bool _scoreCrescentCount = true;
    /// <summary>
    /// Written by ProcessChangeStateLogic and directly by OnFinishServe, OnFinishAttack and
    /// OnDamageTaken; FixedUpdate does nothing while it is Other.
    /// </summary>
    [SerializeField, ReadOnly] private State _state = State.Other;
    /// <summary>
    /// Number of extra fixed steps added to _teleportAnimationDuration as slack.
    /// </summary>
    [SerializeField] private int _fixedUpdateTeleportMargin = 3;
    private FollowTargetPositionBehaviour _followTargetPositionBehaviour;
    private Motor2D _motor;
    private RacketBehaviour _racketBehaviour;
    [SerializeField] private TriggerColliderRegion _defenseZoneColliderRegion;
    [SerializeField] private TriggerColliderRegion _attackZoneColliderRegion;
    /// <summary>
    /// Boss hit points; its Hp selects the attribute config and decides the last-hit and
    /// forced-death branches.
    /// </summary>
    [SerializeField] private SharedDamageableBehaviour _sharedDamageableBehaviour;
    [SerializeField] private BulletPatternCone _serveBulletPatternCone;
    [SerializeField] private TextMesh _tennistarScoreTextMesh;
    [SerializeField] private TextMesh _playerScoreTextMesh;
    [SerializeField] private AnimatorManager _animatorManager;
    [SerializeField] private AnimatorManager _hairAnimatorManager;
    /// <summary>
    /// Animator speeds captured in Awake so they can be restored after teleport and serve
    /// animations change them.
    /// </summary>
    private float _initialAnimatorVelocity;
    private float _initialHairAnimatorVelocity;
    [SerializeField] private AnimationClip _initTeleportClip;
    [SerializeField] private AnimationClip _finishTeleportClip;
    /// <summary>
    /// Each registered hero's damageable is added to this in RegisterPlayerEvents.
    /// </summary>
    [SerializeField] private TransferDamageableBehaviour _playerWallTransferDamageableBehaviour;
    [SerializeField] private BossRepeatAction _bossRepeatServeBallAction;
    /// <summary>
    /// These boolean events are shared state: this class sets them and reads them back in
    /// ProcessChangeStateLogic to choose the state.
    /// </summary>
    [SerializeField] private BooleanGlobalEvent _canProcessResultEvent = null;
    [SerializeField] private BooleanGlobalEvent _winPongResult = null;
    [SerializeField] private BooleanGlobalEvent _canEnterDefenseModeEvent = null;
    [SerializeField] private GlobalEvent _onExitDefenseModeEvent = null;
    [SerializeField] private BooleanGlobalEvent _canServeBallEvent = null;
    [SerializeField] private BooleanGlobalEvent _canAttackEvent = null;
    [SerializeField] private BooleanGlobalEvent _takeLastDamageEvent = null;
    [SerializeField] private AnimatorManager _tennistarScreenPointsAnimator;

    public VoidGameEvent OnUseRacket;
    public VoidGameEvent OnUseTeleport;
    public VoidGameEvent OnTired;
    public VoidGameEvent OnFinishTiredDuration;
    /// <summary>
    /// Raised with the motor's y velocity each time the motor reports a body velocity change.
    /// </summary>
    public FloatGameEvent OnYVelocityChange;
    public VoidGameEvent OnTennistarScoreChange;
    public VoidGameEvent OnPlayerScoreChange;

    /// <summary>
    /// Searched in order by LoadCurrentAttributes, so when HP ranges overlap the first matching
    /// entry wins.
    /// </summary>
    [SerializeField] private List<ChangeAttributesConfig> _attributesConfigs;
    /// <summary>
    /// Attributes copied from the matching config; every cooldown, threshold and speed in this
    /// class reads from it.
    /// </summary>
    [SerializeField, ReadOnly] private AttributesInfo _currentAttributesInfo;
    [SerializeField, ReadOnly] private bool _defenseRacketInCooldown;
    /// <summary>
    /// Elapsed seconds of the running racket cooldown; CheckDoTeleport uses it to tell how much
    /// cooldown is left.
    /// </summary>
    private float _defenseRacketCooldownTimeCount = 0;
    /// <summary>
    /// Swings since the last cooldown increase; counted only when the config allows increases.
    /// </summary>
    [SerializeField, ReadOnly] private int _racketCountToIncreaseCooldown;
    /// <summary>
    /// Extra seconds added to the racket cooldown, growing in steps and cleared only by
    /// OnDamageTaken.
    /// </summary>
    [SerializeField, ReadOnly] private float _racketIncreaseCooldownValue;
    [SerializeField, ReadOnly] private int _racketCountToTurnTired;
    /// <summary>
    /// Set by DoTiredLogic and cleared only by OnFinishTiredAnimation or OnDamageTaken, not when
    /// the tired timer ends.
    /// </summary>
    [SerializeField, ReadOnly] private bool _isTired;
    private float _tiredCooldownTimeCount = 0;
    [SerializeField, ReadOnly] private bool _isAttacking = false;
    [SerializeField, ReadOnly] private bool _attackInCooldown = false;
    [SerializeField, ReadOnly] private bool _teleportInCooldown = false;
    [SerializeField, ReadOnly] private bool _isTeleporting = false;
    /// <summary>
    /// Teleports spent; compared with TeleportNumber and reset on a boss hit when
    /// ResetTeleportNumberOnHurt is set.
    /// </summary>
    [SerializeField, ReadOnly] private int _useTeleportCount = 0;
    /// <summary>
    /// NegativeInfinity marks that no teleport target is pending, so MoveToTeleportPoint ignores
    /// calls.
    /// </summary>
    private float _teleportInterceptionPositionY = float.NegativeInfinity;
    [SerializeField, ReadOnly] private int _tennistarScore;
    [SerializeField, ReadOnly] private int _playerScore;
    /// <summary>
    /// Starts true so the boss stays idle until a hero is registered; OnPlayerDie sets it again
    /// once nobody is alive.
    /// </summary>
    [SerializeField, ReadOnly] private bool _dontExistPlayers = true;

    /// <summary>
    /// Expected teleport time: both clip lengths scaled by the teleport animation speed, plus a few
    /// fixed steps. With clips of 0.5 and 0.3 s, speed 2, fixedDeltaTime 0.02 and margin 3, it is
    /// 0.8 / 2 + 0.06 = 0.46 s.
    /// </summary>
    private float _teleportAnimationDuration
    {
        get
        {
            if (_currentAttributesInfo.TeleportAnimationVelocity != 0)
                return ((_initTeleportClip.length + _finishTeleportClip.length) / _currentAttributesInfo.TeleportAnimationVelocity) + (Time.fixedDeltaTime * _fixedUpdateTeleportMargin);

            // A zero animation speed would divide by zero, so it yields 0, and any positive
            // interception time then passes the duration check in CheckDoTeleport.
            return 0;
        }
    }

    #region DrawingViewBox
    /// <summary>
    /// Left point of the box: x is the view centre x minus _xDistanceToAttack, and y is the
    /// transform's y, since Vector3.left has no y part. At the origin with defaults it is (-0.31,
    /// 0).
    /// </summary>
    private Vector2 LeftRacketViewPosition => new Vector2(this.transform.position.WithX(this.transform.position.x + _xViewOffset).x + (Vector3.left * _xDistanceToAttack).x, (this.transform.position.WithX(this.transform.position.x + _xViewOffset).y + (Vector3.left * _xDistanceToAttack).y));
    /// <summary>
    /// The left side's ends reuse the y values of the bottom and top sides.
    /// </summary>
    private Vector2 LeftRacketViewPositionDown => LeftRacketViewPosition.WithY(DownRacketViewPositionStart.y);
    private Vector2 LeftRacketViewPositionUp => LeftRacketViewPosition.WithY(UpRacketViewPositionStart.y);
    /// <summary>
    /// Top side start: the view centre x, with y raised _yDistanceToAttack above the view centre.
    /// At the origin with defaults this is (0.06, 0.33); the top side runs from here to the left
    /// point's x.
    /// </summary>
    private Vector2 UpRacketViewPositionStart => new Vector2(this.transform.position.WithX(this.transform.position.x + _xViewOffset).WithY(this.transform.position.y + _yViewOffset).x + (Vector3.up * _yDistanceToAttack).x, (this.transform.position.WithX(this.transform.position.x + _xViewOffset).WithY(this.transform.position.y + _yViewOffset).y + (Vector3.up * _yDistanceToAttack).y));
    private Vector2 UpRacketViewPositionEnd => LeftRacketViewPosition.WithY(UpRacketViewPositionStart.y);
    /// <summary>
    /// Bottom side start, mirrored below the view centre: (0.06, -0.21) at the origin with
    /// defaults.
    /// </summary>
    private Vector2 DownRacketViewPositionStart => new Vector2(this.transform.position.WithX(this.transform.position.x + _xViewOffset).WithY(this.transform.position.y + _yViewOffset).x + (Vector3.down * _yDistanceToAttack).x, (this.transform.position.WithX(this.transform.position.x + _xViewOffset).WithY(this.transform.position.y + _yViewOffset).y + (Vector3.down * _yDistanceToAttack).y));
    private Vector2 DownRacketViewPositionEnd => LeftRacketViewPosition.WithY(DownRacketViewPositionStart.y);

    /// <summary>
    /// Editor-only drawing of the top, bottom and left sides from the view centre x leftward, the
    /// same segments CheckDoTeleport tests the ball path against.
    /// </summary>
    private void OnDrawGizmos()
    {
        DrawViewBox();
    }

    private void DrawViewBox()
    {
        //------------- Right Racket Down View ------------
        Gizmos.color = Color.green;
        Gizmos.DrawLine(DownRacketViewPositionStart, DownRacketViewPositionEnd);

        //------------- Right Racket Up View ------------
        Gizmos.DrawLine(UpRacketViewPositionStart, UpRacketViewPositionEnd);

        //------------- Left Racket View ------------ Vertical
        Gizmos.DrawLine(LeftRacketViewPositionDown, LeftRacketViewPositionUp);
    }
    #endregion

    /// <summary>
    /// Order matters here: components and animator speeds are cached before any handler can use
    /// them, and the global events are reset before heroes are registered.
    /// </summary>
    private void Awake()
    {
        _followTargetPositionBehaviour = GetComponent<FollowTargetPositionBehaviour>();
        _followTargetPositionBehaviour.SetYMaxPosition(_yMaxPosition);
        _followTargetPositionBehaviour.SetYMinPosition(_yMinPosition);

        _initialAnimatorVelocity = _animatorManager.GetAnimatorSpeed();
        _initialHairAnimatorVelocity = _hairAnimatorManager.GetAnimatorSpeed();

        _motor = GetComponent<Motor2D>();
        _racketBehaviour = GetComponentInChildren<RacketBehaviour>();

        // Only the serve event starts active; the boss stays in Other until OnFinishServe sets
        // Defense.
        _canServeBallEvent.ActiveState();
        _winPongResult.DesactiveState();
        _canEnterDefenseModeEvent.DesactiveState();
        _canProcessResultEvent.DesactiveState();
        _canAttackEvent.DesactiveState();
        _takeLastDamageEvent.DesactiveState();

        _motor.OnBodyVelocityChange.Register(
            (velocity) =>
            {
                OnYVelocityChange.Setup(velocity.y);
                OnYVelocityChange.Trigger();
            }
        );

        // Counting down, the boss score starts from its max HP and loses one per hit in
        // OnDamageTaken.
        if (!_scoreCrescentCount)
        {
            _tennistarScore = _sharedDamageableBehaviour.MaxHp;
            _tennistarScoreTextMesh.text = _tennistarScore.ToString();
        }

        // The point animation shows who scored. Counting up, a score grows on its own side's point;
        // counting down, it shrinks on the other side's point.
        OnTennistarScoreChange.Register(() =>
        {
            _tennistarScreenPointsAnimator._TriggerAnimatorParam(_scoreCrescentCount ? "TennistarPoint" : "HeroesPoint");
        });

        OnPlayerScoreChange.Register(() =>
        {
            _tennistarScreenPointsAnimator._TriggerAnimatorParam(_scoreCrescentCount ? "HeroesPoint" : "TennistarPoint");
        });

        // Sets the point animator's player-count flags for heroes already in the scene.
        UpdateTennistarScreenPointsParameters();

        // With a PlayerManager, heroes added or revived later are hooked through its events;
        // without one, only the heroes found now are hooked.
        var playerManager = FindObjectOfType<PlayerManager>();

        if (playerManager != null)
        {
            foreach (var playerController in playerManager.GetAllLivesHeroController())
                RegisterPlayerEvents(playerController);

            playerManager.OnAddPlayerInGame.Register(RegisterPlayerEvents);
            playerManager.OnPlayerRevive.Register(RegisterPlayerEvents);
        }
        else
        {
            foreach (var playerController in FindObjectsOfType<HeroController>())
                RegisterPlayerEvents(playerController);
        }
    }

    /// <summary>
    /// Chooses the point animation layout. Two or more heroes (living ones when a PlayerManager
    /// exists) set Has2Player, exactly one sets RBPoint from whether its profile id is "0", and
    /// none leaves the animator untouched.
    /// </summary>
    private void UpdateTennistarScreenPointsParameters()
    {
        var playerManager = FindObjectOfType<PlayerManager>();

        if (playerManager != null)
        {
            var players = playerManager.GetAllLivesHeroController();

            if (players.Count == 0)
                return;
            else if (players.Count > 1)
                _tennistarScreenPointsAnimator.SetBool("Has2Player", true);
            else
            {
                _tennistarScreenPointsAnimator.SetBool("Has2Player", false);
                _tennistarScreenPointsAnimator.SetBool("RBPoint", players[0].Profile.Id == "0");
            }
        }
        else
        {
            var allHeroControllers = FindObjectsOfType<HeroController>();

            if (allHeroControllers.Length == 0)
                return;
            else if (allHeroControllers.Length > 1)
                _tennistarScreenPointsAnimator.SetBool("Has2Player", true);
            else
                _tennistarScreenPointsAnimator.SetBool("RBPoint", allHeroControllers[0].Profile.Id == "0");
        }
    }

    /// <summary>
    /// Hooks one hero into scoring and the wall damage transfer; any registered hero makes the boss
    /// active again by clearing _dontExistPlayers.
    /// </summary>
    private void RegisterPlayerEvents(HeroController hero)
    {
        _dontExistPlayers = false;

        if (!_scoreCrescentCount)
        {
            // Counting down, the player score is the sum of hero HP, raised on heals. Example:
            // heroes with 3 and 4 HP give 7, and a heal of 2 makes it 9.
            _playerScore += hero.GetDamageableBehaviour().Hp;
            _playerScoreTextMesh.text = _playerScore.ToString();

            hero.GetDamageableBehaviour().OnHeal.Register(
                (healAmount) =>
                {
                    _playerScore += healAmount;
                    _playerScoreTextMesh.text = _playerScore.ToString();
                }
            );
        }

        _playerWallTransferDamageableBehaviour.AddDamageableBehaviourToTransfer(hero.GetDamageableBehaviour());
        hero.GetDamageableBehaviour().OnDamageTaken.Register(OnPlayerTakeDamage);
        hero.GetDamageableBehaviour().OnDie.Register(OnPlayerDie);

        UpdateTennistarScreenPointsParameters();
    }

    /// <summary>
    /// Counting up, each hit on a hero gives the boss one point whatever the damage. Counting down,
    /// the player score drops by the damage unless a shield or buddy blocked it, so 9 minus an
    /// unblocked 3 gives 6. The point animation fires in both cases, including for a blocked hit.
    /// </summary>
    private void OnPlayerTakeDamage(DamageInfo damageInfo)
    {
        if (_scoreCrescentCount)
        {
            _tennistarScore++;
            _tennistarScoreTextMesh.text = _tennistarScore.ToString();
            OnTennistarScoreChange.Trigger();
        }
        else
        {
            if (!damageInfo.ProtectedByShield && !damageInfo.ProtectedByBuddy)
            {
                _playerScore -= damageInfo.Damage;
                _playerScoreTextMesh.text = _playerScore.ToString();
            }

            OnPlayerScoreChange.Trigger();
        }
    }

    /// <summary>
    /// When no hero is left alive, _dontExistPlayers makes FixedUpdate skip all boss logic. Without
    /// a PlayerManager, a scene with no heroes also counts as no players.
    /// </summary>
    private void OnPlayerDie(DamageInfo damageInfo)
    {
        var playerManager = FindObjectOfType<PlayerManager>();

        if (playerManager != null)
        {
            if (!playerManager.TherePlayerAlive())
                _dontExistPlayers = true;
        }
        else
        {
            var playerControllers = FindObjectsOfType<HeroController>().ToList();

            if (playerControllers.Count == 0 || !playerControllers.Exists(x => !x.GetDamageableBehaviour().IsDie))
                _dontExistPlayers = true;
        }

        UpdateTennistarScreenPointsParameters();
    }

    private void Start()
    {
        LoadCurrentAttributes();
    }

    /// <summary>
    /// Picks the attribute set for the current HP and pushes movement and serve settings into the
    /// follow, serve pattern and repeat-serve components. At zero HP, or when no range matches
    /// (logged as an error), the previous attributes stay.
    /// </summary>
    private void LoadCurrentAttributes()
    {
        if (_sharedDamageableBehaviour.Hp <= 0)
            return;

        var newConfig = _attributesConfigs.Find(x => x.HpRange.Inside(_sharedDamageableBehaviour.Hp));

        if (newConfig == null)
        {
            Debug.LogError("Don't find Tennistar Change Attributes Config for current hp: " + _sharedDamageableBehaviour.Hp);
            return;
        }

        _currentAttributesInfo = newConfig.AttributesInfo;
        _followTargetPositionBehaviour.SetMoveSpeed(_currentAttributesInfo.MoveSpeed);
        _followTargetPositionBehaviour.SetMinDistanceToFollow(_currentAttributesInfo.MinDistanceToMove);
        _serveBulletPatternCone.SetConeAngle(_currentAttributesInfo.ServeRangeAngle);
        _serveBulletPatternCone.SetAllBallsSpeedModify(_currentAttributesInfo.ServeBallSpeedModify);
        _bossRepeatServeBallAction.ExecutionNumber = _currentAttributesInfo.ServeBallNumber;
    }

    /// <summary>
    /// Runs only in Defense or Attack with a hero alive. Because it returns in Other, leaving Other
    /// depends on OnFinishServe or OnFinishAttack setting _state. In Defense the transition check
    /// runs first, so ProcessChangeStateLogic reads the events it sets in the same step. Defense
    /// behaviour then runs only if the state is still Defense, and Attack has no per-step work
    /// here.
    /// </summary>
    private void FixedUpdate()
    {
        if (_state == State.Other || _dontExistPlayers)
            return;

        if (_state == State.Defense)
            CheckDefenseModeTransitions();

        ProcessChangeStateLogic();

        switch (_state)
        {
            case State.Defense:
                ProcessDefenseLogic();
                break;
            case State.Attack:
                break;
            case State.Other:
                break;
            default:
                throw new System.ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// While defending, decides whether the rally is over or an attack can start, by setting global
    /// events rather than _state.
    /// </summary>
    private void CheckDefenseModeTransitions()
    {
        // No ball in either zone. While tired, only the tired timer is cut short and the boss
        // stays in Defense; otherwise the result events are raised, which ProcessChangeStateLogic
        // turns into Other.
        if (CheckIfDontExistBallsInZones())
        {
            if (_isTired)
            {
                // Only while the tired timer is still counting; the boss stays tired until
                // OnFinishTiredAnimation clears _isTired.
                if (_tiredCooldownTimeCount < _currentAttributesInfo.TiredDuration)
                {
                    StopCoroutine("WaitTiredDuration");
                    FinishTired();
                }

                return;
            }

            _followTargetPositionBehaviour.RemoveTarget();
            _followTargetPositionBehaviour.Stop();
            _canEnterDefenseModeEvent.TryDesactiveState();
            _onExitDefenseModeEvent.Trigger(this);
            _canAttackEvent.TryDesactiveState();
            _canServeBallEvent.TryDesactiveState();
            _canProcessResultEvent.TryActiveState();
            _winPongResult.TryActiveState();
        }
        else if (!_isTired)
        {
            // Balls only in the attack zone, attacking allowed and no attack running or cooling
            // down: defense ends and the attack event is raised, so ProcessChangeStateLogic
            // switches to Attack. Otherwise the defense event is kept active.
            if (CheckIfDontExistBallsInDefenseZone() && _currentAttributesInfo.CanAttack &&
            !_attackInCooldown && !_isAttacking)
            {
                _followTargetPositionBehaviour.RemoveTarget();
                _followTargetPositionBehaviour.Stop();
                _canEnterDefenseModeEvent.TryDesactiveState();
                _onExitDefenseModeEvent.Trigger(this);
                _canAttackEvent.TryActiveState();
            }
            else
                _canEnterDefenseModeEvent.TryActiveState();
        }
    }

    /// <summary>
    /// Maps events to a state in priority order: serve or result gives Other, then attack (if the
    /// config allows it) gives Attack, else Defense. Following stops when moving from Defense to
    /// Other.
    /// </summary>
    private void ProcessChangeStateLogic()
    {
        if (_canServeBallEvent.IsActivate() || _canProcessResultEvent.IsActivate())
        {
            if (_state == State.Other)
                return;

            if (_state == State.Defense)
                _followTargetPositionBehaviour.Stop();

            _state = State.Other;
        }
        else if (_canAttackEvent.IsActivate() && _currentAttributesInfo.CanAttack)
        {
            if (_state == State.Attack)
                return;

            _state = State.Attack;
        }
        else if (_state != State.Defense)
        {
            _state = State.Defense;
        }
    }

    /// <summary>
    /// One defense step: choose the ball that will reach the racket line first, move toward where
    /// it will be, then either swing or teleport. The tired check comes before cooldown
    /// bookkeeping, so a boss that becomes tired does nothing else this step.
    /// </summary>
    private void ProcessDefenseLogic()
    {
        if(CheckIfDontExistBallsInZones() || _isTired)
            return;

        if(CheckNeedDoTiredLogic())
        {
            DoTiredLogic();
            return;
        }

        TryDoIncreseDefenseRacketCooldownLogic();

        Rigidbody2D ballBody;
        float interceptionTime;

        // With an on-screen predicted point the boss drives the motor up or down toward it;
        // without one it falls back to following the ball object itself.
        if (TryGetNearInterceptionBall(GetAllBallsBody(), out ballBody, out interceptionTime))
        {
            Vector3 interceptPoint = Vector3.zero;
            var haveInterceptPoint = TryGetInterceptPoint(out interceptPoint, ballBody, interceptionTime);

            if (haveInterceptPoint)
            {
                if (_followTargetPositionBehaviour.IsFollow)
                {
                    _followTargetPositionBehaviour.RemoveTarget();
                    _followTargetPositionBehaviour.Stop();
                }

                // The target y is clamped to the movement limits and only the vertical gap
                // matters; within MinDistanceToMove the motor stops instead of moving.
                Vector3 newPosition = transform.position.WithY(Mathf.Clamp(interceptPoint.y, _yMinPosition, _yMaxPosition));

                if (Mathf.Abs(newPosition.y - transform.position.y) > _currentAttributesInfo.MinDistanceToMove)
                {
                    // A unit vector pointing straight up or down, since only y differs.
                    Vector2 direction = (transform.position.WithY(newPosition.y) - transform.position).normalized;
                    _motor.Move(direction);
                }
                else
                    _motor.Stop();
            }
            else
            {
                _followTargetPositionBehaviour.RemoveTarget();
                _followTargetPositionBehaviour.SetTarget(ballBody.gameObject);

                if (!_followTargetPositionBehaviour.IsFollow)
                    _followTargetPositionBehaviour.Follow();
            }

            // During a teleport all movement is halted, and no swing or new teleport is tried.
            if(_isTeleporting)
            {
                _motor.Stop();
                _followTargetPositionBehaviour.Stop();
                return;
            }

            var ballPosition = ballBody.transform.position;

            // A swing takes priority over a teleport when the ball is already inside the racket
            // box.
            if (CheckPointIsInsideDefenseRacketViewBox(ballPosition))
            {
                DoDefenseRacketLogic();
                return;
            }

            // A teleport needs an on-screen intercept point.
            if(haveInterceptPoint && CheckDoTeleport(ballBody, interceptionTime, interceptPoint))
            {
                DoTeleportLogic(interceptPoint);
            }
        }
        else
        {
            // No ball is heading right toward the boss, so it follows the nearest ball, preferring
            // the defense zone.
            var nearBall = GetNearBall();

            if(nearBall != null)
            {
                _followTargetPositionBehaviour.RemoveTarget();
                _followTargetPositionBehaviour.SetTarget(nearBall);

                if (!_followTargetPositionBehaviour.IsFollow)
                    _followTargetPositionBehaviour.Follow();
            }
        }
    }

    #region DefenseModeLogic

    #region DefenseRacket
        #region IncreaseCooldown
        /// <summary>
        /// Every RacketNumberToIncreaseCooldown swings adds IncreaseCooldownValue to the racket
        /// cooldown. With threshold 3 and increase 0.5, a cooldown of 2 becomes 2.5 after three
        /// swings and 3 after six.
        /// </summary>
        private void TryDoIncreseDefenseRacketCooldownLogic()
        {
            if (!_currentAttributesInfo.CanIncreaseDefenseRacketCooldown)
                return;

            if (_racketCountToIncreaseCooldown >= _currentAttributesInfo.RacketNumberToIncreaseCooldown)
            {
                _racketCountToIncreaseCooldown = 0;
                _racketIncreaseCooldownValue += _currentAttributesInfo.IncreaseCooldownValue;
            }
        }
        #endregion
        #region Tired
        /// <summary>
        /// True once the swing count reaches the configured threshold; a threshold of 0 makes it
        /// true on the first defense step.
        /// </summary>
        private bool CheckNeedDoTiredLogic()
        {
            if(!_currentAttributesInfo.CanTired)
                return false;

            return _racketCountToTurnTired >= _currentAttributesInfo.RacketNumberToTurnTired;
        }

        /// <summary>
        /// Starts the tired period: drops the ball target, cancels any racket cooldown so the
        /// racket is ready afterwards, and restarts the swing count. Coroutines here are started by
        /// name so that StopCoroutine with the same name can stop them.
        /// </summary>
        private void DoTiredLogic()
        {
            if (_isTired)
                return;

            _followTargetPositionBehaviour.RemoveTarget();
            _followTargetPositionBehaviour.Stop();
            StopCoroutine("WaitDefenseRacketDelay");
            _defenseRacketCooldownTimeCount = 0;
            _defenseRacketInCooldown = false;
            _isTired = true;
            _racketCountToTurnTired = 0;
            StartCoroutine("WaitTiredDuration");
            OnTired.Trigger();
        }

        /// <summary>
        /// Counts fixed steps up to TiredDuration; with 1 s and a fixedDeltaTime of 0.02 that is 50
        /// steps. CheckDefenseModeTransitions reads the count to cut the period short.
        /// </summary>
        private IEnumerator WaitTiredDuration()
        {
            _tiredCooldownTimeCount = 0;

            while (_tiredCooldownTimeCount < _currentAttributesInfo.TiredDuration)
            {
                _tiredCooldownTimeCount += Time.fixedDeltaTime;
                yield return new WaitForFixedUpdate();
            }

            FinishTired();
        }

        /// <summary>
        /// Ends only the timed part of tiredness; _isTired stays set until OnFinishTiredAnimation.
        /// </summary>
        private void FinishTired()
        {
            _tiredCooldownTimeCount = 0;
            OnFinishTiredDuration.Trigger();
        }

        public void OnFinishTiredAnimation()
        {
            _isTired = false;
        }
        #endregion
    #endregion

    #region BallIntercept
    /// <summary>
    /// Axis-aligned box centred at the view centre, with half-sizes _xDistanceToAttack and
    /// _yDistanceToAttack. With the boss at the origin and defaults, a ball at (0.3, 0.2) is 0.24
    /// and 0.14 away on each axis, so it is inside.
    /// </summary>
    private bool CheckPointIsInsideDefenseRacketViewBox(Vector3 position)
    {
        return Mathf.Abs(position.x - (this.transform.position.x + _xViewOffset)) <= _xDistanceToAttack
                && Mathf.Abs(position.y - (this.transform.position.y + _yViewOffset)) <= _yDistanceToAttack;
    }

    /// <summary>
    /// Predicts the ball position linearly after interceptionTime. If that point is off screen, it
    /// mirrors the overshoot off the top or bottom camera limit once, and fails if the result is
    /// still off screen.
    /// </summary>
    private bool TryGetInterceptPoint(out Vector3 interceptPoint, Rigidbody2D ballBody, float interceptionTime)
    {
        //Versão para a colisão com paredes em entrevalos diferentes de 180 e 0
        Vector3 ballBodyMoveVelocity = ballBody.transform.position + ballBody.velocity.ToVector3() - ballBody.transform.position;
        // ballBodyMoveVelocity equals the body velocity because the position terms cancel, so this
        // is position plus velocity times time.
        interceptPoint = ballBody.transform.position + (ballBodyMoveVelocity * interceptionTime);

        //Valida se o ponto inicial de interceptação esta ferá da tela, caso esteja verifica se praticando uma colisão ele passar a interceptar dentro da tela!
        if (!CameraTool.CheckPositionIsOnScreen(interceptPoint))
        {
            Vector2[] limits = CameraTool.GetCameraLimitsInWorld(null, false);
            // Index 2 of the camera limits is taken as the wall for upward balls and index 1 for
            // downward ones; only their y is used.
            int yLimitIndex = ballBody.velocity.y > 0 ? 2 : 1;

            // Time until the ball reaches that wall's y at its current vertical speed.
            var timeForCollideWithWall = (Mathf.Abs(limits[yLimitIndex].y - ballBody.transform.position.y) / Mathf.Abs(ballBody.velocity.y));
            Vector3 positionOnwallCollision = ballBody.transform.position + (ballBodyMoveVelocity * timeForCollideWithWall);

            // The overshoot is measured as the straight distance from the wall hit point to the
            // unbounced predicted point, then laid back inside from the wall, signed by direction.
            // Example: ball at (0,0) with velocity (1,1), time 2 and the wall at y 1 gives
            // predicted (2,2), wall hit (1,1), legs 1 and -1, length 1.414, and new y 1 - 1.414 =
            // -0.414 with x still 2.
            float aCathetus = interceptPoint.y - limits[yLimitIndex].y;
            float bCathetus = positionOnwallCollision.x - interceptPoint.x;
            float hypotenuse = Mathf.Sqrt(Mathf.Pow(aCathetus, 2) + Mathf.Pow(bCathetus, 2));
            hypotenuse *= (ballBody.velocity.y < 0) ? -1f : 1f;

            Vector3 newInterceptPoint = interceptPoint.WithY(limits[yLimitIndex].y - hypotenuse);

            if (!CameraTool.CheckPositionIsOnScreen(newInterceptPoint))
                return false;
            else
                interceptPoint = newInterceptPoint;
        }

        return true;
    }
    #endregion

    #region TeleportLogic
    /// <summary>
    /// Decides whether teleporting beats walking. It refuses while a teleport is cooling down or
    /// running, or when the teleport budget is spent.
    /// </summary>
    private bool CheckDoTeleport(Rigidbody2D ballBody, float interceptionTime, Vector3 ballPositionOnIntercept)
    {
        if (_teleportInCooldown || _isTeleporting || _currentAttributesInfo.TeleportNumber <= 0 ||
            _currentAttributesInfo.TeleportNumber <= _useTeleportCount)
            return false;

        // If the racket will still be cooling down when the ball arrives, a teleport (which clears
        // that cooldown) is used whenever its animation fits before arrival. Example: cooldown 2,
        // 1.0 s elapsed and fixedDeltaTime 0.02 leave 0.98 s, so a ball due in 0.6 s qualifies if
        // 0.6 exceeds the teleport duration.
        if (_defenseRacketInCooldown && _currentAttributesInfo.CanUseTeleportToResetRacketCooldown &&
            _currentAttributesInfo.DefenseRacketCooldown - (_defenseRacketCooldownTimeCount + Time.fixedDeltaTime) >= interceptionTime)
        {
            return interceptionTime > _teleportAnimationDuration;
        }

        // Walking time to the intercept y at MoveSpeed; 0.8 apart at speed 1 takes 0.8 s, so a
        // ball due in 0.5 s cannot be reached on foot.
        float timeToReachPositionY = ((Mathf.Abs(this.transform.position.y - ballPositionOnIntercept.y)) / _currentAttributesInfo.MoveSpeed);
        bool executeLogicFirstPart = interceptionTime >= timeToReachPositionY;

        if (!executeLogicFirstPart)
        {
            // Assumes the boss moves interceptionTime units toward the target and shifts the three
            // box sides by that much. If the ball's path from now to the intercept point crosses
            // any shifted side, the ball is taken to meet the box and no teleport is made.
            Vector2 moveAssumption = (ballPositionOnIntercept.y > this.transform.position.y ? Vector3.up : Vector3.down) * interceptionTime;

            bool firstCheck = IsIntersectingAlternative(ballBody.position, ballPositionOnIntercept, DownRacketViewPositionStart + moveAssumption, DownRacketViewPositionEnd + moveAssumption);
            bool secondCheck = IsIntersectingAlternative(ballBody.position, ballPositionOnIntercept, UpRacketViewPositionStart + moveAssumption, UpRacketViewPositionEnd + moveAssumption);
            bool thirdCheck = IsIntersectingAlternative(ballBody.position, ballPositionOnIntercept, LeftRacketViewPositionDown + moveAssumption, LeftRacketViewPositionUp + moveAssumption);

            if (firstCheck || secondCheck || thirdCheck)
                return false;
        }

        // Teleports only when walking is too slow and the teleport animation ends before the ball
        // arrives.
        return !executeLogicFirstPart && interceptionTime > _teleportAnimationDuration;
    }

    /// <summary>
    /// Segment intersection in parametric form: u_A and u_B are fractions along each segment, and
    /// both must lie in 0 to 1, ends included. Parallel or collinear segments give a zero
    /// denominator and count as not crossing. Example: (0,0)-(2,2) against (0,2)-(2,0) gives
    /// denominator -8 and both fractions 0.5, crossing at (1,1).
    /// </summary>
    private bool IsIntersectingAlternative(Vector3 line1Start, Vector3 line1End, Vector3 line2Start, Vector3 line2End)
    {
        bool isIntersecting = false;

        float denominator = ((line2End.y - line2Start.y) * (line1End.x - line1Start.x)) - ((line2End.x - line2Start.x) * (line1End.y - line1Start.y));

        if (denominator != 0)
        {
            float u_A = (((line2End.x - line2Start.x) * (line1Start.y - line2Start.y))
                         - ((line2End.y - line2Start.y) * (line1Start.x - line2Start.x))) / denominator;

            float u_B = (((line1End.x - line1Start.x) * (line1Start.y - line2Start.y))
                        - ((line1End.y - line1Start.y) * (line1Start.x - line2Start.x))) / denominator;

            if (u_A >= 0 && u_A <= 1 && u_B >= 0 && u_B <= 1)
                isIntersecting = true;
        }

        return isIntersecting;
    }
    #endregion

    #region DefenseRacket/Teleport
    /// <summary>
    /// Among balls moving right and not yet past the view centre x, returns the one with the
    /// smallest time to reach the racket line. With none, it returns false, a null body and
    /// infinite time.
    /// </summary>
    private bool TryGetNearInterceptionBall(List<Rigidbody2D> ballsBody, out Rigidbody2D nearInteceptionBallMotor, out float timeToIntercept)
    {
        nearInteceptionBallMotor = null;
        timeToIntercept = float.PositiveInfinity;

        var ballsToIntercept = ballsBody.FindAll(x => x.velocity.x > 0 && x.position.x <= this.transform.position.x + _xViewOffset);

        if (ballsToIntercept.Count == 0)
            return false;

        // Racket line x: the view centre x minus half the gap between the transform and the left
        // point. With defaults the gap is 0.31, so at boss x 2 the line is |2.06 - 0.155| = 1.905,
        // and a ball at x 0.905 moving at 2 arrives in 0.5 s.
        float xPositionToReach = Mathf.Abs(transform.position.x + _xViewOffset - (Mathf.Abs(this.transform.position.x - LeftRacketViewPosition.x) / 2f));

        nearInteceptionBallMotor = ballsToIntercept[0];
        timeToIntercept = Mathf.Abs(xPositionToReach - nearInteceptionBallMotor.transform.position.x) / nearInteceptionBallMotor.velocity.x;

        for (int i = 1; i < ballsToIntercept.Count; i++)
        {
            var body = ballsToIntercept[i];
            var time = Mathf.Abs(xPositionToReach - body.transform.position.x) / body.velocity.x;

            // The strict comparison keeps the earlier ball on ties.
            if (timeToIntercept > time)
            {
                timeToIntercept = time;
                nearInteceptionBallMotor = body;
            }
        }

        return true;
    }

    /// <summary>
    /// Nearest ball by straight distance that has not passed the view centre x. It looks in the
    /// defense zone first, and in the attack zone only when the defense zone has none; it returns
    /// null when neither has one.
    /// </summary>
    private GameObject GetNearBall()
    {
        var defenseBalls = _defenseZoneColliderRegion.GetObjectsInColliderRegion().FindAll(x =>
                                                                                      x != null &&
                                                                                      x.transform.position.x <= transform.position.x + _xViewOffset &&
                                                                                      x.GetComponent<BulletBall>() != null);

        if (defenseBalls.Count > 0)
        {
            if (defenseBalls.Count > 1)
                defenseBalls = defenseBalls.OrderBy(x => Vector2.Distance(x.transform.position, transform.position)).ToList();

            return defenseBalls[0].gameObject;
        }

        var attackBalls = _attackZoneColliderRegion.GetObjectsInColliderRegion().FindAll(x =>
                                                                                      x != null &&
                                                                                      x.transform.position.x <= transform.position.x + _xViewOffset &&
                                                                                      x.GetComponent<BulletBall>() != null);

        if (attackBalls.Count > 0)
        {
            if (attackBalls.Count > 1)
                attackBalls = attackBalls.OrderBy(x => Vector2.Distance(x.transform.position, transform.position)).ToList();

            return attackBalls[0].gameObject;
        }

        return null;
    }

    /// <summary>
    /// Swings once per cooldown, counting the swing toward the cooldown increase and toward
    /// tiredness when those are enabled, then starts the cooldown timer.
    /// </summary>
    private void DoDefenseRacketLogic()
    {
        if (_defenseRacketInCooldown)
            return;

        if (_currentAttributesInfo.CanIncreaseDefenseRacketCooldown)
            _racketCountToIncreaseCooldown++;

        if (_currentAttributesInfo.CanTired)
            _racketCountToTurnTired++;

        _defenseRacketInCooldown = true;
        _racketBehaviour.Racket(1);
        OnUseRacket.Trigger();
        StartCoroutine("WaitDefenseRacketDelay");
    }

    /// <summary>
    /// Starts a teleport: stores the target y, spends one teleport, cancels the racket cooldown so
    /// the racket is ready on arrival, and speeds up the animators. MoveToTeleportPoint and
    /// FinishTeleport complete it later.
    /// </summary>
    private void DoTeleportLogic(Vector3 interceptPoint)
    {
        _teleportInterceptionPositionY = interceptPoint.y;
        _useTeleportCount++;
        _isTeleporting = true;
        _defenseRacketInCooldown = false;
        _defenseRacketCooldownTimeCount = 0;
        StopCoroutine("WaitDefenseRacketDelay");
        OnStartTeleportAnimation();
        OnUseTeleport.Trigger();
    }

    /// <summary>
    /// Jumps to the stored target y, clamped to the movement limits; ignored unless a teleport is
    /// running with a target set.
    /// </summary>
    public void MoveToTeleportPoint()
    {
        if (!_isTeleporting)
            return;

        if (_teleportInterceptionPositionY.Equals(float.NegativeInfinity))
            return;

        Vector3 newPosition = transform.position.WithY(Mathf.Clamp(_teleportInterceptionPositionY, _yMinPosition, _yMaxPosition));
        transform.position = newPosition;
    }

    /// <summary>
    /// Ends a running teleport: starts its cooldown, clears the target and restores animator
    /// speeds.
    /// </summary>
    public void FinishTeleport()
    {
        if (!_isTeleporting)
            return;

        _teleportInCooldown = true;
        _isTeleporting = false;
        _teleportInterceptionPositionY = float.NegativeInfinity;
        OnFinishTeleportAnimation();
        StartCoroutine("WaitTeleportDelay");
    }

    public void OnStartTeleportAnimation()
    {
        _animatorManager.SetAnimatorSpeed(_currentAttributesInfo.TeleportAnimationVelocity);
        _hairAnimatorManager.SetAnimatorSpeed(_currentAttributesInfo.TeleportAnimationVelocity);
    }

    public void OnFinishTeleportAnimation()
    {
        _animatorManager.SetAnimatorSpeed(_initialAnimatorVelocity);
        _hairAnimatorManager.SetAnimatorSpeed(_initialHairAnimatorVelocity);
    }

    /// <summary>
    /// Clears _teleportInCooldown after TeleportCooldown seconds of fixed steps.
    /// </summary>
    private IEnumerator WaitTeleportDelay()
    {
        float time = 0;

        while (time < _currentAttributesInfo.TeleportCooldown)
        {
            time += Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }

        _teleportInCooldown = false;
    }

    /// <summary>
    /// The racket cooldown lasts the base value plus the accumulated increase; with 2 and 0.5 that
    /// is about 125 fixed steps at 0.02. Its elapsed count is shared with CheckDoTeleport.
    /// </summary>
    private IEnumerator WaitDefenseRacketDelay()
    {
        _defenseRacketCooldownTimeCount = 0;

        while (_defenseRacketCooldownTimeCount < _currentAttributesInfo.DefenseRacketCooldown + _racketIncreaseCooldownValue)
        {
            _defenseRacketCooldownTimeCount += Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }

        _defenseRacketCooldownTimeCount = 0;
        _defenseRacketInCooldown = false;
    }
    #endregion
    #endregion

    #region AttackModeLogic
    /// <summary>
    /// Clearing the attack event lets the next ProcessChangeStateLogic move the state back to
    /// Defense unless serve or result events are active. Meanwhile _isAttacking stops
    /// CheckDefenseModeTransitions from raising the event again until OnFinishAttack.
    /// </summary>
    public void OnStartAttack()
    {
        _isAttacking = true;
        _canAttackEvent.DesactiveState();
    }

    /// <summary>
    /// Returns to Defense directly and blocks new attacks until AttackCooldown has passed.
    /// </summary>
    public void OnFinishAttack()
    {
        _canAttackEvent.DesactiveState();
        _attackInCooldown = true;
        _isAttacking = false;
        _state = State.Defense;
        _canEnterDefenseModeEvent.TryActiveState();
        StartCoroutine("WaitAttackDelayTime");
    }

    private IEnumerator WaitAttackDelayTime()
    {
        float time = 0;

        while (time < _currentAttributesInfo.AttackCooldown)
        {
            time += Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }

        _attackInCooldown = false;
    }

    /// <summary>
    /// Closes the result phase and raises the serve event; the state stays Other until
    /// OnFinishServe.
    /// </summary>
    public void OnFinishProcessResult()
    {
        _canProcessResultEvent.DesactiveState();
        _winPongResult.DesactiveState();
        _canServeBallEvent.TryActiveState();
    }
    #endregion

    #region ServeLogic

    /// <summary>
    /// The serve animation plays at the configured speed until OnFinishServeAnimation restores it.
    /// </summary>
    public void OnStartServeAnimation()
    {
        _animatorManager.SetAnimatorSpeed(_currentAttributesInfo.ServeAnimationVelocity);
    }

    public void OnFinishServeAnimation()
    {
        _animatorManager.SetAnimatorSpeed(_initialAnimatorVelocity);
    }

    /// <summary>
    /// Clears the serve event and enters Defense directly, since FixedUpdate does not change state
    /// while in Other.
    /// </summary>
    public void OnFinishServe()
    {
        _canServeBallEvent.DesactiveState();
        _state = State.Defense;
        _canEnterDefenseModeEvent.TryActiveState();
    }
    #endregion

    /// <summary>
    /// Handles a hit on the boss. All coroutines are stopped first, which is why every cooldown,
    /// tired and teleport flag is reset below. A hit from an attacker that leaves HP at zero only
    /// raises the last-damage event. Otherwise attributes are reloaded for the new HP, events move
    /// to the result phase, the hitting side scores, and the state becomes Other.
    /// </summary>
    public void OnDamageTaken(DamageInfo info)
    {
        StopAllCoroutines();

        if (_sharedDamageableBehaviour.Hp <= 0 && info.Attacker != null)
        {
            _takeLastDamageEvent.ActiveState();
            return;
        }

        if (_state == State.Defense)
            _onExitDefenseModeEvent.Trigger(this);

        // Reloading here can switch to another attribute set as HP falls.
        LoadCurrentAttributes();

        //Returns defaults
        _attackInCooldown = false;
        _isAttacking = false;
        _teleportInCooldown = false;
        _isTeleporting = false;
        _isTired = false;
        _defenseRacketInCooldown = false;
        _defenseRacketCooldownTimeCount = 0;
        _tiredCooldownTimeCount = 0;
        _racketCountToTurnTired = 0;
        _racketCountToIncreaseCooldown = 0;
        _racketIncreaseCooldownValue = 0;

        _followTargetPositionBehaviour.RemoveTarget();
        _followTargetPositionBehaviour.Stop();
        _canServeBallEvent.DesactiveState();
        _canEnterDefenseModeEvent.DesactiveState();
        _canAttackEvent.DesactiveState();
        // The result phase is raised with the win event inactive, unlike the result reached in
        // CheckDefenseModeTransitions.
        _canProcessResultEvent.ActiveState();
        _winPongResult.DesactiveState();
        // Fires OnFinishTiredDuration even if the boss was not tired.
        FinishTired();

        // Counting up, the players gain a point; counting down, the boss score loses one.
        if (_scoreCrescentCount)
        {
            _playerScore++;
            _playerScoreTextMesh.text = _playerScore.ToString();
            OnPlayerScoreChange.Trigger();
        }
        else
        {
            _tennistarScore--;
            _tennistarScoreTextMesh.text = _tennistarScore.ToString();
            OnTennistarScoreChange.Trigger();
        }

        if (_currentAttributesInfo.ResetTeleportNumberOnHurt)
            _useTeleportCount = 0;

        _state = State.Other;
    }

    /// <summary>
    /// Forces the boss to die only while it still has HP and at least one hero is alive. Without a
    /// PlayerManager, the loop stops at the first hero with HP above zero.
    /// </summary>
    public void OnHeadShotDestroy(WorldObject obj)
    {
        //Force die:

        bool thereIsPlayerAlive = false;
        PlayerManager playerManager = FindObjectOfType<PlayerManager>();

        if (playerManager != null)
            thereIsPlayerAlive = playerManager.TherePlayerAlive();
        else
        {
            foreach (var playerController in FindObjectsOfType<HeroController>())
            {
                thereIsPlayerAlive = playerController.GetDamageableBehaviour().Hp > 0;

                if (thereIsPlayerAlive)
                    break;
            }
        }

        if (thereIsPlayerAlive && _sharedDamageableBehaviour.Hp > 0)
            _sharedDamageableBehaviour.ForceDie();
    }

    /// <summary>
    /// True only when neither zone holds a ball.
    /// </summary>
    private bool CheckIfDontExistBallsInZones()
    {
        return CheckIfDontExistBallsInDefenseZone() && CheckIfDontExistBallsInAttackZone();
    }

    private bool CheckIfDontExistBallsInDefenseZone()
    {
        if (_defenseZoneColliderRegion.GetObjectsInColliderRegion().
        FindAll(x => x.GetComponent<BulletBall>() != null).Count == 0)
            return true;

        return false;
    }

    private bool CheckIfDontExistBallsInAttackZone()
    {
        if (_attackZoneColliderRegion.GetObjectsInColliderRegion().
        FindAll(x => x.GetComponent<BulletBall>() != null).Count == 0)
            return true;

        return false;
    }

    /// <summary>
    /// Rigidbodies of balls in the attack zone, then the defense zone. A ball in both zones appears
    /// twice, which does not change the earliest-arrival choice.
    /// </summary>
    private List<Rigidbody2D> GetAllBallsBody()
    {
        var allBallsBody = new List<Rigidbody2D>();
        var attackZoneBalls = _attackZoneColliderRegion.GetObjectsInColliderRegion().
        FindAll(x => x.GetComponent<BulletBall>() != null);
        var defenseZoneBalls = _defenseZoneColliderRegion.GetObjectsInColliderRegion().
        FindAll(x => x.GetComponent<BulletBall>() != null);

        foreach (var attackZoneBall in attackZoneBalls)
            allBallsBody.Add(attackZoneBall.GetComponent<Rigidbody2D>());

        foreach (var defenseZoneBall in defenseZoneBalls)
            allBallsBody.Add(defenseZoneBall.GetComponent<Rigidbody2D>());

        return allBallsBody;
    }

    /// <summary>
    /// Pairs an HP range with the attributes used while the boss HP is inside it.
    /// </summary>
    [System.Serializable]
    public class ChangeAttributesConfig
    {
        public RangeIntValue HpRange;
        public AttributesInfo AttributesInfo;
    }

    /// <summary>
    /// Other covers serving, result processing and the time after a boss hit.
    /// </summary>
    public enum State
    {
        Defense,
        Attack,
        Other
    }

    [System.Serializable]
    public class AttributesInfo
    {
        //DEFENSE
        //Move:
        public float MoveSpeed = 1;
        public float MinDistanceToMove = 0.05f;
        //Serve:
        public float ServeAnimationVelocity = 1;
        public int ServeBallNumber = 1;
        /// <summary>
        /// Cone angle range for serves, passed to the serve pattern.
        /// </summary>
        public RangeValue ServeRangeAngle = new RangeValue(-45, 45);
        public float ServeBallSpeedModify = 1;
        //DefenseRacket:
        public float DefenseRacketCooldown = 2f;
        /// <summary>
        /// Enables the swing counter that raises the racket cooldown every
        /// RacketNumberToIncreaseCooldown swings.
        /// </summary>
        public bool CanIncreaseDefenseRacketCooldown;
        public int RacketNumberToIncreaseCooldown;
        public float IncreaseCooldownValue;
        //Tired:
        public bool CanTired;
        public int RacketNumberToTurnTired;
        public float TiredDuration;

        //ATTACK
        public bool CanAttack;
        public float AttackCooldown = 2f;

        //TELEPORT
        public float TeleportNumber;
        public float TeleportCooldown = 2f;
        /// <summary>
        /// Animator speed during teleports; it also divides the clip lengths in
        /// _teleportAnimationDuration.
        /// </summary>
        public float TeleportAnimationVelocity = 1;
        public bool CanUseTeleportToResetRacketCooldown;
        /// <summary>
        /// Refills the teleport budget on each boss hit.
        /// </summary>
        public bool ResetTeleportNumberOnHurt = true;
    }
}
