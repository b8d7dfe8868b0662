using System;
using Helpers;
using UnityEngine;

public class PowerUpCapsule : CollectableBase
{
    [Serializable] public class PowerUpCapsuleEntry
    {
        public string StateName;
        public PowerUp PowerUp;
    }

    //Set in inspector
    [SerializeField] protected PowerUpCapsuleEntry[] _powerUps;

    /// <summary>
    /// Animator of the capsule (it has state to PowerUp type)
    /// </summary>
    private Animator _animator;
    /// <summary>
    /// PowerUp that can be collected, how this capsule represents 
    /// </summary>
    private PowerUpCapsuleEntry currentPowerUp;
    private SpriteRenderer _render;

    protected override void Awake()
    {
        base.Awake();
        _animator = GetComponent<Animator>();
        // Each capsule rolls a random entry when it wakes; SetupById or ConfigureByString can
        // replace it later.
        currentPowerUp = _powerUps[UnityEngine.Random.Range(0, _powerUps.Length)];
        RenderPowerUp();
        _render = GetComponent<SpriteRenderer>();
    }

    public void SetupById(string id)
    {
        foreach (var entry in _powerUps)
        {
            // Does not stop at the first match; the last entry with this Id wins.
            if (entry.PowerUp.Id == id)
            {
                currentPowerUp = entry;
                RenderPowerUp();
            }
        }
    }
    
    private void RenderPowerUp()
    {
        _animator.Play(currentPowerUp.StateName, 0);
    }

    public PowerUpCapsuleEntry[] GetPossiblePowerUps()
    {
        return _powerUps;
    }

    public string GetCurrentPowerUpStateName()
    {
        return currentPowerUp.StateName;
    }

    public PowerUp GetPowerUp()
    {
        return currentPowerUp.PowerUp;
    }

    //called by powerupcapsuledata to restore capsule data
    public void ConfigureByString(string dataProfileCurrentPowerUp)
    {
        // Leaves the current entry null when the Id is not found.
        currentPowerUp = _powerUps.FirstOrDefault(x => x.PowerUp.Id == dataProfileCurrentPowerUp);
        if (currentPowerUp != null) RenderPowerUp();
    }

    public void FixedUpdate()
    {
        // A capsule leaving the camera view is destroyed, so pickups cannot be collected off
        // screen.
        if (!CameraTool.IsOnScreen(_render))
        {
            Destroy(gameObject);
        }
    }
}
