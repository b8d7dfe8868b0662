/*
 * Drives a hero by touch. OnDown records the offset between the touch point and the hero, and
 * OnDrag updates the target point. Each Update then glides the hero toward the target minus that
 * offset, so the hero keeps its distance from the finger. Every step reports the frame's movement,
 * scaled by 10, through OnMove, which Configure relays to the hero's TryMove.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using IxvoTec;

public class CustomTouch : MonoBehaviour {

    /// <summary>
    /// Vector3.zero means no target, so OnUp and ResetInput stop movement by setting it, and a
    /// target exactly at the world origin is ignored.
    /// </summary>
    protected Vector3 _targetPos;
    protected HeroController _hero;
    [SerializeField]
    protected Vector2 _offSet;
    protected Vector2 _deltaPos;
    protected float _tolerance;
    [SerializeField]
    protected float _delay;
    #region EVENTS
    public EventSlot<Vector2> OnMove = new EventSlot<Vector2>();

    #endregion

    private IEnumerator _currentFunc;

    public void Configure(HeroController hero) {
        _hero = hero;
        OnMove.Register(speed => {
            _hero.TryMove.Trigger(speed);
        });
    }

    private void Update() {
        UpdateInput();
    }

    public void UpdateInput() {
        if (_hero == null) {
            return;
        }
        if (_targetPos != Vector3.zero) {
            Move(_targetPos);
        }
    }

    private void Move(Vector3 targetPos) {
        if (_hero == null) {
            return;
        }
        Vector3 hPos = _hero.transform.position;
        Vector3 diff = targetPos - hPos;
        Vector3 dirNormalized = Vector3.zero;
        // Near the target a zero vector is sent so the hero stops, while the target stays set.
        if (diff.magnitude < _tolerance) {
            OnMove.Trigger(dirNormalized);
            return;
        }
        // Example: hero at (0,0) pressed at (1,0) gives _deltaPos (1,0); dragging to (3,0) aims at
        // (2,0), so with _delay 0.5 the hero moves to (1,0) and OnMove gets (10,0).
        Vector3 obj = targetPos - (Vector3)_deltaPos;
        _hero.transform.position = Vector3.LerpUnclamped(hPos, obj, _delay);
        dirNormalized = _hero.transform.position - hPos;
        OnMove.Trigger(dirNormalized * 10);
        _targetPos = obj + (Vector3)_deltaPos;
    }

    public IEnumerator MoveCourotine() {
        IEnumerator enumerator = _currentFunc;
        if (_currentFunc != null) {
            while (enumerator.MoveNext()) {
                object result = enumerator.Current;
                var pos = (Vector3)result;
                _hero.transform.position = pos;
                yield return result;
            }
        }
        yield return null;
        StartCoroutine("MoveCourotine");
    }

    public void OnDown(BaseEventData e) {
        if (_hero == null) {
            return;
        }
        var pointerEventData = (PointerEventData)e;
        Vector3 position = Camera.main.ScreenToWorldPoint(pointerEventData.position);
        position.z = _hero.transform.position.z;
        _deltaPos = position - _hero.transform.position;
        _targetPos = position;
    }

    public void OnDrag(BaseEventData e) {
        if (_hero == null) {
            return;
        }
        var pointerEventData = (PointerEventData)e;
        Vector3 position = Camera.main.ScreenToWorldPoint(pointerEventData.position);
        position.z = _hero.transform.position.z;
        _targetPos = position;
    }

    public void OnUp(BaseEventData e) {
        _targetPos = Vector3.zero;
    }

    public void ResetInput() {
        _targetPos = Vector3.zero;
    }
}
