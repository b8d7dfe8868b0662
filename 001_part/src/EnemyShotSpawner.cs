/*
 * Drives the IBulletPattern components under this object as one run. StartLogic starts those that
 * can shoot, or only the first whose name matches, and records them in _tempPatterns. The first
 * pattern start of a run fires OnStartPatterns. When as many tracked patterns have ended as were
 * started, OnEndPatterns fires and Running goes false. Until then, Running blocks CanShoot.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Se encarga de lanzar lluvia de balas sobre los personajes.
/// </summary>
public class EnemyShotSpawner : MonoBehaviour, IBulletSpawner
{
    protected List<IBulletPattern> _tempPatterns = new List<IBulletPattern>();
    private List<IBulletPattern> _patterns;

    public List<IBulletPattern> Patterns
    {
        get
        {
            if (_patterns == null)
            {
                // Collected once, inactive children included; patterns added later are not picked
                // up.
                _patterns = GetComponentsInChildren<IBulletPattern>(true).ToList();
            }

            return _patterns;
        }
    }

    public bool Running { get; set; }

    [SerializeField] private IBulletSpawnerGameEvent _onLoadPatterns;
    [SerializeField] private IBulletSpawnerGameEvent _onStartPatterns;
    [SerializeField] private IBulletSpawnerGameEvent _onEndPatterns;

    public IBulletSpawnerGameEvent OnLoadPatterns => _onLoadPatterns;
    public IBulletSpawnerGameEvent OnStartPatterns => _onStartPatterns;
    public IBulletSpawnerGameEvent OnEndPatterns => _onEndPatterns;
    
    protected bool _needDispareStartEvent = false;
    
    private int _currentPatternEnded = 0;

    protected virtual void Awake()
    {
        // Within this class, Running is cleared only by this end event.
        _onEndPatterns.Register(
            spawner => Running = false, 
            null
        );

        _needDispareStartEvent = false;

        // Every pattern reports its start and end here, but OnPatternEnd ignores patterns not
        // tracked in the current run.
        for (int i = 0; i < Patterns.Count; i++)
        {
            Patterns[i].OnStart.Register(
                OnPatternStart, 
                null
            );
            Patterns[i].OnEnd.Register(
                OnPatternEnd, 
                null
            );
        }
    }

    public bool CanShoot()
    {
        if (!Running)
        {
            // While a run is going this is false, whatever the patterns report.
            return Patterns.Any(pattern => pattern.CanShoot);
        }

        return false;
    }

    public void StartLogic()
    {
        StartLogic(null);
    }

    public void StopLogic()
    {
        for (int i = 0; i < Patterns.Count; i++)
        {
            Patterns[i].StopLogic();
        }
    }

    public bool ShootBall()
    {
        for (int i = 0; i < Patterns.Count; i++)
        {
            // Patterns not valid as a ball source are ignored even if they spawn balls.
            if (Patterns[i].IsValidAsBallSource && Patterns[i].ShootBall)
            {
                return true;
            }
        }

        return false;
    }

    protected virtual void OnPatternStart(IBulletPattern pattern)
    {
        // The flag is set by StartLogic and after each completed run, which limits this event to
        // the first pattern start of a run.
        if (_needDispareStartEvent)
        {
            _needDispareStartEvent = false;
            _onStartPatterns.Setup(this);
            _onStartPatterns.Trigger();
        }
    }

    protected virtual void OnPatternEnd(IBulletPattern pattern)
    {
        // Only patterns started in this run count; stopping one that never started ends nothing.
        if (!_tempPatterns.Contains(pattern))
        {
            return;
        }

        _currentPatternEnded++;

        // Counts ended patterns against those started in this run.
        if (_currentPatternEnded >= _tempPatterns.Count)
        {
            _tempPatterns.Clear();
            _currentPatternEnded = 0;
            _needDispareStartEvent = true;
            _onEndPatterns.Setup(this);
            _onEndPatterns.Trigger();
        }
    }

    public void StartLogic(string spawnName)
    {
        // Set before any pattern starts, because a pattern raises OnStart from inside its own
        // StartLogic.
        _needDispareStartEvent = true;
        Running = true;
        _onLoadPatterns.Setup(this);
        _onLoadPatterns.Trigger();

        for (int i = 0; i < Patterns.Count; i++)
        {
            if (Patterns[i] == null || Patterns[i].gameObject == null)
            {
                continue;
            }

            if (!Patterns[i].CanShoot)
            {
                continue;
            }

            // With no name, every pattern that can shoot starts, and each is tracked once.
            if (string.IsNullOrEmpty(spawnName))
            {
                Patterns[i].StartLogic();

                if (!_tempPatterns.Contains(Patterns[i]))
                {
                    _tempPatterns.Add(Patterns[i]);
                }
            }
            else if (Patterns[i] != null && spawnName != null && Patterns[i].gameObject.name.ToLower() == spawnName.ToLower())
            {
                // Names match case-insensitively. Only the first shootable match starts; the
                // method returns after tracking it, or breaks if it was already tracked.
                Patterns[i].StartLogic();

                if (_tempPatterns.Contains(Patterns[i]))
                {
                    break;
                }
                _tempPatterns.Add(Patterns[i]);
                
                return;
            }
        }
    }

    public void StartLogicWithNoParent(string spawnName)
    {
        // Detaching to the scene root before starting means that moving or destroying the former
        // parent no longer affects this object.
        transform.parent = null;
        StartLogic(spawnName);
    }

    
    public void StartLogicWithNoParent()
    {
        transform.parent = null;
        StartLogic();
    }

    public void DestroyAfter(float seconds)
    {
        // Destroys the whole GameObject after the given number of seconds through a delayed
        // Invoke.
        Invoke(nameof(DestroyThis), seconds);
    }

    void DestroyThis()
    {
        Destroy(gameObject);
    }
}
