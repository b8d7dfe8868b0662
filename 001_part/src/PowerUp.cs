/*
 * Base for timed powerups. Active stores the hero, marks the instance active and applies DoEffect;
 * FixedUpdate then counts time up to _duration, and FinishPowerUp undoes the effect with
 * RemoveEffect, notifies OnPowerupFinished, clears state and destroys the object.
 */
using IxvoTec;
using UnityEngine;

public abstract class PowerUp : MonoBehaviour
{
    // Board
    [SerializeField] private string _id;
    [SerializeField] private Sprite _hudSprite;

    [SerializeField] protected float _duration;
    protected float _cTime = 0;
    protected bool _isActive = false;

    // Components
    protected HeroController _hero;
    
    // Events
    private EventSlot<PowerUp> _onPowerupFinished = new EventSlot<PowerUp>();
    
    public string TextWord;
    public string SoundPath;
    public bool _autoConsume;

    public string Id { get { return _id; } }
    public Sprite HudSprite { get { return _hudSprite; } }
    public bool IsActived { get { return _isActive; } }
    public float CurrentNormalizedEffectTime { get { return _cTime / _duration; } }

    public IEventRegister<PowerUp> OnPowerupFinished { get { return _onPowerupFinished; } }

    public void Active(HeroController hero)
    {
        _hero = hero;
        _isActive = true;
        DoEffect();
    }

    protected void FixedUpdate()
    {
        if (!_isActive) return;

        // FixedUpdate runs less often per real second when Time.timeScale drops, so dividing by
        // the scale keeps _duration in real seconds: at 0.5 each step adds twice fixedDeltaTime.
        // The floor avoids division by zero.
        float scale = Mathf.Max(Time.timeScale, 0.0001f);
        _cTime += Time.fixedDeltaTime / scale;
        if (_cTime >= _duration)
        {
            FinishPowerUp();
        }
    }

    protected virtual void FinishPowerUp()
    {
        _isActive = false;

        RemoveEffect();
        _onPowerupFinished.Trigger(this);
        _cTime = 0;
        _hero = null;
        Destroy(gameObject);
    }

    // Effects methods
    public abstract void DoEffect();
    public abstract void RemoveEffect();
    public abstract void ReplaceSettingWith(PowerUp powerup);
}
