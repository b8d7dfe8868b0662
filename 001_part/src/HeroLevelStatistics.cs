/*
 * Keeps one hero's run counters in a ScriptableObject asset. HeroController resets it in Start,
 * sets PlayerId and feeds damage and HP changes, while other callers report kills, collects and
 * buddy events through the public On methods. Counters only grow until the next reset.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(fileName = "HeroStatistics", menuName = "Hero/HeroStatistics")]
public class HeroLevelStatistics : CustomScriptableObject
{
    /// <summary>
    /// These IDs are NonSerialized, so they exist only at runtime and are never saved into the
    /// asset.
    /// </summary>
    [NonSerialized]
    public string PlayerId;
    [NonSerialized]
    public string BuddyId;
    [SerializeField] private int _enemiesKilled;
    [SerializeField] private int _buddiesCollected;
    [SerializeField] private int _powerUpsCollected;
    [SerializeField] private int _coinsCollected;
    [SerializeField] private int _currentHp;
    [SerializeField] private bool _wasDamaged;
    
    public int EnemiesKilled => _enemiesKilled;
    public int BuddiesCollected => _buddiesCollected;
    public int PowerUpsCollected => _powerUpsCollected;
    public int CoinsCollected => _coinsCollected;
    public int CurrentHp => _currentHp;
    public bool WasDamaged => _wasDamaged;

    /// <summary>
    /// _currentHp is not cleared here; HeroController reseeds it with the live HP right after this
    /// call.
    /// </summary>
    public void ResetStatistics()
    {
        PlayerId = null;
        BuddyId = null;
        _enemiesKilled = 0;
        _buddiesCollected = 0;
        _powerUpsCollected = 0;
        _coinsCollected = 0;
        _wasDamaged = false;
    }

    public void OnKillEnemy()
    {
        _enemiesKilled++;
    }

    /// <summary>
    /// Only Gold and PowerUp are counted here.
    /// </summary>
    public void OnHeroCollect(ICollectable collectable, ICollector collector)
    {
        switch (collectable.CType)
        {
            case CollectableType.Gold:
                OnCollectCoin();
                break;
            case CollectableType.PowerUp:
                OnCollectPowerUp();
                break;
        }
    }

    /// <summary>
    /// Each get or upgrade counts as another collected buddy and replaces BuddyId.
    /// </summary>
    public void OnBuddyGetOrUpgrade(IBuddy buddy)
    {
        BuddyId = buddy.Profile.Id;
        OnCollectBuddy();
    }
    
    public void OnBuddyDie(IBuddy buddy)
    {
        BuddyId = null;
    }

    private void OnCollectBuddy()
    {
        _buddiesCollected++;
    }

    private void OnCollectPowerUp()
    {
        _powerUpsCollected++;
    }

    private void OnCollectCoin()
    {
        _coinsCollected++;
    }
    
    public void OnDamageTaken()
    {
        _wasDamaged = true;
    }
    
    public void OnHpChange(int currentHp)
    {
        _currentHp = currentHp;
    }
}
