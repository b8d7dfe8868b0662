/*
 * Runs a cut-scene object: on start it can register skip input, freeze the heroes into the
 * Cinematic state, move them to a set point and parent them to an auxiliary transform. Every way
 * of finishing, whether normal, skipped or forced, goes through one coroutine. That coroutine
 * waits DestroyDelay of unpaused time, releases the heroes, raises OnFinishCinematic and can
 * destroy the object or its root. _isStarted and _isDestroying make starting and finishing run at
 * most once, and GetCinematicDuration estimates the length from the Animator's clips.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using IxvoTec;
using UnityEngine;

public class CinematicObject : MonoBehaviour
{
    [SerializeField] private bool _initOnStart = true;
    [SerializeField] private bool _destroyOnFinish = true;
    /// <summary>
    /// Tiempo para ir hacia el siguiente episodio o algo, por ej
    /// </summary>
    public float DestroyDelay = 0f;
    /// <summary>
    /// Indica si ya comenzó el evento de finalización
    /// </summary>
    private bool _isDestroying = false;
    /// <summary>
    /// Indica si ya fué iniciado
    /// </summary>
    private bool _isStarted = false;
    /// <summary>
    /// Indica si ya terminó
    /// </summary>
    private bool _isFinished = false;

    public bool IsDestroying { get => _isDestroying; }
    public bool IsStarted { get => _isStarted; }
    public bool IsFinished { get => _isFinished; }


    [SerializeField] private bool _destroyRoot = false;

    [SerializeField] [Header("SOUND OPTIONS")]
    private bool _pauseSoundOnBus;
    [SerializeField] private SoundBus _bus;

    //Position options parameters
    [SerializeField] [Header("PLAYER POSITION OPTIONS")]
    private Transform _auxTransform;
    [SerializeField] private bool _GrabPlayers;
    [SerializeField] protected bool _forcePlayerPosition;
    [SerializeField] protected Vector2 _playerPosition;
    [SerializeField] protected RangeValue _minXDistanceBetweenPlayers;
    [SerializeField] protected RangeValue _minYDistanceBetweenPlayers;

    [SerializeField] private bool _freezeAtStart = true;
    [SerializeField] private bool _realeaseAtEnd = true;

    [SerializeField] [Header("SKIP OPTIONS")]
    private bool _canSkipCinematic = false;
    [SerializeField] private bool _cancelCanDoSkipCinematicAfterFinish = true;

    protected EventSlot _internalEventToTrigger = new EventSlot();
    /// <summary>
    /// Identificador genérico responsable de notificar cuando se debe pausar el tiempo por interaccion
    /// </summary>
    public IEventRegister OnTriggerInternalEvent { get => _internalEventToTrigger; }

    [Header("EDITOR EVENTS")]
    public VoidGameEvent OnFinishCinematic;
    public VoidGameEvent OnSkipCinematic;

    private string _startStatePlayer = "";
    private string _endStatePlayer = "";

    private Animator _instanceAnimator;

    /// <summary>
    /// Fetches the Animator on first read and caches it; it stays null when the object has none.
    /// </summary>
    private Animator Animator { get {
            if (_instanceAnimator == null)
                _instanceAnimator = GetComponent<Animator>();
            return _instanceAnimator;
        }
    }

    public Transform AuxTransform { get => _auxTransform; }

    /// <summary>
    /// Heroes come from PlayerManager's living heroes when a PlayerManager exists, else from every
    /// HeroController in the scene. The skip handler turns checking off for all listed heroes,
    /// raises OnSkipCinematic and force-finishes.
    /// </summary>
    private void RegisterPlayersSkipEvent()
    {
        var pl = FindObjectOfType<PlayerManager>();
        var heroes = new List<HeroController>();
        if (pl != null)
            heroes = pl.GetAllLivesHeroController();
        else
            heroes = FindObjectsOfType<HeroController>().ToList();

        foreach (var hero in heroes)
        {
            if (hero.isActiveAndEnabled)
            {
                hero.UserInput.SetCheckSkipButton(true);
                // Because of the null-conditional, a hero without a SkipInputController keeps skip
                // checking enabled but gets no handler.
                hero.UserInput.SkipInputController?.OnSkip.Register(() =>
                {
                    foreach (var hc in heroes)
                        hc.UserInput.SetCheckSkipButton(false);
                    OnSkipCinematic.Trigger();
                    ForceFinishCinematic();
                }, () => _isDestroying);

                // Each hooked hero gets its own registration, so finishing the cinematic switches
                // skip checking off for every one of them.
                if (_cancelCanDoSkipCinematicAfterFinish)
                    OnFinishCinematic.Register(() => hero.UserInput.SetCheckSkipButton(false));
            }
        }
        // With no heroes at all, skipping falls back to the credits input, where either of its two
        // skip controllers ends the cinematic the same way; without that component nothing is
        // registered.
        if (heroes.Count == 0)
        {
            var skipCreditsUserInput = FindObjectOfType<SkipCreditsUserInput>();
            if (skipCreditsUserInput == null)
                return;

            skipCreditsUserInput.RbSkipController.OnSkip.Register(() =>
            {
                OnSkipCinematic.Trigger();
                ForceFinishCinematic();
            });

            skipCreditsUserInput.RgSkipController.OnSkip.Register(() =>
            {
                OnSkipCinematic.Trigger();
                ForceFinishCinematic();
            });




        }

    }

    private void Start()
    {
        _isFinished = false;
        // Skip hooks are set up before the cinematic auto-starts below.
        if (_canSkipCinematic)
            RegisterPlayersSkipEvent();

        if (_initOnStart)
            StartCinematic();
    }

    public void StartCinematic()
    {
        // Repeat calls return here, so ForceFinishCinematic can call this after Start without
        // freezing or moving heroes a second time.
        if (_isStarted) return;

        _isStarted = true;
        var jugadores = FindObjectsOfType<HeroController>().ToList();
        for (int i = 0; i < jugadores.Count; i++)
        {
            var jug = jugadores[i];
            // With freezing and forced positioning, the first hero goes to _playerPosition with no
            // offset and each later one gets a random offset from the two distance ranges. The
            // continue skips the grab below, which then happens in ForceMovePlayerPosition's
            // callback.
            if (_freezeAtStart)
            {
                jug.SetState(HeroController.HeroState.Cinematic);
                if (_forcePlayerPosition)
                {
                    Vector2 correcionByplayer = Vector2.zero;
                    if (i != 0)
                    {
                        correcionByplayer = new Vector2(_minXDistanceBetweenPlayers.GetRandomValue(), _minYDistanceBetweenPlayers.GetRandomValue());
                    }
                    ForceMovePlayerPosition(jug, correcionByplayer);
                    continue;
                }
            }
            // Heroes that were not moved, including unfrozen ones, are parented to _auxTransform
            // straight away and set to the start state.
            if (_auxTransform != null && _GrabPlayers)
            {
                jug.transform.SetParent(_auxTransform);
                jug.gameObject.GetComponentInChildren<HeroVisual>().Play(_startStatePlayer);
            }
        }

        if (_pauseSoundOnBus && _bus != null) _bus.StopSoundsOnBus();
    }

    private void ForceMovePlayerPosition(HeroController heroController, Vector2 correctionPos)
    {
        // Parenting and the start animation happen only when MoveToCinematic invokes this
        // callback, not when the move is requested.
        heroController.MoveToCinematic(_playerPosition + correctionPos, () =>
         {
             if (_auxTransform != null && _GrabPlayers)
             {
                 heroController.transform.SetParent(_auxTransform);
                 heroController.gameObject.GetComponentInChildren<HeroVisual>().Play(_startStatePlayer);
             }
         });
    }

    /// <summary>
    /// Anima para finalizar la animacioon con todo un script que me gusta
    /// </summary>
    public void FinishCinematic()
    {
        StartCoroutine(FinishRoutine());
    }

    /// <summary>
    /// En caso de emergencia, se puede terminar una cinemática
    /// </summary>
    public void ForceFinishCinematic()
    {
        // A finish already in progress is not restarted. Starting first when needed makes the
        // heroes get frozen before ReleasePlayers runs. Zeroing DestroyDelay skips the wait and
        // also lowers later GetCinematicDuration results.
        if (_isDestroying)
            return;

        if (!_isStarted)
            StartCinematic();
        DestroyDelay = 0f;
        StartCoroutine(FinishRoutine());
    }

    private IEnumerator FinishRoutine()
    {
        // Second guard for FinishCinematic, which can reach this coroutine directly.
        if (_isDestroying) yield break;
        _isDestroying = true;

        float t = 0;
        // Only unpaused frame time counts: with DestroyDelay 2 and a 5-second pause in between,
        // the wait lasts about 7 seconds.
        while (t < DestroyDelay)
        {
            if (!GameEnvironment.Paused)
                t += Time.deltaTime;
            yield return null;
        }

        // Heroes are released before OnFinishCinematic fires, so its listeners already see them
        // out of the Cinematic state when _realeaseAtEnd is set.
        ReleasePlayers();

        OnFinishCinematic.Trigger();

        _isFinished = true;
        if (_destroyOnFinish)
        {
            // Destruction waits for the end of the frame, after the finish event's listeners have
            // run.
            yield return new WaitForEndOfFrame();
            DoDestroyLogic();
        }
    }

    public void ReleasePlayers()
    {
        var jugadores = FindObjectsOfType<HeroController>().ToList();
        foreach (var jug in jugadores)
        {
            // Heroes not in the Cinematic state are left as they are.
            if (jug.State != HeroController.HeroState.Cinematic)
                continue;
            // With _realeaseAtEnd off, heroes stay in the Cinematic state but are still
            // un-parented and played the end state.
            if (_realeaseAtEnd)
                jug.SetState(HeroController.HeroState.Normal);
            if (_auxTransform != null && _GrabPlayers)
            {
                jug.transform.SetParent(null);
                jug.gameObject.GetComponentInChildren<HeroVisual>().Play(_endStatePlayer);
            }
        }
    }

    private void DoDestroyLogic()
    {
        // transform.root returns this transform when it has no parent, so with _destroyRoot on,
        // the first branch is taken.
        if (_destroyRoot && transform.root != null)
            Destroy(transform.root.gameObject);
        else
            Destroy(gameObject);
    }

    public void TriggerInternalEvent()
    {
        // Raises whatever was registered through OnTriggerInternalEvent.
        _internalEventToTrigger.Trigger();
    }

    /// <summary>
    /// Envía el nombre de una animacion al HeroVisual de los jugadores 
    /// </summary>
    public void _SendAnimationToPlayers(string name)
    {
        // Unlike ReleasePlayers, this plays the state on every hero regardless of its current
        // state.
        var jugadores = FindObjectsOfType<HeroController>().ToList();

        foreach (HeroController jug in jugadores)
        {
            jug.Visual.Play(name);
        }
    }

    /// <summary>
    /// Devuelve la duración de la cinemática casi exacta
    /// </summary>
    public virtual float GetCinematicDuration()
    {
        // Sums the length of every clip in the controller and adds DestroyDelay. For example,
        // clips of 2 s and 3.5 s with a delay of 1 give 6.5. With no Animator or no clips the
        // result is 0 and the delay is not added.
        float rta = 0f;
        if (Animator != null)
        {
            var controller = Animator.runtimeAnimatorController;
            var clips = controller.animationClips;
            if (clips.Length > 0)
            {
                for (int i = 0; i < clips.Length; i++)
                {
                    rta += clips[i].length;
                }
                rta += DestroyDelay;
            }
        }
        return rta;
    }
}
