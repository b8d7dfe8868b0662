/*
 * Boss action that creates one wave picked at random from _waves through the boss's wave manager.
 * The manager receives the finish mode and FinishAction and so controls completion; skipping
 * before start creates a wave the same way.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "BossSummonWaveFromList", menuName = "BossAction/Summon/WaveFromList")]
public class BossSummonWaveFromList : BossBaseSummonAction
{
    [SerializeField]
    protected List<WaveData> _waves = new List<WaveData>();

    protected override IEnumerator ExecuteAction(BossEnemy boss)
    {
        boss.WaveManager.Create(_waves.RandomItem(), _onFinishWhen, FinishAction);

        yield return null;
    }

    protected override bool SkipAction(BossEnemy boss)
    {
        if (!IsStarted)
        {
            boss.WaveManager.Create(_waves.RandomItem(), _onFinishWhen, FinishAction);
        }
        
        return true;
    }
}
