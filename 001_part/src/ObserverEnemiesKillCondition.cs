/*
 * Counts enemy kills, filtered by profile id, toward an IntCounterCondition target. It can also
 * grow that target with each matching enemy that gets enabled. Both come from EnemyManager's
 * enable and kill events, which are registered in Setup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ObserverEnemiesKillCondition", menuName = "Condition/ObserverEnemiesKill")]
public class ObserverEnemiesKillCondition : IntCounterCondition
{
    [Header("Observer Enemies Configs")]
    [SerializeField]
    private List<string> _ignoredEnemiesId = new List<string>();

    [SerializeField]
    private List<string> _observerEnemiesId = new List<string>();

    [SerializeField]
    private bool _ignoredObserverList;

    [SerializeField]
    private bool _changeTargetCountWithEnemiesCreated;

    public override void Setup()
    {
        base.Setup();
        RegisterEvents();

        // Runs after base.Setup, so a dynamic target starts at 0 and from then on equals the
        // number of matching enemies enabled.
        if (_changeTargetCountWithEnemiesCreated)
            _targetValue = 0;
    }

    void RegisterEvents()
    {
        // Without an EnemyManager nothing registers, so neither the count nor the target can
        // change.
        if (EnemyManager.Instance == null)
            return;

        EnemyManager.Instance.OnEnemyEnableEvent.Register(OnEnemyEnable, () => EnemyManager.Instance == null || !EnemyManager.Instance.isActiveAndEnabled);
        EnemyManager.Instance.OnEnemyKillEvent.Register(OnEnemyKill, () => EnemyManager.Instance == null || !EnemyManager.Instance.isActiveAndEnabled);
    }

    void OnEnemyEnable(EnemyBase enemyBase)
    {
        if (!_changeTargetCountWithEnemiesCreated || enemyBase == null || enemyBase.Profile == null)
            return;

        var isProfileObserver = _observerEnemiesId.Contains(enemyBase.Profile.Id);

        // With _ignoredObserverList false, only observer ids pass; when it is true, the observer
        // list is skipped. Ignored ids are excluded either way: with observers [A] and ignored
        // [B], only A counts, or A and C when the flag is true.
        if (!_ignoredObserverList && !isProfileObserver)
            return;

        var isProfileIgnored = _ignoredEnemiesId.Contains(enemyBase.Profile.Id);

        if (isProfileIgnored)
            return;

        _targetValue++;
        CheckTargetCondition();
    }

    void OnEnemyKill(EnemyBase enemyBase)
    {
        if (enemyBase == null || enemyBase.Profile == null)
            return;

        var isProfileObserver = _observerEnemiesId.Contains(enemyBase.Profile.Id);

        if (!_ignoredObserverList && !isProfileObserver)
            return;

        var isProfileIgnored = _ignoredEnemiesId.Contains(enemyBase.Profile.Id);

        if (isProfileIgnored)
            return;

        Increase();
    }
}
