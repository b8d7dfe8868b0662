/*
 * Scrolls a sprite's material by adding a speed to the shader vector _DeltaPosition each physics
 * step, and can bob the object up and down on a timer.
 */
using UnityEngine;

public class ParallaxShaderController : MonoBehaviour
{
    [SerializeField] protected float _oscilateDelay = 0.3f;
    [SerializeField] protected float YVariation = 0.01f;
    private SpriteRenderer _render;
    [SerializeField]
    private Vector3 _speed;
    private Vector3 _velocity;

    [Header("Oscillate Data")]
    [SerializeField] protected bool _canOscillate;
    /// <summary>
    /// Start direction; it flips after each step, so true makes the first step go up.
    /// </summary>
    [SerializeField] protected bool positive;
    private float _cTime;

    private void Awake()
    {
        _render = GetComponent<SpriteRenderer>();
    }

    public void FixedUpdate()
    {
        if(_render!=null)
        {
            // The null check skips scrolling when the object has no SpriteRenderer.
            SetSpeed(_speed);
        }

        Oscilate(Time.fixedDeltaTime);
    }

    public void Oscilate(float delta)
    {
        if (!_canOscillate) { return; }

        _cTime += delta;
        if (_cTime < _oscilateDelay) { return; }

        _cTime = 0;
        OscilateLogic();
    }

    private void OscilateLogic()
    {
        var pos = transform.position;

        if (positive)
        {
            pos.y += YVariation;
        }
        else
        {
            pos.y -= YVariation;
        }
        transform.position = pos;

        positive = !positive;
    }

    public void SetSpeed(Vector3 speed)
    {
        _speed = speed;
        // _render must be set first, and it is only assigned in Awake. Reading material gives this
        // renderer its own material instance, so the offset is not shared.
        if (_render.material.HasProperty("_DeltaPosition"))
        {
            var deltaPosition = (Vector3)_render.material.GetVector("_DeltaPosition");
            deltaPosition += _speed* Time.fixedDeltaTime;

            _render.material.SetVector("_DeltaPosition", deltaPosition.Repeat(1f));
        }
    }
}
