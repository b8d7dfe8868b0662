/*
 * Adds the hero's player number, HP and buddy flag, each behind its own switch, before the level
 * parameters of the base class. Nothing is added until SetHeroController has given a hero.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "PlayerInfoEventTrigger", menuName = "Analytics/Racket/PlayerInfoEventTrigger")]
public class PlayerInfoAnalyticsInformation : LevelInfoAnalyticsInformation
{
    [Serializable]
    protected class PlayerParamsConfig
    {
        public string PlayerNumberParamName = "Player";
        public bool InjectPlayerNumber = true;
        
        public string PlayerHpParamName = "Hp";
        public bool InjectPlayerHp = false;
        
        public string PlayerHasBuddyParamName = "HasBuddy";
        public bool InjectPlayerHasBuddy = false;
    }

    /// <summary>
    /// By default only the player number is injected; HP and the buddy flag are off.
    /// </summary>
    [SerializeField] protected PlayerParamsConfig _playerParamsConfig = default;

    protected HeroController _heroController;

    protected override void OnTriggerLogic(object caller)
    {
        InjectPlayerInfoParams();
        
        base.OnTriggerLogic(caller);
    }

    protected virtual void InjectPlayerInfoParams()
    {
        if (_heroController == null)
        {
            return;
        }

        if (_playerParamsConfig.InjectPlayerNumber)
        {
            SetParamKeyToAddOrUpdate(_playerParamsConfig.PlayerNumberParamName);
            // Only "P1" maps to 1; every other Player value, such as "P2", reports 2.
            SetParamValue(_heroController.Player == "P1" ? 1 : 2);
        }

        if (_playerParamsConfig.InjectPlayerHp)
        {
            SetParamKeyToAddOrUpdate(_playerParamsConfig.PlayerHpParamName);
            // HP is read at trigger time, so it reports the hero's health at the moment the event
            // fires.
            SetParamValue(_heroController.GetDamageableBehaviour().Hp);
        }

        if (_playerParamsConfig.InjectPlayerHasBuddy)
        {
            SetParamKeyToAddOrUpdate(_playerParamsConfig.PlayerHasBuddyParamName);
            SetParamValue(_heroController.BuddyController.HasBuddy);
        }
    }

    public virtual void SetHeroController(HeroController heroController)
    {
        _heroController = heroController;
    }
}
