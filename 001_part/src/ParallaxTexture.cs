/*
 * Scrolls a renderer's main texture and bobs its object up and down, both stepped by a caller that
 * passes in time. Move shifts the texture offset by _speed per second. Oscilate accumulates time
 * and, every _oscilateDelay, moves the object by YVariation in alternating directions.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]

public class ParallaxTexture : MonoBehaviour
{
    protected Renderer _render;
    [SerializeField]
    protected Vector2 _speed;
    [SerializeField]
    protected bool _canOscilate = true;
    [SerializeField]
    protected float _oscilateDelay = 0.3f;
    [SerializeField]
    protected float YVariation = 0.02f;

    protected float _cTime;
    [SerializeField]
    protected bool positive;

    protected void Awake()
    {
        _render = GetComponent<Renderer>();
    }

    public void Move(float deltaTime)
    {
        _render.material.mainTextureOffset += _speed * deltaTime;
    }

    public void Oscilate(float delta)
    {
        if (!_canOscilate)
            return;

        _cTime += delta;

        // The accumulator resets to zero instead of carrying the excess. With 0.02 steps and a 0.3
        // delay, a move happens about every fifteenth call.
        if (_cTime < _oscilateDelay)
            return;

        _cTime = 0;
        OscilateLogic();
    }

    private void OscilateLogic()
    {
        Vector3 pos = transform.position;
        if (positive)
            pos.y += YVariation;
        else
            pos.y -= YVariation;

        transform.position = pos;

        // Flipping the direction each time keeps the object swinging between two heights, for
        // example y 1 to 1.02 and back to 1.
        positive = !positive;
    }
}
