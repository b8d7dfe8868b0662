/*
 * Moves one spawned object along up to three paths (entry, mid, end) with a PathWalker. Setup
 * stores the config, queues each valid path in that order, and listens for the config's finish
 * event. StartWaveLogic places the object and starts the first queued path. Each time the walker
 * finishes, the matching stage event is raised and the next path starts; the mid path repeats
 * while its loop settings allow. With the queue empty, the object is force-destroyed or raises
 * OnFinishMove, which WaveInGame and WaveTile listen to.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(WorldObject))]
[RequireComponent(typeof(PathWalker))]
[RequireComponent(typeof(PathEventReader))]
public class WaveObject : MonoBehaviour, ICleanUp
{
    [SerializeField]
    [Tooltip("If not set the class will get on gameObject")]
    private PathWalker _walker;
    [SerializeField]
    [Tooltip("If not set the class will get on gameObject")]
    private WorldObject _obj;
    [SerializeField]
    [Tooltip("If not set the class will get on gameObject")]
    private PathEventReader _reader;
    [Tooltip("If true, when finish move the object will call ForceDestroy on WorldObject")]
    [SerializeField]
    private bool _forceDestroyOnStopWaveLogic = true;
    private WaveObjectSetup _config;
    private TilePathCurve _currentPathCurve;

    /// <summary>
    /// Holds only the paths not yet started. The path in progress is kept in _currentPathCurve.
    /// </summary>
    Queue<TilePathCurve> PathList = new Queue<TilePathCurve>();

    private GlobalEventListener _finishEventListener;

    [Header("Entry Path")]
    public VoidGameEvent OnEntryPathStart = new VoidGameEvent();
    public VoidGameEvent OnEntryPathFinish = new VoidGameEvent();
    [Header("Mid Path")]
    public VoidGameEvent OnMidPathStart = new VoidGameEvent();
    public VoidGameEvent OnMidPathEnd = new VoidGameEvent();

    [Header("End Path")]
    public VoidGameEvent OnEndPathStart = new VoidGameEvent();
    public VoidGameEvent OnEndPathFinish = new VoidGameEvent();


    [Header("Call When Finish All Paths")]
    public VoidGameEvent OnFinishMove = new VoidGameEvent();

    private void Awake()
    {
        if (_walker == null)
        {
            _walker = GetComponent<PathWalker>();
        }
        if (_obj == null)
        {
            _obj = GetComponent<WorldObject>();
        }
        if (_reader == null)
        {
            _reader = GetComponent<PathEventReader>();
        }
        _walker.OnMoveStart.Register(OnStartPath);
        _walker.OnMoveFinish.Register(OnFinishPath);
        // Both ways of destroying the WorldObject raise OnFinishMove, so wave bookkeeping runs
        // however the object dies.
        _obj.OnDestroy.Register((obj) =>
        {
            OnFinishMove.Trigger();
        });
        _obj.OnForceDestroy.Register((obj) =>
        {
            OnFinishMove.Trigger();
        });
    }

    /// <summary>
    /// Must run before StartWaveLogic, which reads _config without a null check.
    /// </summary>
    public void Setup(WaveObjectSetup config)
    {
        _config = config;
        PathList = BuildPathList();
        if (_config.FinishEvent != null)
        {
            AddObjectAsEventListener();
        }
    }

    private void AddObjectAsEventListener()
    {
        _finishEventListener = new GlobalEventListener();
        _config.FinishEvent.AddListener(_finishEventListener);
        // The listener detaches itself on its first response, so it acts once. An object that is
        // not active only detaches and is not sent the finish signal.
        _finishEventListener.Response.AddListener((arg0) =>
        {
            _config.FinishEvent.RemoveListener(_finishEventListener);
            _finishEventListener.Response.RemoveAllListeners();
            _finishEventListener = null;

            if (!gameObject.activeSelf)
                return;

            ExternalFinishSignal();
        });
    }

    private void OnDisable()
    {
        // Detaching on disable keeps a pooled or disabled object from reacting to a later leave
        // trigger.
        if (_finishEventListener != null)
        {
            _config.FinishEvent.RemoveListener(_finishEventListener);
            _finishEventListener.Response.RemoveAllListeners();
            _finishEventListener = null;
        }
    }

    [InspectorButton]
    public void StartWaveLogic()
    {
        // Without a valid entry path, the object is placed at the tile position and both entry
        // events fire at once. Otherwise the walker is placed at the entry curve's offset from the
        // tile.
        if (!_config.EntryPath.ValidPath)
        {
            transform.position = _config.TilePosition;
            OnEntryPathStart.Trigger();
            OnEntryPathFinish.Trigger();
        }
        else
        {
            SetupForEntryPath();
        }
        _walker.gameObject.SetActive(true);
        // When no path is valid, only OnEndPathFinish fires here. No movement starts and
        // OnFinishMove is not raised by this call.
        if (PathList.Count > 0)
        {
            MoveInPath(PathList.Dequeue());
        }
        else
        {
            OnEndPathFinish.Trigger();
        }
    }

    private bool IsCurrentPath(TilePathCurve path)
    {
        return _currentPathCurve == path;
    }

    private void OnStartPath()
    {
        // If the current path matches none of the three config paths, no stage event fires.
        if (IsCurrentPath(_config.EntryPath))
        {
            OnEntryPathStart.Trigger();
        }
        else if (IsCurrentPath(_config.MidPath))
        {
            OnMidPathStart.Trigger();
        }
        else if (IsCurrentPath(_config.EndPath))
        {
            OnEndPathStart.Trigger();
        }
    }

    private void OnFinishPath()
    {
        if (IsCurrentPath(_config.EntryPath))
        {
            OnEntryPathFinish.Trigger();
        }
        else if (IsCurrentPath(_config.MidPath))
        {
            // LoopCountMidPath starts at 1. With LoopNumberMidPath 3 the count goes 1→2 and then
            // 2→3, each time repeating the path, so it runs three times. A loop number of 0 or 1
            // runs it once.
            if (_config.InfinityLoopMidPath || (_config.LoopNumberMidPath > 1 && _config.LoopNumberMidPath > _config.LoopCountMidPath))
            {
                _config.LoopCountMidPath++;
                MoveInPath(_config.MidPath);
                return;
            }
            else
                OnMidPathEnd.Trigger();
        }
        else if (IsCurrentPath(_config.EndPath))
        {
            OnEndPathFinish.Trigger();
        }
        // Every finish that does not repeat the mid path moves on to the next queued path.
        MoveToNextPath();
    }

    public void MoveToNextPath()
    {
        if (PathList.Count == 0)
        {
            // An empty queue ends the object's movement.
            TriggerOnEndMove();
            return;
        }
        MoveInPath(PathList.Dequeue());
    }

    private void MoveInPath(TilePathCurve path)
    {
        _currentPathCurve = path;
        if (_reader != null)
        {
            // Triggered-event state is cleared before the new path's events are loaded, so a
            // repeated mid path starts fresh.
            _reader.ClearTriggeredEvents();
            _reader.SetEvents(path.Events);
        }

        _walker.Move(path.MoveConfig);
    }

    private void SetupForEntryPath()
    {
        _config.EntryPath.MoveConfig.Swaped = false;
        Vector3 deltaToStart = _config.EntryPath.MoveConfig.Curve.DeltaEndPoint;
        Vector3 finalPosition = _config.TilePosition + deltaToStart;
        // The walker is placed at TilePosition plus the entry curve's DeltaEndPoint. For example,
        // a tile at (0,0,0) with a delta of (5,0,0) starts the walker at (5,0,0).
        _walker.transform.position = finalPosition;
    }

    private Queue<TilePathCurve> BuildPathList()
    {
        var queue = new Queue<TilePathCurve>();
        if (_config.EntryPath.ValidPath)
        {
            queue.Enqueue(_config.EntryPath);
        }
        if (_config.MidPath.ValidPath)
        {
            queue.Enqueue(_config.MidPath);
        }
        if (_config.EndPath.ValidPath)
        {
            queue.Enqueue(_config.EndPath);
        }
        return queue;
    }

    /// <summary>
    /// If nothing is left queued, the walker is only resumed. Otherwise every
    /// remaining path but the last is skipped.
    /// </summary>
    public void ExternalFinishSignal()
    {
        if (_walker == null)
            return;

        if (PathList.Count == 0)
        {
            _walker.Resume();
            return;
        }
        // Last() reads the tail of the queue through LINQ before the queue is cleared.
        var lastPath = PathList.Last();
        PathList.Clear();
        MoveInPath(lastPath);
    }

    /// <summary>
    /// A destroyed object raises OnFinishMove through its OnForceDestroy, so it is raised once.
    /// </summary>
    public void TriggerOnEndMove()
    {
        if (_forceDestroyOnStopWaveLogic && _obj != null)
        {
            _obj.ForceDestroy();
            return;
        }
        OnFinishMove.Trigger();
    }

    public void RemoveFromWave()
    {
        // Unlike TriggerOnEndMove, this never destroys the object. It stops the walker and raises
        // OnFinishMove directly.
        _walker.Stop();
        OnFinishMove.Trigger();
        PathList.Clear();
    }

    private System.Action _removeFunc;
    /// <summary>
    /// An injected action replaces the default of destroying the game object when RemoveObject is
    /// called.
    /// </summary>
    public void InjectRemoveAction(System.Action removeEvent)
    {
        _removeFunc = removeEvent;
    }

    public void RemoveObject()
    {
        if (_removeFunc == null)
        {
            _removeFunc = () => { Destroy(gameObject); };
        }
        _removeFunc();
    }

    /// <summary>
    /// Clears the listeners on all seven stage events. This includes the ones WaveInGame and
    /// WaveTile registered, but not the walker and WorldObject hooks set up in Awake.
    /// </summary>
    public void CleanUp(GameObject reference)
    {
        OnEntryPathFinish.ClearAllEvents();
        OnEntryPathStart.ClearAllEvents();
        OnMidPathEnd.ClearAllEvents();
        OnMidPathStart.ClearAllEvents();
        OnEndPathFinish.ClearAllEvents();
        OnEndPathStart.ClearAllEvents();
        OnFinishMove.ClearAllEvents();
    }
}
