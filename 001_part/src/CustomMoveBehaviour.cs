/*
 * Drives a Rigidbody2D through scripted velocity profiles. Each CustomMoveInfo gives a start and a
 * final speed per axis, scaled by the X/Y modifiers, and a curve per axis chooses how far between
 * the two the velocity sits as the move's duration runs. A CustomMoveConfig chains several infos
 * under a string key, and they are played one after another in a coroutine. Moves are started by
 * key, by random pick or with a single info, and ForceStopMove stops them. Start resolves the
 * body, and if none is found the component disables itself, which turns every public start and
 * stop call into a no-op.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CustomMoveBehaviour : MonoBehaviour
{
    [SerializeField] private Rigidbody2D _rigidbody2D;
    [SerializeField] private bool _stopBodyOnForceFinish;
    [SerializeField] private List<CustomMoveConfig> _customMoveConfigs;

    /// <summary>
    /// These two hold the velocity most recently written to the body and are shown read-only in the
    /// inspector.
    /// </summary>
    [SerializeField][ReadOnly]
    private float _currentXValue;
    [SerializeField][ReadOnly]
    private float _currentYValue;
    
    /// <summary>
    /// The modifiers are read only when a move info begins, so a change made during a move takes
    /// effect from the next info on.
    /// </summary>
    [SerializeField]
    private float _xModifySpeed = 1f;
    [SerializeField]
    private float _yModifySpeed = 1f;
    
    public float XModifySpeed => _xModifySpeed;
    public float YModifySpeed => _yModifySpeed;

    private void Start()
    {
        if (_rigidbody2D == null)
        {
            _rigidbody2D = GetComponent<Rigidbody2D>();
        }

        if (_rigidbody2D == null)
        {
            Debug.LogError("Can't find Rigidbody2D for CustomMoveBehaviour component.");
            enabled = false;
            return;
        }
    }

    private bool TryGetCustomMoveConfigByKey(string key, out CustomMoveConfig customMoveInfo)
    {
        customMoveInfo = null;
        // Find returns the first config with an equal key, so a later config with a duplicate key
        // is never used; a config whose MoveInfos is null or empty is rejected and logged.
        CustomMoveConfig moveConfig = _customMoveConfigs.Find(x => x.Key.Equals(key));
        if (moveConfig != null && moveConfig.MoveInfos != null && moveConfig.MoveInfos.Count > 0)
        {
            customMoveInfo = moveConfig;
        }
        else
        {
            Debug.LogError("Don't can find CustomMoveConfig with Key: " + key);
        }
        return customMoveInfo != null;
    }

    public void StartRandomMoveInList()
    {
        if (!enabled) return;
        if (_customMoveConfigs.Count == 0) return;

        // Unlike the key path, the random pick does not check MoveInfos; a config with an empty
        // list simply ends its coroutine at once.
        CustomMoveConfig customMoveConfig = _customMoveConfigs.RandomItem();
        // The coroutine is started by name so that ForceStopMove can stop it with the same string;
        // a move already running is not stopped first.
        StartCoroutine("DoMoveByCustomConfig", customMoveConfig);
    }
    
    public void StartMoveLogic(string customMoveConfigKey)
    {
        if (!enabled) return;
        
        if (TryGetCustomMoveConfigByKey(customMoveConfigKey, out CustomMoveConfig customMoveInfo))
        {
            StartCoroutine("DoMoveByCustomConfig", customMoveInfo);
        }
    }
    
    public void StartMoveLogic(CustomMoveInfo customMoveInfo)
    {
        if (!enabled) return;
        
        StartCoroutine("DoMoveByMoveInfo", customMoveInfo);
    }
    
    public void ForceStopMove()
    {
        if (!enabled) return;
        // Stopping the outer config coroutine also ends the info enumerator it is currently
        // stepping through, because that enumerator runs nested inside it.
        StopCoroutine("DoMoveByCustomConfig");
        StopCoroutine("DoMoveByMoveInfo");
        
        if (_stopBodyOnForceFinish)
        {
            // When the flag is off, the body keeps whatever velocity the last step set.
            _rigidbody2D.velocity = Vector2.zero;
        }
    }

    private IEnumerator DoMoveByCustomConfig(CustomMoveConfig customMoveConfig)
    {
        for (int i = 0; i < customMoveConfig.MoveInfos.Count; i++)
        {
            // Yielding the enumerator runs each info to completion before the next one starts.
            yield return DoMoveByMoveInfo(customMoveConfig.MoveInfos[i]);
        }

    }
    
    private IEnumerator DoMoveByMoveInfo(CustomMoveInfo moveInfo)
    {
        // Example: StartCurveValue 4, FinalCurveValue 0 and a modifier of 1.5 give a speed that
        // runs from 6 down to 0.
        float startXSpeed = moveInfo.ConfigSpeedX.StartCurveValue * _xModifySpeed;
        float finalXSpeed = moveInfo.ConfigSpeedX.FinalCurveValue * _xModifySpeed;
        float startYSpeed = moveInfo.ConfigSpeedY.StartCurveValue * _yModifySpeed;
        float finalYSpeed = moveInfo.ConfigSpeedY.FinalCurveValue * _yModifySpeed;
        _currentXValue = startXSpeed;
        _currentYValue = startYSpeed;

        _rigidbody2D.velocity = new Vector2(_currentXValue, _currentYValue);
        float currentDecelerationTime = 0f;
        // A Duration of zero or less skips the loop, which leaves the body at the start speed.
        while (currentDecelerationTime < moveInfo.Duration)
        {
            // The fraction goes from 0 toward 1 but the last step is below 1. Example: with
            // Duration 1 and fixedDeltaTime 0.02, step 25 evaluates at 0.5; a curve value of 0.5
            // then gives 3 in the example above. Mathf.Lerp clamps curve values to the range 0 to
            // 1.
            float evualteAt = currentDecelerationTime / moveInfo.Duration;
            float changeXSpeedPercent = moveInfo.ChangeXSpeedCurve.Evaluate(evualteAt);
            float changeYSpeedPercent = moveInfo.ChangeYSpeedCurve.Evaluate(evualteAt);

            _currentXValue = Mathf.Lerp(startXSpeed, finalXSpeed, changeXSpeedPercent);
            _currentYValue = Mathf.Lerp(startYSpeed, finalYSpeed, changeYSpeedPercent);

            _rigidbody2D.velocity = new Vector2(_currentXValue, _currentYValue);
                
            // Time advances by fixedDeltaTime because each iteration waits for exactly one physics
            // step.
            currentDecelerationTime += Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }
    }


    public void SetXModifySpeed(float xModifySpeed)
    {
        _xModifySpeed = xModifySpeed;
    }

    public void SetYModifySpeed(float yModifySpeed)
    {
        _yModifySpeed = yModifySpeed;
    }
}
