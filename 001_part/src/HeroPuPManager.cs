/*
 * Holds one collected powerup in a slot and turns slot entries into running powerup instances for
 * the hero. A capsule pickup calls OnCollectPowerUpCapsule, which stores the hero and puts the
 * capsule's powerup into the slot; auto-consume powerups run at once, and with _dropOldItem the
 * replaced one is dropped as a new capsule. With _autoUse the slot is then used right away.
 * TryUsePup activates the object returned by Create.Object under _pivot, tracks it in _usingPups
 * until it finishes, and empties the slot.
 */
using System.Collections.Generic;
using IxvoTec;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

[RequireComponent(typeof(HeroController))]
public class HeroPuPManager : MonoBehaviour
{
    public class PupCollection
    {
        public List<PowerUp> Powerups = new List<PowerUp>();

        /// <summary>
        /// Returns the first entry in list order whose Id matches, or null when none does.
        /// </summary>
        public PowerUp GetPupById(string id)
        {
            foreach (PowerUp powerUp in Powerups)
            {
                if (powerUp.Id == id) return powerUp;
            }
            
            return null;
        }
    }
    
    // The PowerUp that was just collected. Player only can before use it
    private PowerUp _currentSlotPup;
    /// <summary>
    /// Running instances; several can share an Id when the same powerup is used again before the
    /// first one ends.
    /// </summary>
    private PupCollection _usingPups = new PupCollection();

    // Components
    protected HeroController _hero;
    [SerializeField] protected Transform _pivot;
    [SerializeField] protected bool _autoUse;
    [SerializeField] protected bool _dropOldItem;

    // Events
    private EventSlot<PowerUp> _onPowerupChange = new EventSlot<PowerUp>();
    public IEventRegister<PowerUp> OnPowerupChange { get { return _onPowerupChange; } }
    
    private EventSlot<PowerUp> _onPowerupUse = new EventSlot<PowerUp>();
    public IEventRegister<PowerUp> OnPowerupUse { get { return _onPowerupUse; } }

    private Transform _discardPowerupPosition;
    
    public PowerUp CurrentPowerUp { get { return _currentSlotPup; } }
    
    public void SetDiscardPowerupPosition(Transform position)
    {
        _discardPowerupPosition = position;
    }

    //Called by PowerUpCapsule
    public void OnCollectPowerUpCapsule(HeroController hero, PowerUpCapsule capsule)
    {
        // TryUsePup passes this hero to Active, so it must be stored before the slot is filled or
        // used.
        _hero = hero;

        Debug.Log("PowerUpCapsule Collected PowerUp: " + capsule.GetPowerUp().name);
        TryAddPup(capsule);
        if (_autoUse) TryUsePup();
    }

    private void TryAddPup(PowerUpCapsule powerupCapsule)
    {
        PowerUp newPowerup = powerupCapsule.GetPowerUp();

        // Auto-consume powerups skip the slot: TryUsePup runs the new one and empties the slot,
        // and the held one is put back below, so holding A and collecting auto-consume B runs B
        // and leaves A.
        if (newPowerup._autoConsume)
        {
            PowerUp oldPowerup = _currentSlotPup;
            _currentSlotPup = newPowerup;           // Gets the new powerup
            TryUsePup();                            // Uses the powerup automatically
            newPowerup = oldPowerup;                // Restores the old powerup
        }
        else if (_currentSlotPup && _dropOldItem)
        {
            // Without a discard position the drop appears at the world origin.
            Vector3 dropPos = _discardPowerupPosition == null ? Vector3.zero : _discardPowerupPosition.position;
            dropPos.z = powerupCapsule.transform.position.z;
            
            PowerUpCapsule outPowerUpCapsule = Create.Object(powerupCapsule, dropPos, null);
            outPowerUpCapsule._startSpeed = Vector2.up * 0.5f;
            outPowerUpCapsule.SetupById(_currentSlotPup.Id);
        }
        
        _currentSlotPup = newPowerup;          // Gets the new powerup
        
        // Only non-null values are announced, so emptying the slot raises no change event.
        if (_currentSlotPup != null)
        {
            _onPowerupChange.Trigger(_currentSlotPup);
        }
    }

    public void TryUsePup()
    {
        if (!_currentSlotPup || _currentSlotPup.IsActived) return;

        PowerUp powerUp = Create.Object(_currentSlotPup, null);
        powerUp.transform.SetParent(_pivot.transform);
        powerUp.Active(_hero);
        
        //Some powerups need data from previous activations
        //(ex: bigracket needs to have the original scale setted correctly)
        PowerUp oldPowerupFromDuplicatedEffect = _usingPups.GetPupById(powerUp.Id);
        if (oldPowerupFromDuplicatedEffect)
        {
            powerUp.ReplaceSettingWith(oldPowerupFromDuplicatedEffect);
        }
        
        _usingPups.Powerups.Add(powerUp);  
        
        // A finishing instance has already run RemoveEffect, so a remaining same-Id instance
        // re-applies here: with two stacked big rackets, the first ending restores the old scale
        // and the second enlarges it again.
        powerUp.OnPowerupFinished.Register(pup =>
        {
            _usingPups.Powerups.Remove(pup);
            
            PowerUp tPowerup = _usingPups.GetPupById(pup.Id);
            if (tPowerup)
            {
                tPowerup.DoEffect();
            }
        });
        
        _onPowerupUse.Trigger(powerUp);

        // Clears slot
        _currentSlotPup = null;
    }
}
