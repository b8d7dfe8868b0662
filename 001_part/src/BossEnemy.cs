/*
 * Runs a boss fight by chaining routines on the child BossRoutineManager. StartBoss raises
 * OnBossStart, lets the heroes skip, and runs the start routine. Each routine ends in
 * FinishCurrentRoutine, which uses the shared damageable's Hp and MaxHp to pick the next state
 * routine, or a transition routine when the state changes. Damage can end the fight (end routine,
 * then FinishBoss), start a pending transition, or play a body piece's damage routine or the
 * default one. Awake caches the child components and registers the damage handler.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BossEnemy : WorldObject
{
    public bool AutoStartBoss;
    [SerializeField] protected bool _enable;
    public string BossName;
    public Sprite BossIcon;
    public BossVersusScreen BossVersusScreen;
    public CinematicObject BossCinematic;
    public CinematicObject BossWarning;
    
    public bool FastBossLoad;
    /// <summary>
    /// List order is priority: NextState returns the first entry whose Avaliable check passes for
    /// the current Hp and MaxHp.
    /// </summary>
    [SerializeField] protected List<BossState> _states = new List<BossState>();

    /// <summary>
    /// Searched in order like _states; the first available transition wins.
    /// </summary>
    [SerializeField] protected List<BossStateTransition> _transitions = new List<BossStateTransition>();

    [SerializeField] protected BossRoutine _startRoutine;

    [SerializeField] protected BossRoutine _endRoutine;

    [SerializeField] protected BossRoutine _defaultDamageRoutine;

    protected BossState _currentState;

    /// <summary>
    /// Set only in ExecuteTransition and never cleared, so a transition cannot run twice in a row;
    /// it can run again only after another transition has run.
    /// </summary>
    protected BossStateTransition _lastTransition;

    protected  List<BossBodyPiece> _bossPieces = new List<BossBodyPiece>();

    public List<BossBodyPiece> BossPieces => _bossPieces;

    public BossGameEvent OnBossStart = new BossGameEvent();

    public BossGameEvent OnBossKilled = new BossGameEvent();

    public BossGameEvent OnBossDestroy = new BossGameEvent();

    public bool Dying { get; private set; }

    public int Points = 150000;

    private AnimatorManager _internalAnimatorManager;

    /// <summary>
    /// These lazy properties look up the component on first access and cache it; a null result is
    /// looked up again on the next access.
    /// </summary>
    public AnimatorManager AnimatorManager => _internalAnimatorManager ?? (_internalAnimatorManager = GetComponent<AnimatorManager>());

    private BossRoutineManager _internalRoutineManager;

    public BossRoutineManager RoutineManager => _internalRoutineManager ?? (_internalRoutineManager = GetComponentInChildren<BossRoutineManager>());

    private BossSpriteManager _internalSpriteManager;

    public BossSpriteManager SpriteManager => _internalSpriteManager ?? (_internalSpriteManager = GetComponentInChildren<BossSpriteManager>());

    private BossWaveManager _internalWaveManager;

    public BossWaveManager WaveManager => _internalWaveManager ?? (_internalWaveManager = GetComponentInChildren<BossWaveManager>());

    

    private EnemyShotSpawner _internalShotSpawner;

    private SharedDamageableBehaviour _internalSharedDamageable;

    public SharedDamageableBehaviour SharedDamageable
    {
        get
        {
            if (_internalSharedDamageable != null) return _internalSharedDamageable;
            
            _internalSharedDamageable = GetComponentInChildren<SharedDamageableBehaviour>();
            
            return _internalSharedDamageable;
        }
    }

    
    
    private BossMoveManager _internalMoveManager;

    public BossMoveManager MoveManager => _internalMoveManager ?? (_internalMoveManager = GetComponentInChildren<BossMoveManager>());
    
    

    private BossEventManager _internalEventManager;

    public BossEventManager EventManager => _internalEventManager ?? (_internalEventManager = GetComponentInChildren<BossEventManager>());

    public BossManager Manager { get; protected set; }

    protected override void Start()
    {
        base.Start();
        if (AutoStartBoss)
        {
            // Invoke uses scaled time, so the 0.5 second delay stretches or shrinks with
            // Time.timeScale.
            Invoke(nameof(PickAndStartRoutine), 0.5f);
        }
        
    }

    [InspectorButton]
    public void PickAndStartRoutine()
    {
        StartBoss();
    }

    [InspectorButton]
    public void ForceBossInit()
    {
        // Reading the properties caches each component that is found; && stops at the first
        // missing one, and any later ones are resolved on their first use.
        if (AnimatorManager && RoutineManager && SpriteManager && WaveManager)
        {
            return;
        }
    }

    [InspectorButton]
    public void StopRoutines()
    {
        StopAllCoroutines();
    }
    
    [InspectorButton]
    public void StopAll()
    {
        // StopAll runs on death before the end routine starts, so it does not cancel the end
        // routine.
        if (_internalShotSpawner) _internalShotSpawner.StopLogic();
        StopAllCoroutines();
            
        RoutineManager.StopAll();
        SpriteManager.StopAllCoroutines();
    }
    
    public void StartBoss()
    {
        OnBossStart.Setup(this);
        OnBossStart.Trigger();
        
        RegisterPlayersSkipEvent();
        
        // FinishCurrentRoutine is the completion callback. While _currentState is still null it
        // skips transitions and starts the first matching state.
        RoutineManager.Execute(_startRoutine, this, FinishCurrentRoutine);
        
        // With FastBossLoad, the main routine that was just started is skipped at once.
        if(FastBossLoad) RoutineManager.SkipMainRoutine(this);
    }

    void RegisterPlayersSkipEvent()
    {
        var playerManager = FindObjectOfType<PlayerManager>();
        
        List<HeroController> heroes = new List<HeroController>();

        if (playerManager != null)
        {
            // With a PlayerManager, only the heroes it returns get the skip handler; otherwise
            // every HeroController in the scene does.
            heroes = playerManager.GetAllLivesHeroController();
        }
        else
        {
            heroes = FindObjectsOfType<HeroController>().ToList();
        }
        
        foreach (var heroController in heroes)
        {
            heroController.UserInput.SetCheckSkipButton(true);
            // A hero without a SkipInputController still gets skip checking turned on, but no
            // handler is registered for it.
            heroController
                .UserInput
                .SkipInputController?.OnSkip.Register(
                    () =>
                    {
                        // The first skip by any hero turns skip checking off for all heroes in the
                        // captured list and skips the main routine.
                        foreach (var hero in heroes)
                        {
                            hero.UserInput.SetCheckSkipButton(false);
                        }
                        RoutineManager.SkipMainRoutine(this);
                    },
                    () => !heroController.UserInput.CheckSkipButton
                );
        }
    }

    private void Awake()
    {
        _internalShotSpawner = GetComponentInChildren<EnemyShotSpawner>();
        
        // Replaces the field's initial empty list with the pieces present under this object at
        // Awake.
        _bossPieces = GetComponentsInChildren<BossBodyPiece>().ToList();
        
        ForceBossInit();
        
        // All damage to the boss arrives through the shared damageable, so this handler decides
        // death, transitions and damage reactions.
        SharedDamageable.OnDamageTaken.Register(OnDamageTaken);
        
        SpriteManager.Setup(this);
    }

    /// <summary>
    /// Returns true only when a transition was started, so OnDamageTaken then skips the damage
    /// routine. Transitions marked DoAfterDamageRoutine are left for FinishCurrentRoutine after the
    /// damage routine ends.
    /// </summary>
    private bool TryExecuteTranstitionBeforeDamage()
    {
        if (Dying) return false;
        var nextState = NextState();

        // The (object) casts compare references, so the state counts as changed only when a
        // different state instance matches.
        if (_currentState == null || nextState == null || (object) nextState == _currentState) return false;

        var nextTransition = NextTransition();

        if (nextTransition == null || (object) _lastTransition == nextTransition || nextTransition.DoAfterDamageRoutine)
            return false;

        // The main routine is stopped before the transition so the two do not run together.
        RoutineManager.StopMainRoutine();
        
        ExecuteTransition(nextTransition);

        return true;
    }
    
    void FinishBoss()
    {
        OnBossDestroy.Setup(this);
        OnBossDestroy.Trigger();
        // Runs as the end routine's completion callback, after OnBossKilled has fired.
        DestroyThis();
    }

    private BossState NextState()
    {
        return _states.FirstOrDefault(x => x.Avaliable(SharedDamageable.Hp, SharedDamageable.MaxHp));
        
    }

    private BossStateTransition NextTransition()
    {
        return _transitions.FirstOrDefault(x => x.Avaliable(SharedDamageable.Hp, SharedDamageable.MaxHp));
    }

    private void ExecuteState(BossState state)
    {
        // When _enable is false, finishing callbacks start nothing, so no new state routines begin
        // after death.
        if (!_enable || state == null) return;
        _currentState = state;
        // The state picks which of its routines to run next and updates its own record of them.
        var entry = state.PickNextAndUpdateRoutines();
        RoutineManager.Execute(entry.Routine, this, FinishCurrentRoutine);
    }
    
    private void ExecuteTransition(BossStateTransition transition)
    {
        if (!_enable) return;
        // Recorded before running so the transition's own completion callback will not select it
        // again.
        _lastTransition = transition;
        RoutineManager.Execute(transition.Routine, this, FinishCurrentRoutine);
    }

    public void FinishCurrentRoutine()
    {
        // Example: the current state is A and Hp drops so that B is the first available state. An
        // available transition T that is not _lastTransition runs. When T finishes, this method
        // runs again, T now equals _lastTransition, and B's routine starts.
        _currentState?.OnFinishRoutine();
        var nextState = NextState();
        
        if (_currentState != null && nextState != null && (object) nextState != _currentState)
        {
            BossStateTransition transition = NextTransition();
            
            if (transition != null && (object)_lastTransition != transition)
            {
                ExecuteTransition(transition);
                return;
            }
        }
        
        // If no state matches the current health, the current state carries on; with neither, no
        // routine starts.
        ExecuteState(nextState ?? _currentState);
    }

    public void ActiveShotSpawnByName(string spawnName)
    {
        if (_internalShotSpawner) _internalShotSpawner.StartLogic(spawnName);
    } 
    
    private void OnDamageTaken(DamageInfo damageInfo)
    {
        // Hp at or below zero is treated as death only once; later hits, with Dying set, fall
        // through both branches.
        if (SharedDamageable.Hp <= 0 && Dying == false)
        {
            StopAll();
            OnBossKilled.Setup(this);
            OnBossKilled.Trigger();
            RoutineManager.Execute(_endRoutine, this, FinishBoss);
            // State routines are disabled after death; Dying is then set so
            // later damage skips this branch.
            _enable = false; 
            Dying = true;
        }
        else if (Dying == false)
        {
            if (TryExecuteTranstitionBeforeDamage()) return;
            
            // Damage to anything other than a BossBodyPiece triggers no damage routine.
            var bossBodyPiece = damageInfo.Damaged.GetComponent<BossBodyPiece>();
            
            if (bossBodyPiece == null)
            {
                return;
            }
                
            
            
            // A piece's own OnDmgRoutine takes precedence; the default runs only when the piece
            // has none.
            if (bossBodyPiece.OnDmgRoutine == null && _defaultDamageRoutine != null)
            {
                // Non-async routines stop the main routine and replace it; async ones run
                // alongside it.
                if(!_defaultDamageRoutine.Synchronism.Async) RoutineManager.StopMainRoutine();
                
                RoutineManager.Execute(_defaultDamageRoutine, this, FinishCurrentRoutine);
                return;
            }

            if (bossBodyPiece.OnDmgRoutine != null)
            {
                if(!bossBodyPiece.OnDmgRoutine.Synchronism.Async) RoutineManager.StopMainRoutine();
                RoutineManager.Execute(bossBodyPiece.OnDmgRoutine, this, FinishCurrentRoutine);
            }
        }
        
        
    }

    public void Setup(BossManager bossManager)
    {
        Manager = bossManager;
    }

    public void StopAllExcept(BossAction action)
    {
        RoutineManager.StopAllExceptWithAction(action);
        MoveManager.StopAllMovePieces();
    }

    CinematicObject _cinematicSummoned;
    
    public void SummomCinematicObject(CinematicObject cinematicPrefab)
    {
        // Only one summoned cinematic is tracked: a running one is finished before the new prefab
        // is instantiated.
        if (_cinematicSummoned)
        {
            Debug.Log("Has another cinematic  in execution. It will be destroyed.");
            
            _cinematicSummoned.FinishCinematic();
        }
        
        _cinematicSummoned = Instantiate(cinematicPrefab);
        
        _cinematicSummoned.StartCinematic();
    }
    
    public void DestroyCinematicObject()
    {
        if(_cinematicSummoned != null)
        {
            _cinematicSummoned.FinishCinematic();
        }
    }
    
    #region Evento

    public VoidGameEvent OnStartApresentation;
    
    public VoidGameEvent OnFinishApresentation;

    #endregion


}
