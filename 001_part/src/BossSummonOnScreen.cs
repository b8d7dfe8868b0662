/*
 * Boss action that spawns one summon per configured entry, spaced by spawnInterval seconds. Each
 * summon goes to either a fixed world position or a random point inside screen-percentage ranges.
 * Completion is counted rather than timed: depending on the finish mode, it comes after the last
 * spawn or after every spawned object has been destroyed. Skipping before start spawns all entries
 * at once without any counting, then finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "BossSummonObjectOnScreen", menuName = "BossAction/Summon/ObjectOnScreen")]
public class BossSummonOnScreen : BossBaseSummonAction
{
    [SerializeField] private float spawnInterval;
    [SerializeField] private List<SpawnScreenPointEntry> entryPointsInfo;

    /// <summary>
    /// Counts summons that have spawned or been destroyed, depending on the finish mode. It is
    /// reset at the start of each run.
    /// </summary>
    private int totalSummoned;

    protected override IEnumerator ExecuteAction(BossEnemy boss)
    {
        // Resetting the counter here lets the same asset run again; without it, a second run would
        // reach the finish count too early.
        totalSummoned = 0;
        foreach (var entry in entryPointsInfo)
        {
            var worldPos = entry.WorldPosition;
            if (entry.UseScreenPositionRangeInstead)
            {
                var xPos = entry.XPercentRange.GetRandomValue();
                var yPos = entry.YPercentRange.GetRandomValue();
                var screenPosition = new Vector3(xPos, yPos);
                // Random viewport percentages are converted to world space with Z forced to 0;
                // ranges of 0 to 1 on both axes can land anywhere on screen.
                worldPos = Camera.main.ViewportToWorldPoint(screenPosition).WithZ(0);
            }

            var summoned = Create.Object(entry.Prefab, worldPos);
            summoned.StartLogic(entry);
            
            // In DestroySummon mode, each summon's destroy callback counts toward completion;
            // otherwise each spawn counts immediately. With 3 entries, the action finishes on the
            // third count in either mode.
            if (_onFinishWhen == FinishWhen.DestroySummon)
            {   
                summoned.OnDestroy.Register(CheckSpawnedNumberAndFinishAction);    
            }
            else
            {
                CheckSpawnedNumberAndFinishAction();
            }
            

            yield return new WaitForSeconds(spawnInterval);
        }

        yield return null;
    }

    /// <summary>
    /// The optional parameter lets this method serve both as the destroy callback, which passes the
    /// destroyed object, and as a plain call.
    /// </summary>
    private void CheckSpawnedNumberAndFinishAction(WorldObject obj = null)
    {
        totalSummoned++;
        if (totalSummoned >= entryPointsInfo.Count)
        {
            FinishAction();
        }
    }

    protected override bool SkipAction(BossEnemy boss)
    {
        if (!IsStarted)
        {
            foreach (var entry in entryPointsInfo)
            {
                var worldPos = entry.WorldPosition;
                if (entry.UseScreenPositionRangeInstead)
                {
                    var xPos = entry.XPercentRange.GetRandomValue();
                    var yPos = entry.YPercentRange.GetRandomValue();
                    var screenPosition = new Vector3(xPos, yPos);
                    worldPos = Camera.main.ViewportToWorldPoint(screenPosition).WithZ(0);
                }

                var summoned = Create.Object(entry.Prefab, worldPos);
                summoned.StartLogic(entry);
            }
        }
        
        FinishAction();
        return true;
    }
    
    [System.Serializable]
    public class SpawnScreenPointEntry
    {
        public BossScreenPointObject Prefab;
        public Vector3 WorldPosition;
        public bool UseScreenPositionRangeInstead;
        public RangeValue XPercentRange;
        public RangeValue YPercentRange;
        public Vector2 Direction;
        public bool AimHeroX;
        public bool AimHeroY;
    }
}
