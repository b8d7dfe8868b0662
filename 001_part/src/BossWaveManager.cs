/*
 * Starts enemy waves for a boss and calls each wave's finish action at the moment chosen for it.
 * Create stores the callback keyed by the wave data, builds and starts an in-game wave, wires its
 * start event to OnFinishSummon and its finish event to OnDestroySummon, then calls OnStartSummon
 * directly. Each handler runs the action only when its finish mode matches, and only the destroy
 * path removes the entry.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class BossWaveManager : MonoBehaviour
{
    public struct WaveSummonCallBack
    {
        public BossBaseSummonAction.FinishWhen FinishWhen;

        public Action Action;

        public WaveSummonCallBack(BossBaseSummonAction.FinishWhen finishWhen, Action callBack)
        {
            FinishWhen = finishWhen;

            Action = callBack;
        }
    }

    protected Dictionary<WaveData, WaveSummonCallBack> _wavesAndCallBacks = new Dictionary<WaveData, WaveSummonCallBack>();

    private void OnStartSummon(WaveData waveData)
    {
        if (!_wavesAndCallBacks.ContainsKey(waveData))
        {
            Debug.LogError("Wave não registrada! Algo deu errado.");

            return;
        }

        WaveSummonCallBack waveSummonCallBack = _wavesAndCallBacks[waveData];

        if (waveSummonCallBack.FinishWhen != BossBaseSummonAction.FinishWhen.StartSummon)
        {
            return;
        }

        waveSummonCallBack.Action.Invoke();
    }

    private void OnFinishSummon(WaveData waveData)
    {
        if (!_wavesAndCallBacks.ContainsKey(waveData))
        {
            Debug.LogError("Wave não registrada! Algo deu errado.");

            return;
        }

        WaveSummonCallBack waveSummonCallBack = _wavesAndCallBacks[waveData];

        if (waveSummonCallBack.FinishWhen != BossBaseSummonAction.FinishWhen.FinishSummon)
        {
            return;
        }

        waveSummonCallBack.Action.Invoke();
    }

    private void OnDestroySummon(WaveData waveData)
    {
        if (!_wavesAndCallBacks.ContainsKey(waveData))
        {
            Debug.LogError("Wave não registrada! Algo deu errado.");

            return;
        }

        WaveSummonCallBack waveSummonCallBack = _wavesAndCallBacks[waveData];

        if (waveSummonCallBack.FinishWhen != BossBaseSummonAction.FinishWhen.DestroySummon)
        {
            return;
        }

        waveSummonCallBack.Action.Invoke();

        // Removing the entry after the action means any later event for this wave logs an error
        // instead of calling the action again.
        _wavesAndCallBacks.Remove(waveData);
    }

    public void DestroyAllWaves()
    {
        // Destroys every enemy held by the first EnemyManager found; the stored callbacks are left
        // in place.
        var enemyManager = FindObjectOfType<EnemyManager>();

        if (enemyManager != null)
        {
            enemyManager.DestroyAllEnemies();
        }
    }

    public void Create(WaveData wave, BossBaseSummonAction.FinishWhen onFinishWhen, Action finishAction)
    {
        // Assigning through the indexer replaces any callback already stored for the same
        // WaveData.
        _wavesAndCallBacks[wave] = new WaveSummonCallBack(onFinishWhen, finishAction);

        var waveInGame = wave.CreateInGameWave();

        waveInGame.OnStartEvent.Register(OnFinishSummon);
        waveInGame.OnFinishEvent.Register(OnDestroySummon);

        waveInGame.Start();

        // This runs after Start, so any events raised during Start reach their handlers first.
        OnStartSummon(wave);
    }
}
