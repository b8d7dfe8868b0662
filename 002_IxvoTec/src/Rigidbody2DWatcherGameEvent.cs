/*
 * Polls a Rigidbody2D each frame and, per axis, raises a float event with the new velocity
 * component whenever it differs from the last value seen.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class Rigidbody2DWatcherGameEvent : MonoBehaviour
{
    private Rigidbody2D _rigidbody2D;
    /// <summary>
    /// Both start at zero, so an object already moving raises on its first Update, while one at
    /// rest raises nothing until it moves.
    /// </summary>
    private float _lastXVelocity;
    private float _lastYVelocity;

    public FloatGameEvent OnXVelocityChange;
    public FloatGameEvent OnYVelocityChange;

    private void Start()
    {
        _rigidbody2D = GetComponent<Rigidbody2D>();
    }

    void Update()
    {
        CheckAndProcessXVelocityChange();
        CheckAndProcessYVelocityChange();
    }

    void CheckAndProcessXVelocityChange()
    {
        if (_lastXVelocity == _rigidbody2D.velocity.x) return;

        _lastXVelocity = _rigidbody2D.velocity.x;
        OnXVelocityChange.Setup(_lastXVelocity);
        OnXVelocityChange.Trigger();
    }

    void CheckAndProcessYVelocityChange()
    {
        if (_lastYVelocity == _rigidbody2D.velocity.y) return;

        _lastYVelocity = _rigidbody2D.velocity.y;
        OnYVelocityChange.Setup(_lastYVelocity);
        OnYVelocityChange.Trigger();
    }
}
