/*
 * Turns a list of transforms about the Z axis through a sequence of timed movements, each with a
 * direction, speed and duration. Awake stores each object's starting rotation, and OnEnable starts
 * the sequence when _initOnStart is set. ProcessRotate runs one movement, advances the index with
 * wrap-around, and starts itself again as a new coroutine until the repeat limit is reached. For
 * that reason StopRotate ends the sequence by stopping all coroutines. ProcessMovement moves every
 * object once per fixed update around a pivot, which is either the shared _rotatePivor or each
 * object's own position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RotateBehaviour : MonoBehaviour
{
    public enum RotateMovementDirection
    {
        STOP = 0,
        CLOCKWISE = 1,
        ANTICLOCKWISE = 2,
        CLOCK_OR_ANTICLOCKWISE = 3
    }

    [Serializable]
    public class RotateMovement
    {
        public RotateMovementDirection RotateMovementDirection;
        public float Speed;
        public float Duration;
    }

    [SerializeField] private bool _initOnStart = true;
    [SerializeField] private Transform _rotatePivor;
    [SerializeField] private List<Transform> _rotateObjs;
    [SerializeField] private bool _dontRotateVisual;
    [SerializeField] private float _rotateSpeedMultiplyModifier = 1f;
    /// <summary>
    /// Counts single movements, not full passes over the list; the default of infinity repeats
    /// forever.
    /// </summary>
    [SerializeField] private float _cycleRepeatsTimes = Mathf.Infinity;
    [SerializeField] private List<RotateMovement> _rotateMovements;

    private int _rotationCurrentIndex = 0;
    /// <summary>
    /// Starts at -1 so the first finished movement brings it to 0. With _cycleRepeatsTimes = 2 and
    /// three movements, the counts 0, 1 and 2 follow the three movements, and the third one ends
    /// the sequence.
    /// </summary>
    private int _cycleRepeatCount = -1;
    /// <summary>
    /// Filled in Awake and index-aligned with _rotateObjs, so that list must not grow after Awake.
    /// </summary>
    private List<Quaternion> _initialRotations = new List<Quaternion>();


    private void Awake()
    {
        SaveInitialValues();
    }

    private void OnEnable()
    {
        if (_initOnStart)
        {
            StartRotate();
        }
    }


    [InspectorButton]
    public void StartRotate()
    {
        // Calling this while a sequence runs starts a second one in parallel, and both share the
        // index and the counter.
        StartCoroutine(ProcessRotate());
    }

    public void SetSpeedMultiplyModifier(float value)
    {
        _rotateSpeedMultiplyModifier = value;
    }

    private void SaveInitialValues()
    {
        for (int i = 0; i < _rotateObjs.Count; i++)
        {
            _initialRotations.Add(_rotateObjs[i].rotation);
        }
    }

    [InspectorButton]
    public void StopRotate()
    {
        StopAllCoroutines();
    }


    private IEnumerator ProcessRotate()
    {
        if (_rotateMovements.Count == 0)
        {
            yield break;
        }

        var rotateMovement = _rotateMovements[_rotationCurrentIndex];
        yield return ProcessMovement(rotateMovement);

        _rotationCurrentIndex = _rotationCurrentIndex + 1 < _rotateMovements.Count ? _rotationCurrentIndex + 1 : 0;
        _cycleRepeatCount += 1;
        if (_cycleRepeatCount < _cycleRepeatsTimes)
        {
            StartCoroutine(ProcessRotate());
        }
    }

    private IEnumerator ProcessMovement(RotateMovement rotateMovement)
    {
        if (rotateMovement.RotateMovementDirection.Equals(RotateMovementDirection.STOP))
        {
            yield return new WaitForSeconds(rotateMovement.Duration);
            yield break;
        }

        if (rotateMovement.RotateMovementDirection == RotateMovementDirection.CLOCK_OR_ANTICLOCKWISE)
        {
            // The random pick is written into the shared movement object, so later passes over
            // this movement keep that direction instead of choosing again.
            rotateMovement.RotateMovementDirection = Mathf.RoundToInt(UnityEngine.Random.Range(0f, 1f)) == 0
                ? RotateMovementDirection.ANTICLOCKWISE
                : RotateMovementDirection.CLOCKWISE;
        }

        var waitForFixedUpdate = new WaitForFixedUpdate();
        var elapsedTime = 0f;
        while (elapsedTime < rotateMovement.Duration)
        {
            for (var i = 0; i < _rotateObjs.Count; i++)
            {
                var currentObj = _rotateObjs[i];
                var initialRotation = _initialRotations[i];

                var pivor = _rotatePivor == null ? currentObj.position : _rotatePivor.position;
                switch (rotateMovement.RotateMovementDirection)
                {
                    case RotateMovementDirection.CLOCKWISE:
                        // The angle per step is speed in degrees per second times the modifier
                        // times the fixed step, e.g. 90 × 1 × 0.02 = 1.8 degrees.
                        currentObj.RotateAround(pivor, Vector3.back,
                            rotateMovement.Speed * _rotateSpeedMultiplyModifier * Time.fixedDeltaTime);
                        break;
                    case RotateMovementDirection.ANTICLOCKWISE:
                        currentObj.RotateAround(pivor, Vector3.forward,
                            rotateMovement.Speed * _rotateSpeedMultiplyModifier * Time.fixedDeltaTime);
                        break;
                    default:
                        // STOP returns early and CLOCK_OR_ANTICLOCKWISE has already been replaced,
                        // so only an unknown value reaches this throw.
                        throw new ArgumentOutOfRangeException(
                            "movementDirection", rotateMovement, null);
                }

                if (_dontRotateVisual)
                {
                    // Resets the world rotation after RotateAround so the object orbits the pivot
                    // while its visual facing stays fixed.
                    currentObj.rotation = initialRotation;
                }
            }

            yield return waitForFixedUpdate;
            // Time advances by fixed steps, so a 1 s duration at a 0.02 s step takes 50 steps.
            elapsedTime += Time.fixedDeltaTime;
        }
    }

    public void SetPivor(Transform pivor)
    {
        _rotatePivor = pivor;
    }
}
