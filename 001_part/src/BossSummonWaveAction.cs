/*
 * Boss action that asks the boss's wave manager to create the configured wave. It hands over the
 * finish mode and FinishAction, so the manager decides when the action completes; skipping before
 * start creates the wave the same way.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "BossSummonWave", menuName = "BossAction/Summon/BossSummonWave")]
public class BossSummonWaveAction : BossBaseSummonAction
{
    public WaveData Wave;

    protected override IEnumerator ExecuteAction(BossEnemy boss)
    {
        boss.WaveManager.Create(Wave, _onFinishWhen, FinishAction);

        yield return null;
    }

    protected override bool SkipAction(BossEnemy boss)
    {
        if (!IsStarted)
        {
            boss.WaveManager.Create(Wave, _onFinishWhen, FinishAction);
        }
        
        return true;
    }
}
