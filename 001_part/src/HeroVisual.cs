/*
 * Mirrors a hero's state in its animator and effects. Awake finds the HeroController on this
 * object or a parent. Start subscribes to the hero's attack, move, damage, heal, recovery, charge,
 * death and buddy events, and each one sets animator parameters. Damage sets "NoAttack" and
 * recovery clears it; death sets "Death" and healing clears it. The public methods handle dashing,
 * the death swap of objects, direct state playback and the victory loop.
 */
using System.Collections.Generic;
using UnityEngine;
using IxvoTec;

public class HeroVisual : VisualBase
{
    protected HeroController _hero;

    [SerializeField]
    protected ParticleSystem _dashEffect;

    [SerializeField]
    protected GameObject _dashImpulseEffect;

    [SerializeField]
    protected Transform _dashImpulsePivot;

    [SerializeField]
    private List<GameObject> _disableOnDie;

    [SerializeField]
    private List<GameObject> _enableOnDie;

    protected override void Awake()
    {
        base.Awake();

        _hero = GetComponentInParent<HeroController>();
    }

    protected override void Start()
    {
        base.Start();

        _hero.OnAttack.Register(OnAttack);
        _hero.OnMove.Register(OnMove);
        _hero.GetDamageableBehaviour().OnDamageTaken.Register((damageInfo) => OnDamage());
        _hero.GetDamageableBehaviour().OnHeal.Register(OnHeal);
        _hero.OnRecovery.Register(OnRecovery);

        _hero.ChargeBehaviour.OnChargeEnd.Register((level, release) => { _animator.SetBool("Charging", false); });

        if (_dashEffect)
        {
            // Emission is switched off but the object is activated, so OnDash and OnDashFinish can
            // start and stop particles just by toggling emission.
            var e = _dashEffect.emission;
            e.enabled = false;
            _dashEffect.gameObject.SetActive(true);
        }

        _hero.GetDamageableBehaviour().OnDie.Register((damageInfo) => { _animator.SetBool("Death", true); });

        _hero.BuddyController.OnBuddyTryAttack.Register((IBuddy buddy) => { _animator.SetTrigger("BuddyActivate"); });
    }

    public void OnDash(Vector2 pos)
    {
        // Each dash type drives different visuals: directional force uses particles and a spawned
        // impulse, while increase velocity uses the "Dash" bool and the hero size change.
        if (_hero.Dash.DashType == DashBehaviour.DashBehaviourType.DIRECIONAL_FORCE)
        {
            var e = _dashEffect.emission;
            e.enabled = true;

            GameObject dashImpulse =
                Instantiate(_dashImpulseEffect, _dashImpulsePivot.position, _dashImpulsePivot.rotation);

            if (dashImpulse == null)
                return;

            Vector3 vec = new Vector3(1f, 0);
            // Vector3.Angle is unsigned, from 0 to 180 against +x. A dash to the right gives 0 and
            // a rotation of 90. Straight up gives 90 and a rotation of 0, and straight down also
            // gives 0 because the sign is lost.
            float angle = Vector3.Angle(pos, vec);
            dashImpulse.transform.Rotate(Vector3.forward, angle < 90 ? angle + 90 : angle - 90);
        }

        if (_hero.Dash.DashType == DashBehaviour.DashBehaviourType.INCREASE_VELOCITY)
        {
            _animator.SetBool("Dash", true);

            _hero.Dash.WaitOneFrameAndProcessChangeHeroSize(false);
        }
    }

    public void OnDashFinish()
    {
        if (_hero.Dash.DashType == DashBehaviour.DashBehaviourType.DIRECIONAL_FORCE)
        {
            var e = _dashEffect.emission;
            e.enabled = false;
        }

        if (_hero.Dash.DashType == DashBehaviour.DashBehaviourType.INCREASE_VELOCITY)
        {
            _animator.SetBool("Dash", false);
            
            // The size change gets false when the dash starts and true when it finishes.
            _hero.Dash.WaitOneFrameAndProcessChangeHeroSize(true);
        }
    }

    private void OnRecovery()
    {
        _animator.SetBool("NoAttack", false);
    }

    private void OnHeal(int currentLive)
    {
        _animator.SetBool("Death", false);
    }

    protected void OnAttack()
    {
        bool charging = _hero.CheckCharge();

        _animator.SetBool("Charging", charging);

        // While charging, the Attack trigger is skipped; the OnChargeEnd handler clears "Charging"
        // later.
        if (charging)
            return;

        // Together these checks keep the trigger from being queued during a running attack or
        // while the racket cannot attack.
        if (!_animator.IsPlaying("Attack") && _hero.Racket.CanAttack)
            _animator.SetTrigger("Attack");
    }

    public void DoAttack()
    {
        _hero.Attack();
    }

    protected void OnMove(Vector2 move)
    {
        float x = move.x;
        float y = move.y;

        // Each component is cast to an integer before the multiply, so the parameters only take
        // multiples of ten.
        _animator.SetInteger("xSpeed", (int)x * 10);
        _animator.SetInteger("ySpeed", (int)y * 10);
    }

    public void OnDamage()
    {
        _animator.SetBool("NoAttack", true);
        _animator.SetTrigger("Hurt");
    }

    public void DestroyHero()
    {
        // The hero object may be this object or a parent. The two lists are still walked in this
        // same call after it is deactivated.
        _hero.gameObject.SetActive(false);

        foreach (GameObject go in _disableOnDie)
        {
            go.SetActive(false);
        }

        foreach (GameObject go in _enableOnDie)
        {
            go.SetActive(true);
        }
    }

    public void Play(string state)
    {
        if (string.IsNullOrEmpty(state))
            return;

        _animator.Play(state);
    }

    public void StartVictoryLoop()
    {
        // The guards keep the triggers from stacking: entry fires only when not already in
        // VictoryLoop, and exit only when in it.
        if (_animator.IsPlaying("VictoryLoop"))
            return;

        _animator.SetTrigger("VictoryLoop");
    }

    public void FinishVictoryLoop()
    {
        if (!_animator.IsPlaying("VictoryLoop"))
            return;

        _animator.SetTrigger("ExitVictoryLoop");
    }
}
