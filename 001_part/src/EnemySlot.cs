/*
 * Runs a stationary enemy that rerolls a weighted random slot state on a timer and stores bullets
 * it absorbs as charges. FixedUpdate drives both timers, and each stored charge is spent by
 * DoAction, which fires the attack, friendly shot or coin spawn for the current state. State
 * changes and reaching the charge cap are announced through int events. OnDying stops the timers,
 * drops coins one at a time and schedules destruction for after the last drop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>
/// A static enemy which can react to a bullet shot in different style.
/// </summary>
public class EnemySlot : EnemyShooter
{
    public enum SlotState
    {
        EnemyShot1,
        EnemyShot2,
        FriendlyShot,
        Coins,
        Nothing
    }

    private SlotState _currentState = SlotState.Nothing;
    [SerializeField] private float _timeToChangeSlot = 2f;
    [SerializeField] private float _timeToDoAction = 3f;

    [SerializeField] private int _maxCharges = 5;


    [SerializeField] private Dictionary<string, int> _weightsDictionary;
    public int weightForShot1;
    public int weightForShot2;
    public int weightForFriendlyShot;
    public int weightForCoin;
    public int weightForNothing;
    private int[] _weightsArray;

    private float _currentChangeTime;
    private float _currentDoActionTime;

    private int _chargeAmount;

    [SerializeField] private GameObjectSpawner _coinsSpawner;
    [SerializeField] private GameObjectSpawner _deathCoinsSpawner;

    public int coinsSpawnedOnDeath = 5;
    public float coinSpawnInterval = 0.2f;

    private bool _dying;


    [SerializeField] private IntGameEvent _onStateChange;
    [SerializeField] private IntGameEvent _onMaxCharges;

    protected override void Awake()
    {
        // Weights are copied here in enum order, so later edits to the public weight fields do not
        // change the rolls.
        _weightsArray = new[]
            {weightForShot1, weightForShot2, weightForFriendlyShot, weightForCoin, weightForNothing};
        base.Awake();
    }

    protected override void FixedUpdate()
    {
        if (_dying) return;
        _currentChangeTime += Time.deltaTime;
        if (_currentChangeTime >= _timeToChangeSlot)
        {
            RandomizeState();
        }

        // The action timer only advances while charges are stored, and it is reset only in
        // DoAction, so time left over when charges run out carries over to the next charge.
        if (_chargeAmount > 0)
        {
            _currentDoActionTime += Time.deltaTime;

            if (_currentDoActionTime >= _timeToDoAction)
            {
                DoAction();
            }
        }
    }

    #region Behaviour

    [InspectorButton]
    public void RandomizeState()
    {
        // A null dictionary makes the lifted comparison false, so only a present but empty
        // dictionary picks a uniform state; otherwise the weight array is used.
        if (_weightsDictionary?.Count < 1)
        {
            _currentState = (SlotState) Random.Range(0, Enum.GetNames(typeof(SlotState)).Length);
        }
        else
        {
            // Weights become running totals, and a roll in [0, sum) picks the first total above
            // it. Weights 1,2,0,3,4 give 1,3,3,6,10, so a roll of 5 selects index 3, Coins. A zero
            // weight can never win, and if every weight is zero the state is left unchanged.
            int sum = 0, rnd;

            var aux = new List<int>();

            foreach (var weight in _weightsArray)
            {
                sum += weight;
                aux.Add(sum);
            }

            rnd = Random.Range(0, sum);
            for (var i = 0; i < aux.Count; i++)
            {
                if (rnd < aux[i])
                {
                    _currentState = (SlotState) i;
                    break;
                }
            }
        }

        _currentChangeTime = 0f;

        _onStateChange.Setup((int) _currentState);
        _onStateChange.Trigger();
    }

    public void AbsorbShot(Collider2D otherCollider)
    {
        var bullet = otherCollider.gameObject.GetComponent<BulletBasic>();
        // Bullets fired by this object are ignored so it cannot charge itself.
        if (!bullet || bullet?.GetOwner() == gameObject) return;
        IncreaseCharges();
        bullet.ForceDestroy();
    }

    [InspectorButton]
    protected void IncreaseCharges()
    {
        // Charges are not capped, so every absorb at or above the maximum raises the event again.
        _chargeAmount++;
        if (_chargeAmount >= _maxCharges) _onMaxCharges.Trigger();
    }

    [InspectorButton]
    public void DoAction()
    {
        switch (_currentState)
        {
            case SlotState.EnemyShot1:
                SpawnAttack("Attack1");
                break;
            case SlotState.EnemyShot2:
                SpawnAttack("Attack2");
                break;
            case SlotState.FriendlyShot:
                SpawnAttack("FriendAttack");
                break;
            case SlotState.Coins:
                _coinsSpawner.Spawn(gameObject);
                break;
            case SlotState.Nothing:
                break;
        }

        // A charge is consumed in every state, including Nothing.
        _chargeAmount--;
        _currentDoActionTime = 0f;
    }

    public void OnDying()
    {
        _dying = true;
        StartCoroutine(SpawnDeathCoinsRoutine());
        // Destruction waits interval times count: 0.2 × 5 = 1 second, which covers the coroutine's
        // drops at 0, 0.2, 0.4, 0.6 and 0.8 seconds.
        DestroyThis(coinSpawnInterval * coinsSpawnedOnDeath);
    }

    public IEnumerator SpawnDeathCoinsRoutine()
    {
        int spawnedCoins = 0;
        while (spawnedCoins < coinsSpawnedOnDeath)
        {
            _deathCoinsSpawner.Spawn(gameObject);
            spawnedCoins++;
            yield return new WaitForSeconds(coinSpawnInterval);
        }
    }

    #endregion
}
