using IxvoTec;
using UnityEngine;

/// <summary>
/// Charged swing: when the hero attacks and charging is possible, the charge starts and climbs
/// the configured levels while held. DisableCharge ends it, as a release (the hero swings with
/// the level's force) or as a cancel.
/// </summary>
public class ChargeBehaviour : MonoBehaviour
{
    [SerializeField] private ChargeConfig _config = new ChargeConfig();

    private HeroController _hero;
    private float _chargeTime;
    private int _levelIndex;

    private EventSlot<ChargeBehaviour> _onChargeStart = new EventSlot<ChargeBehaviour>();
    private EventSlot<ChargeConfig.ChargeLevel, bool> _onChargeEnd = new EventSlot<ChargeConfig.ChargeLevel, bool>();
    private EventSlot<ChargeConfig.ChargeLevel> _onLevelChange = new EventSlot<ChargeConfig.ChargeLevel>();

    public IEventRegister<ChargeBehaviour> OnChargeStart => _onChargeStart;
    /// <summary>
    /// Carries the level reached and whether the charge was released rather than cancelled.
    /// </summary>
    public IEventRegister<ChargeConfig.ChargeLevel, bool> OnChargeEnd => _onChargeEnd;
    public IEventRegister<ChargeConfig.ChargeLevel> OnLevelChange => _onLevelChange;

    public bool Charging { get; private set; }
    public ChargeConfig.ChargeLevel Level => _config.Levels[_levelIndex];

    private void Start()
    {
        _hero = GetComponentInParent<HeroController>();
        _hero.OnAttack.Register(TryStartCharge);
    }

    public bool CanCharge()
    {
        return isActiveAndEnabled && _config.Levels.Count > 0;
    }

    private void TryStartCharge()
    {
        if (Charging || !CanCharge()) return;

        Charging = true;
        _chargeTime = 0f;
        _levelIndex = 0;
        _onChargeStart.Trigger(this);
    }

    private void Update()
    {
        if (!Charging) return;

        _chargeTime += Time.deltaTime;
        if (_levelIndex + 1 < _config.Levels.Count && _chargeTime >= _config.Levels[_levelIndex + 1].Time)
        {
            _levelIndex++;
            _onLevelChange.Trigger(Level);
        }
    }

    public void DisableCharge(bool release)
    {
        if (!Charging) return;

        Charging = false;
        _onChargeEnd.Trigger(Level, release);
    }
}
