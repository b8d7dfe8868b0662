using System;
using System.Collections.Generic;
using IxvoTec;
using UnityEngine;

/// <summary>
/// Runs the bosses of a boss stage one after another: each is created, presented (the HUD calls
/// the finish action when its presentation ends), started, and the next follows its destruction.
/// </summary>
public class BossManager : MonoBehaviour
{
    private List<BossEnemy> _bossPrefabs = new List<BossEnemy>();

    private int _currentIndex = -1;

    private readonly EventSlot<BossEnemy, Action> _onOpenApresentation = new EventSlot<BossEnemy, Action>();

    public IEventRegister<BossEnemy, Action> OnOpenApresentation => _onOpenApresentation;

    public VoidGameEvent OnFinishAllBosses = new VoidGameEvent();

    public BossEnemy Boss { get; private set; }

    public void Setup(List<BossEnemy> bosses)
    {
        _bossPrefabs = bosses;
        _currentIndex = -1;
    }

    public void StartBosses()
    {
        NextBoss();
    }

    private void NextBoss()
    {
        _currentIndex++;

        if (_currentIndex >= _bossPrefabs.Count)
        {
            Boss = null;
            OnFinishAllBosses.Trigger();
            return;
        }

        var boss = Instantiate(_bossPrefabs[_currentIndex]);
        boss.Setup(this);
        boss.OnBossDestroy.Register(destroyed => NextBoss());
        Boss = boss;

        _onOpenApresentation.Trigger(boss, boss.StartBoss);
    }
}
