/*
 * Base component for sprite visuals. It resolves its renderer, world object and animator in Awake,
 * flashes the sprite through a material float and forwards animator parameters. When
 * _destroyOutSideLayout is set, it also force-destroys its world object after leaving the level
 * limits. That destroy only happens once the sprite has been inside the limits at least once, so
 * objects spawned off screen survive until they enter. Awake sets canBlink only when the shared
 * material exposes _FlashAmount.
 */
using System.Collections;
using UnityEngine;
using IxvoTec;

[RequireComponent(typeof(SpriteRenderer))]
public class VisualBase : MonoBehaviour
{
    /// <summary>
    /// Raised with this visual just before the world object is force-destroyed. It may be null, in
    /// which case the null-conditional call skips it.
    /// </summary>
    protected EventSlot<VisualBase> _onOutSideLayout;

    [SerializeField] protected bool _destroyOutSideLayout = false;
    [SerializeField] protected bool _checkGameBox = false;

    [SerializeField] protected SpriteRenderer _render;
    [SerializeField] protected WorldObject _myObject;
    [SerializeField] protected Animator _animator;
    [SerializeField] protected bool _blink = true;

    /// <summary>
    /// Becomes true the first frame the renderer is inside the limits and is never reset here.
    /// </summary>
    [HideInInspector] [SerializeField] protected bool _appearOnScreen = false;

    protected bool canBlink;

    /// <summary>
    /// Reading Renderer.material makes Unity give this renderer its own material instance.
    /// </summary>
    public Material Material { get => _render.material; }

    protected virtual void Awake()
    {
        if (_render == null)
        {
            _render = GetComponent<SpriteRenderer>();
        }

        if(_myObject == null)
        {
            _myObject = GetComponent<WorldObject>();
        }

        if(_animator == null)
        {
            _animator = GetComponent<Animator>();
        }

        // The check reads sharedMaterial so that testing the property does not create a material
        // instance.
        if(_render.sharedMaterial && _render.sharedMaterial.HasProperty("_FlashAmount")) 
        {
            canBlink = true;
        }
    }

    protected virtual void Start()
    {
    }

    protected virtual void Update()
    {
        if(_destroyOutSideLayout)
        {
            if(!_appearOnScreen)
            {
                 _appearOnScreen = AutoCorrectLevelLimits.InsideLimits(_render, _checkGameBox); 
            }

            // Because the latch above is updated first, an object cannot be destroyed in the same
            // frame it is first seen inside.
            if (!AutoCorrectLevelLimits.InsideLimits(_render, _checkGameBox) && _appearOnScreen)
            {
                // Running coroutines such as a blink are stopped before the event fires and the
                // object is destroyed.
                this.StopAllCoroutines();
                DestroyOutsideLayout();
                _myObject.ForceDestroy();
            }
        }
    }

    private void DestroyOutsideLayout()
    {
        _onOutSideLayout?.Trigger(this);
    }

    public void SetDestroyOutOfLayout(bool value)
    {
        _destroyOutSideLayout = value;
    }

    protected IEnumerator BlinkCoroutine(Color color, float duration, int amout, float interval)
    {
        _render.material.SetColor("FlashColor", color);

        // Each pass sets the flash full on for duration seconds, then off for interval seconds.
        // For example, amout 3, duration 0.1 and interval 0.5 take about 1.8 seconds, including
        // the last interval.
        for (int i = 0; i < amout; i++)
        {
            float flashAmount = 1f;
            _render.material.SetFloat("_FlashAmount", flashAmount);

            yield return new WaitForSeconds(duration);

            flashAmount = 0f;
            _render.material.SetFloat("_FlashAmount", flashAmount);

            yield return new WaitForSeconds(interval);
        }
    }

    public virtual void Blink(Color color = default, float duration = .1f, int amout = 1, float interval = .5f)
    {
        // Color's default is all zeros (transparent black), so an explicit transparent black also
        // becomes white.
        if(color == default)
        {
            color = Color.white;
        }

        StartCoroutine(BlinkCoroutine(color, duration, amout, interval));
    }

    /// <summary>
    /// These animator helpers rely on the Animator that Awake looked up when none was assigned.
    /// </summary>
    public void TriggerAnimation(string triggerName)
    {
        _animator.SetTrigger(triggerName);
    }

    public void SetAnimParameter(string paramName, float value)
    {
        _animator.SetFloat(paramName, value);
    }
    public void SetAnimParameter(string paramName, int value)
    {
        _animator.SetInteger(paramName, value);
    }
    
    public void SetAnimParameter(string paramName, bool value)
    {
        _animator.SetBool(paramName, value);
    }
}
