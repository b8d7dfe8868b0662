/*
 * Holds per-hero tuning that HeroController reads, namely invulnerability length and racket force,
 * plus death time and the buddy it currently tracks.
 */
using UnityEngine;

public class HeroProfile : BaseProfile
{
    [Header("HERO PROFILE SETTINGS")]
    [SerializeField] private float _protectedTime;
    [SerializeField] private int _racketForce;
    [SerializeField] private float _deathTime = 2f;
    
    public float ProtectedTime => _protectedTime;
    public int RacketForce => _racketForce;
    public float DeathTime => _deathTime;
    
    public IBuddy CurrentBuddy;
}
