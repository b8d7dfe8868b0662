using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Hp of an object and the path every hit takes: OnTryDamageTaken, the can-take checks and
/// immortality, TakeDamage (which a custom function may replace), then OnDamageTaken and, at 0
/// Hp, OnDie. Hidden immortality lets hits land without costing Hp. A pooled object comes back
/// with full Hp and its starting immortality.
/// </summary>
public class DamageableBehaviour : MonoBehaviour, ICleanUp
{
    [SerializeField] protected int _maxHp = 1;
    [SerializeField] protected bool _immortal;
    /// <summary>
    /// Caps the damage of a single hit; 0 or less means no cap.
    /// </summary>
    [SerializeField] protected int _maxHitDamage;
    /// <summary>
    /// The same source cannot hit again before this many seconds pass; 0 lets it hit every time.
    /// </summary>
    [SerializeField] protected float _sameSourceDamageDelay;

    protected int _hp;
    private bool _startImmortal;
    protected bool _hideImmortality;
    protected GameObject _lastDamageSource;
    protected float _lastDamageTimer = Mathf.NegativeInfinity;
    protected Func<DamageInfo, bool> _customCanTakeDamage;
    protected Func<DamageInfo, Func<DamageInfo, bool>, bool> _customTakeDamage;

    public DamageInfoGameEvent OnTryDamageTaken = new DamageInfoGameEvent();
    public DamageInfoGameEvent OnDamageTaken = new DamageInfoGameEvent();
    public DamageInfoGameEvent OnWillDie = new DamageInfoGameEvent();
    public DamageInfoGameEvent OnDie = new DamageInfoGameEvent();
    public IntGameEvent OnHpChange = new IntGameEvent();
    /// <summary>
    /// Carries the Hp actually gained.
    /// </summary>
    public IntGameEvent OnHeal = new IntGameEvent();

    public int Hp => _hp;
    public int MaxHp => _maxHp;
    public bool IsDie => _hp <= 0;
    public bool Immortal => _immortal;
    public bool HideImmortality => _hideImmortality;

    protected virtual void Awake()
    {
        _hp = _maxHp;
        _startImmortal = _immortal;
    }

    public void CleanUp(GameObject reference)
    {
        _hp = _maxHp;
        _immortal = _startImmortal;
        _lastDamageSource = null;
    }

    public static DamageableBehaviour TryGetDamageableBehaviourSelfThenParent(GameObject obj)
    {
        var damageable = obj.GetComponent<DamageableBehaviour>();
        if (damageable == null)
            damageable = obj.GetComponentInParent<DamageableBehaviour>();
        return damageable;
    }

    public virtual bool ProcessDamageLogic(DamageInfo damageInfo)
    {
        if (IsDie) return false;

        if (damageInfo.Damaged == null)
            UpdateDamageInfoWithMyInfos(damageInfo);

        OnTryDamageTaken.Setup(damageInfo);
        OnTryDamageTaken.Trigger();

        if (!CanTakeDamage(damageInfo) || _immortal) return false;

        if (WillDie(damageInfo))
        {
            OnWillDie.Setup(damageInfo);
            OnWillDie.Trigger();
        }

        bool isHited = _customTakeDamage != null
            ? _customTakeDamage.Invoke(damageInfo, TakeDamage)
            : TakeDamage(damageInfo);

        if (isHited)
        {
            _lastDamageSource = damageInfo.DamageSource;
            _lastDamageTimer = Time.time;
            RaiseDamageTaken(damageInfo);
        }

        return isHited;
    }

    /// <summary>
    /// A one-point hit that skips the checks and immortality.
    /// </summary>
    public void ForceDamageTaken()
    {
        if (IsDie) return;

        var damageInfo = DamageInfo.CreateDamageInfo(1);
        UpdateDamageInfoWithMyInfos(damageInfo);
        TakeDamage(damageInfo);
        RaiseDamageTaken(damageInfo);
    }

    private void RaiseDamageTaken(DamageInfo damageInfo)
    {
        OnDamageTaken.Setup(damageInfo);
        OnDamageTaken.Trigger();

        if (IsDie)
        {
            OnDie.Setup(damageInfo);
            OnDie.Trigger();
        }
    }

    /// <summary>
    /// Lowers Hp by the capped damage; with hidden immortality the hit lands but Hp stays.
    /// </summary>
    public bool TakeDamage(DamageInfo damageInfo)
    {
        if (!_hideImmortality)
            ChangeHpValue(Mathf.Max(0, _hp - CappedDamage(damageInfo)));

        return true;
    }

    public bool CanTakeDamage(DamageInfo damageInfo)
    {
        if (_customCanTakeDamage != null && !_customCanTakeDamage(damageInfo))
            return false;

        // Only a source that exists is held back, so hits without a source always pass.
        return damageInfo.DamageSource == null ||
               damageInfo.DamageSource != _lastDamageSource ||
               Time.time - _lastDamageTimer >= _sameSourceDamageDelay;
    }

    public bool WillDie(DamageInfo damageInfo)
    {
        return !IsDie && !_immortal && !_hideImmortality && _hp - CappedDamage(damageInfo) <= 0;
    }

    private int CappedDamage(DamageInfo damageInfo)
    {
        return _maxHitDamage > 0 ? Mathf.Min(damageInfo.Damage, _maxHitDamage) : damageInfo.Damage;
    }

    public void UpdateDamageInfoWithMyInfos(DamageInfo damageInfo)
    {
        damageInfo.SetDamagedInfo(gameObject);
    }

    /// <summary>
    /// Raises Hp up to MaxHp; OnHeal carries the Hp gained.
    /// </summary>
    public void Heal(int amount)
    {
        int oldHp = _hp;
        ChangeHpValue(Mathf.Min(_hp + amount, _maxHp));

        OnHeal.Setup(_hp - oldHp);
        OnHeal.Trigger();
    }

    /// <summary>
    /// Sets Hp as given and raises OnHpChange; no death follows, so a value above 0 revives.
    /// </summary>
    public void ChangeHpValue(int hp)
    {
        _hp = hp;
        OnHpChange.Setup(_hp);
        OnHpChange.Trigger();
    }

    public void SetCurrentHP(int hp)
    {
        ChangeHpValue(Mathf.Clamp(hp, 0, _maxHp));
    }

    public void ForceDie()
    {
        if (IsDie) return;

        var damageInfo = DamageInfo.CreateDamageInfo(_hp);
        UpdateDamageInfoWithMyInfos(damageInfo);
        ChangeHpValue(0);

        OnDie.Setup(damageInfo);
        OnDie.Trigger();
    }

    public virtual void SetImmortality(bool immortality)
    {
        _immortal = immortality;
        // A running temporary window would otherwise reset the value set here.
        StopCoroutine("ProcessTemporarilyImmortality");
    }

    public virtual void EnableTemporarilyImmortality(float immortalityTime)
    {
        if (_immortal) return;

        StopCoroutine("ProcessTemporarilyImmortality");
        if (gameObject.activeInHierarchy)
            StartCoroutine("ProcessTemporarilyImmortality", immortalityTime);
    }

    private IEnumerator ProcessTemporarilyImmortality(float immortalityTime)
    {
        _immortal = true;
        yield return new WaitForSeconds(immortalityTime);
        _immortal = false;
    }

    public void SetHideImmortality(bool hideImmortality)
    {
        _hideImmortality = hideImmortality;
    }

    public void ToogleHideImmortality()
    {
        _hideImmortality = !_hideImmortality;
    }

    public void SetCustomCanTakeDamage(Func<DamageInfo, bool> customCanTakeDamage)
    {
        _customCanTakeDamage = customCanTakeDamage;
    }

    public void SetCustomTakeDamage(Func<DamageInfo, Func<DamageInfo, bool>, bool> customTakeDamage)
    {
        _customTakeDamage = customTakeDamage;
    }
}
