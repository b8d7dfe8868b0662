/*
 * Shared asset that holds the running level's names, score, combo, racket count, kills,
 * bullet-spawn flag and per-hero statistics as reactive values that other objects read and write.
 * LevelBuilder sets LevelInfos and calls ResetValues before each level is built.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CurrentLevelInfo", menuName = "Hero/CurrentLevelInfo")]
public class CurrentLevelInfo : CustomScriptableObject
{
    [ReadOnly]
    public GameLevelInformation LevelInfos;
    public StringReactiveScriptable SetNameRSC;
    public StringReactiveScriptable WorldNameRSC;

    public LongReactiveScriptable CurrentFinalScore;
    public LongReactiveScriptable CurrentScore;
    public IntReactiveScriptable CurrentMaxCombo;
    public IntReactiveScriptable CurrentRacketCount;
    public IntReactiveScriptable TotalEnemiesKilled;
    public BoolReactiveScriptable CanSpawnBullets;

    public HeroLevelStatistics RacketBoyStatistics;
    public HeroLevelStatistics RacketGirlStatistics;
    public CurrentLevelMissions Missions;
 
    /// <summary>
    /// Resets every reactive value and both heroes' statistics; LevelInfos and Missions are left as
    /// they are.
    /// </summary>
    public void ResetValues()
    {
        this.SetNameRSC.ResetValue();
        this.WorldNameRSC.ResetValue();
        this.CurrentScore.ResetValue();
        this.CurrentFinalScore.ResetValue();
        this.CurrentMaxCombo.ResetValue();
        this.CurrentRacketCount.ResetValue();
        this.TotalEnemiesKilled.ResetValue();
        this.CanSpawnBullets.ResetValue();

        RacketBoyStatistics.ResetStatistics();
        RacketGirlStatistics.ResetStatistics();
    }
}
