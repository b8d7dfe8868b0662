using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Strikes each strikeable object its trigger touches, once, as a player attack from the strike
/// owner, pushing it away from this object.
/// </summary>
[RequireComponent(typeof(CustomTrigger))]
public class StrikeOnTriggerBehaviour : MonoBehaviour
{
    [SerializeField] private int _force = 1;
    [SerializeField] private float _strikeAdicionalForce;

    private GameObject _strikeOwner;
    private readonly HashSet<StrikeBehaviour> _struck = new HashSet<StrikeBehaviour>();

    private void Awake()
    {
        GetComponent<CustomTrigger>().OnTrigger.Register(OnTrigger);
    }

    public void SetStrikeOwner(GameObject owner)
    {
        _strikeOwner = owner;
        _struck.Clear();
    }

    private void OnTrigger(Collider2D other)
    {
        var strike = other.GetComponent<StrikeBehaviour>();
        if (strike == null || !_struck.Add(strike))
            return;

        strike.Strike(new StrikeInfo(_strikeOwner, transform.position, AttackType.Player, _force, strike, false,
            _strikeAdicionalForce, RacketDirectionForce.FromPivot, null, false, 0f, false));
    }
}
