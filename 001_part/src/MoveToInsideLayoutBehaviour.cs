/*
 * Nudges a Rigidbody2D back into view once. While none of its sprites is fully on screen and
 * inside the level limits, FixedUpdate adds a fixed speed toward the main camera's position on the
 * enabled axes. When a sprite is back in view, it subtracts that same amount and marks the work
 * done. Adding and later removing a delta, rather than overwriting velocity, keeps any other
 * velocity the body had. CleanUp clears the state so the check runs again.
 */
using UnityEngine;
using System;

public class MoveToInsideLayoutBehaviour : MonoBehaviour, ICleanUp
{
    [SerializeField] private SpriteRenderer[] _renders;
    [SerializeField] private Rigidbody2D _rb2d;
    [SerializeField] private Vector2 _moveSpeed;
    [SerializeField] private bool _moveY;
    [SerializeField] private bool _moveX;
    private bool _moved = false;
    private bool _moving = false;
    private bool _moveRight = false;
    private bool _moveUp = false;
    private Action _removeFunc = null;

    private void FixedUpdate()
    {
        // After one return to the screen the component stays idle until CleanUp resets the flags.
        if (_moved) { return; }

        if (IsOnScreen())
        {
            if (_moving) { StopMoveToInsideLayout(); }
        }
        else
        {
            MoveToInsideLayout();
        }
    }

    private bool IsOnScreen()
    {
        bool isOnScreen = false;

        // Null, disabled or sprite-less renderers are skipped, and with no usable renderer the
        // object counts as off screen. The first renderer that passes both checks is enough.
        for (int i = 0; i < _renders.Length; i++)
        {
            SpriteRenderer spriteRenderer = _renders[i];
            if (spriteRenderer == null) { continue; }

            if ((spriteRenderer.enabled == true) &&
                    (spriteRenderer.sprite != null) &&
                        AutoCorrectLevelLimits.InsideLimits(spriteRenderer, mustCorrectLimits: false) &&
                            (CameraTool.IsFullyOnScreen(spriteRenderer)))
            {
                isOnScreen = true;
                break;
            }
        }

        return isOnScreen;
    }

    private void MoveToInsideLayout()
    {
        // The delta is added only once per trip; without this guard it would grow every physics
        // step. Example: x at -12, camera at 0, speed.x 3 and velocity.x 0 give 3, and the stop
        // later takes it back to 0.
        if (_moving) { return; }
        _moving = true;
        Vector2 velocity = _rb2d.velocity;

        if (_moveX)
        {
            if (_rb2d.position.x < Camera.main.transform.position.x)
            {
                _moveRight = true;
                velocity.x += _moveSpeed.x;
            }

            if (_rb2d.position.x > Camera.main.transform.position.x)
            {
                _moveRight = false;
                velocity.x -= _moveSpeed.x;
            }
        }

        if (_moveY)
        {
            if (_rb2d.position.y < Camera.main.transform.position.y)
            {
                _moveUp = true;
                velocity.y += _moveSpeed.y;
            }

            if (_rb2d.position.y > Camera.main.transform.position.y)
            {
                _moveUp = false;
                velocity.y -= _moveSpeed.y;
            }
        }

        _rb2d.velocity = velocity;
    }

    private void StopMoveToInsideLayout()
    {
        if (_moving == false) { return; }
        _moving = false;
        _moved  = true;
        Vector2 velocity = _rb2d.velocity;

        if (_moveX)
        {
            // _moveRight and _moveUp recorded which sign was added, so this removes that same
            // delta.
            if (_moveRight) { velocity.x -= _moveSpeed.x; }

            if (!_moveRight) { velocity.x += _moveSpeed.x; }
        }

        if (_moveY)
        {
            if (_moveUp) { velocity.y -= _moveSpeed.y; }

            if (!_moveUp) { velocity.y += _moveSpeed.y; }
        }

        _rb2d.velocity = velocity;
    }

    public void InjectRemoveAction(Action removeAction)
    {
        _removeFunc = removeAction;
    }

    public void CleanUp(GameObject reference)
    {
        _moved = false;
        _moving = false;
        _moveRight = false;
        _moveUp = false;
    }
}
