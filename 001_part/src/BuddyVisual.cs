/*
 * Turns buddy and owner events into Animator triggers and drives the fly-away exit. Awake
 * subscribes to the attack and ready events. Each time a target is set, it also subscribes to that
 * owner's release and death events. A release sets _leaving, which makes FixedUpdate give the body
 * a fixed velocity until the sprite is off screen. The buddy is then destroyed.
 */
using UnityEngine;

[RequireComponent(typeof(BuddyBase))]
[RequireComponent(typeof(Animator))]
public class BuddyVisual : MonoBehaviour
{
    [SerializeField]
    protected Vector2 _leaveSpeed = new Vector2(1, 0);
    protected Vector2 _leaveAcceleration = new Vector2(0.1f, 0.1f);
    private Vector2 _leaveAccelerationSum = Vector2.zero;

    private BuddyBase _buddy;
    private Animator _animator;
    private SpriteRenderer _render;
    private bool _leaving;

    void Awake()
    {
        _render = GetComponent<SpriteRenderer>();
        _buddy = GetComponent<BuddyBase>();
        _animator = GetComponent<Animator>();

        _buddy.OnStartLogic.Register((buddy) =>
        {
            _animator.SetTrigger("Attack");
        });

        _buddy.OnReadyForAttack.Register((buddy) =>
        {
            _animator.SetTrigger("ReadyForAttack");
        });

        _buddy.OnSetupTarget.Register(CheckTarget);
    }

    private void CheckTarget(IBuddyOwner target)
    {
        // Handlers are added each time a target is set, and the buddy argument is not checked, so
        // they react to any buddy the owner releases or loses.
        target.OnBuddyRelease.Register((buddy) =>
        {
            // Unity's bool conversion is false for destroyed objects, so a handler left on an
            // owner after this buddy is gone returns early.
            if (!_animator || !_buddy)
            {
                return;
            }
            _animator.SetTrigger("Release");
            _leaving = true;
        });

        target.OnBuddyDie.Register((buddy) =>
        {
            if (!_animator || !_buddy)
            {
                return;
            }
            _animator.SetTrigger("Death");
        });
    }

    private void FixedUpdate()
    {
        if (_leaving)
        {
            _leaveAccelerationSum += _leaveAcceleration;
            // With the defaults and a 0.02 s step, velocity is (1,0) + (0.1,0.1) × 0.02 = (1.002,
            // 0.002).
            _buddy.Body.velocity = _leaveSpeed + _leaveAcceleration * Time.deltaTime;

            // Once the sprite is no longer on screen, leaving stops and the buddy destroys itself.
            if (!CameraTool.IsOnScreen(_render))
            {
                _leaving = false;
                _buddy.DestroyThis();
            }
        }
    }
}
