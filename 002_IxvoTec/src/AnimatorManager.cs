/*
 * Raises configurable events as an Animator moves between states on one layer, and wraps common
 * Animator calls for other components. Each frame, Update compares the current state's full path
 * hash with the one stored last frame. On a change it fires the old state's exit event and the new
 * state's enter event. Otherwise it counts completed playthroughs and fires a finish event.
 * Listeners come from the serialized list or from the Register methods, which add entries to that
 * same list at runtime. Some setters work in two steps: a stored parameter name or layer index is
 * used by a later single-argument call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class AnimatorManager : MonoBehaviour
{
    public Animator Animator
    {
        get
        {
            // Cached lazily, so callers that run before OnEnable still get the component that
            // RequireComponent guarantees.
            if (_animator == null)
            {
                _animator = GetComponent<Animator>();
            }

            return _animator;
        }
    }

    private Animator _animator;
    [SerializeField] private bool _debug;
    /// <summary>
    /// When set, the animator is paused on each enable, and the initial state's enter event is not
    /// fired in Start.
    /// </summary>
    [SerializeField] private bool _startPaused;
    /// <summary>
    /// Layer whose state is tracked for events and used by Play and IsPlaying; it is separate from
    /// _setLayerIndex, which is only used for layer weights.
    /// </summary>
    [SerializeField] private int _layerIndex;
    [SerializeField] private List<AnimatorFrameEvents> _animatorFrameEvents;
    [SerializeField] private List<AnimatorStateEvents> _animatorStateEvents;
    [SerializeField] private VoidGameEvent _onStartEvents;

    private AnimatorStateInfo _lastStateInfo;
    private AnimatorStateInfo _curreStateInfo;
    /// <summary>
    /// Number of completed playthroughs already reported for the current state; it goes back to
    /// zero whenever the state changes.
    /// </summary>
    private int _lastFinishedTimes;
    private string _setParamName;
    private int _setLayerIndex;
    private float _initialAnimatorSpeed;
    private float _animatorSpeedBeforePause;

    private void OnEnable()
    {
        SetupInitValues();
    }

    private void Start()
    {
        if (_startPaused == false)
        {
            _animatorStateEvents.Find(x => _curreStateInfo.IsName(x.StateName))?.OnEnter.Trigger();
        }
    }

    private void SetupInitValues()
    {
        // A zero fullPathHash is the default struct value, so the last state is only seeded on the
        // first enable; later enables keep the state from before the disable.
        _curreStateInfo = Animator.GetCurrentAnimatorStateInfo(_layerIndex);

        if (_lastStateInfo.fullPathHash == 0) _lastStateInfo = _curreStateInfo;

        // This speed is captured on every enable, so ResetAnimatorSpeed returns to the speed in
        // effect at the most recent enable.
        _initialAnimatorSpeed = Animator.speed;
        _lastFinishedTimes = 0;
        _setParamName = "";
        _onStartEvents.Trigger();

        if (_startPaused)
        {
            Pause();
        }
    }

    private void Update()
    {
        if (!Animator || Animator.enabled == false) return;
        if (_animatorStateEvents.Count == 0) return;

        // Update returns before this point when the event list is empty, so states are not tracked
        // and no transitions are recorded while nothing listens.
        _curreStateInfo = Animator.GetCurrentAnimatorStateInfo(_layerIndex);
        if (_lastStateInfo.fullPathHash != _curreStateInfo.fullPathHash)
        {
            CheckTransitionsEvents();
            // The current state is stored only after the exit and enter events fire, because
            // CheckTransitionsEvents reads the old state from _lastStateInfo.
            _lastStateInfo = _curreStateInfo;
            _lastFinishedTimes = 0;
        }
        else
        {
            CheckFinishAnimationEvent();
        }
    }

    private void CheckTransitionsEvents()
    {
        // Find returns the first entry whose name IsName accepts, so a duplicate entry for the
        // same state is never triggered.
        _animatorStateEvents.Find(x => _lastStateInfo.IsName(x.StateName))?.OnExit.Trigger();
        _animatorStateEvents.Find(x => _curreStateInfo.IsName(x.StateName))?.OnEnter.Trigger();
        if (_debug) Debug.Log("[STATE CHANGE] LastState: " + _lastStateInfo.shortNameHash + " CurrentState: " + _curreStateInfo.shortNameHash);
    }

    private void CheckFinishAnimationEvent()
    {
        // A non-looping state reports its finish only once; a looping state reports again on each
        // new whole cycle.
        if (_curreStateInfo.loop == false && _lastFinishedTimes >= 1) return;

        // Adding one frame's delta time reports the finish a frame before the cycle ends. For
        // example, with a length of 2 s, a normalizedTime of 0.995 and a delta of 0.016: (1.99 +
        // 0.016) / 2 = 1.003, which floors to 1, so the event fires and 1 is stored.
        var loops = Mathf.FloorToInt(((_curreStateInfo.normalizedTime * _curreStateInfo.length) + Time.deltaTime) / _curreStateInfo.length);
        if (_lastFinishedTimes < loops)
        {
            _animatorStateEvents.Find(x => _curreStateInfo.IsName(x.StateName))?.OnFinishAnimation.Trigger();
            _lastFinishedTimes = loops;
        }
    }

    /// <summary>
    /// Returns false and registers nothing when the callback is null, the name is empty, or the
    /// tracked layer has no state with that name. The optional deadCall is passed unchanged to the
    /// event's Register.
    /// </summary>
    public bool RegisterOnEnter(string stateName, Action callBack, Func<bool> deadCall = null)
    {
        return AddOnList(AnimatorStateEventsType.Enter, callBack, deadCall, stateName);
    }

    public bool RegisterOnFinishAnimation(string stateName, Action callback, Func<bool> deadCall = null)
    {
        return AddOnList(AnimatorStateEventsType.FinishAnimation, callback, deadCall, stateName);
    }

    public bool RegisterOnExit(string stateName, Action callBack, Func<bool> deadCall = null)
    {
        return AddOnList(AnimatorStateEventsType.Exit, callBack, deadCall, stateName);
    }

    private bool CheckCbAndState(string stateName, Action callBack)
    {
        // Returns true when registration must be refused, which is the opposite of what a validity
        // check would usually return, so AddOnList aborts on true.
        if (callBack == null || String.IsNullOrEmpty(stateName) || !Animator.HasState(_layerIndex, Animator.StringToHash(stateName)))
        {
            Debug.LogWarning("Cannot Add EventListener: " + stateName + " at " + gameObject.name);
            return true;
        }

        return false;
    }

    private bool AddOnList(AnimatorStateEventsType eventType, Action callBack, Func<bool> deadCall, string stateName)
    {
        if (CheckCbAndState(stateName, callBack)) return false;

        AnimatorStateEvents animatorStateEvents;
        // Registration matches names by exact string equality, while Update matches with IsName,
        // so the name registered here must be one that IsName accepts.
        if (_animatorStateEvents.Any(x => x.StateName.Equals(stateName)) == false)
        {
            animatorStateEvents = new AnimatorStateEvents(stateName);
            _animatorStateEvents.Add(animatorStateEvents);
        }
        else
        {
            animatorStateEvents = _animatorStateEvents.Find(x => x.StateName.Equals(stateName));
        }

        switch (eventType)
        {
            case AnimatorStateEventsType.Enter:
                animatorStateEvents.OnEnter.Register(callBack, deadCall);
                break;
            case AnimatorStateEventsType.FinishAnimation:
                animatorStateEvents.OnFinishAnimation.Register(callBack, deadCall);
                break;
            case AnimatorStateEventsType.Exit:
                animatorStateEvents.OnExit.Register(callBack, deadCall);
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(eventType), eventType, null);
        }

        return true;
    }

    public void Play(string stateName)
    {
        if (Animator.isActiveAndEnabled == false) return;

        Animator.Play(stateName, _layerIndex);
    }

    public void PlayAtFinish(string stateName)
    {
        if (Animator.isActiveAndEnabled == false) return;

        // A normalized time of 1 starts the state at its end.
        Animator.Play(stateName, _layerIndex, 1f);
    }

    public bool IsPlaying(string stateName)
    {
        if (Animator.isActiveAndEnabled == false) return false;
        if (Animator == null) return false;
        return Animator.GetCurrentAnimatorStateInfo(_layerIndex).IsName(stateName);
    }

    public void Pause()
    {
        // Skipping this when the speed is already zero keeps a second Pause from overwriting the
        // stored speed with zero.
        if (Animator.speed == 0) return;
        _animatorSpeedBeforePause = Animator.speed;
        SetAnimatorSpeed(0f);
    }

    public void UnPause()
    {
        // If Pause has not run yet, the stored value is the float default of zero.
        SetAnimatorSpeed(_animatorSpeedBeforePause);
    }

    public void SetAnimatorSpeed(float speed)
    {
        Animator.speed = speed;
    }

    public void ResetAnimatorSpeed()
    {
        Animator.speed = _initialAnimatorSpeed;
    }

    public float GetAnimatorSpeed()
    {
        return Animator.speed;
    }

    /// <summary>
    /// Must be called before any _SetAnimatorParamValue overload, which uses the stored name; the
    /// name is reset to empty on every enable.
    /// </summary>
    public void _SetAnimatorParamName(string paramName)
    {
        _setParamName = paramName;
    }

    public void _SetAnimatorParamValue(int paramValue)
    {
        SetInteger(_setParamName, paramValue);
    }

    public void SetInteger(string paramName, int value)
    {
        Animator.SetInteger(paramName, value);
    }

    public void _SetAnimatorParamValue(float paramValue)
    {
        SetFloat(_setParamName, paramValue);
    }

    public void SetFloat(string paramName, float value)
    {
        Animator.SetFloat(paramName, value);
    }

    public void _SetAnimatorParamValue(bool paramValue)
    {
        SetBool(_setParamName, paramValue);
    }

    public void SetBool(string paramName, bool value)
    {
        Animator.SetBool(paramName, value);
    }

    public void _TriggerAnimatorParam(string paramName)
    {
        Animator.SetTrigger(paramName);
    }

    public void _ResetTriggerAnimatorParam(string paramName)
    {
        Animator.ResetTrigger(paramName);
    }

    /// <summary>
    /// Sets the layer used only by SetLayerWeight, which defaults to layer 0 until one of these is
    /// called.
    /// </summary>
    public void SetLayerIndexByName(string layerName)
    {
        _setLayerIndex = Animator.GetLayerIndex(layerName);
    }

    public void SetLayerIndex(int layerIndex)
    {
        _setLayerIndex = layerIndex;
    }

    public void SetLayerWeight(float layerWeight)
    {
        Animator.SetLayerWeight(_setLayerIndex, layerWeight);
    }

    public void SetActive(bool value)
    {
        // Disabling both stops this component's event tracking and the animation itself.
        enabled = value;
        Animator.enabled = value;
    }

    public void _CallAnimationFrameEvent(string eventKey)
    {
        // Only the first entry with a matching EventKey is triggered; an unknown key does nothing.
        if (_animatorFrameEvents == null || _animatorFrameEvents.Count == 0) return;
        _animatorFrameEvents.Find(x => x.EventKey.Equals(eventKey))?.Events.Trigger();
    }
}

[Serializable]
public class AnimatorFrameEvents
{
    public string EventKey;
    public VoidGameEvent Events;
}

[Serializable]
public class AnimatorStateEvents
{
    public string StateName;
    /// <summary>
    /// Initialized here so entries created by AddOnList at runtime have events ready to accept
    /// listeners.
    /// </summary>
    public VoidGameEvent OnEnter = new VoidGameEvent();
    public VoidGameEvent OnFinishAnimation = new VoidGameEvent();
    public VoidGameEvent OnExit = new VoidGameEvent();

    public AnimatorStateEvents(string stateName)
    {
        StateName = stateName;
    }
}
