/*
 * Level data for a boss stage: an optional background and the bosses it holds.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "NewBossLevel", menuName = "GameLevel/NewBossLevel")]
public class BossLevelData : BaseLevelData
{
    public LevelBackground LevelBackground;
    public List<BossEnemy> Bosses;
}
