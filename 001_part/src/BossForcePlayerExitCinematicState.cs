/*
 * Boss action that finds every HeroController in the scene and returns it to the Normal state,
 * finishing at once; skipping before start applies the same change.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "BossForcePlayerExitCinematicState", menuName = "BossAction/Player/BossForcePlayerExitCinematicState")]
public class BossForcePlayerExitCinematicState : BossAction
{
    protected override IEnumerator ExecuteAction(BossEnemy boss)
    {
        var players = FindObjectsOfType<HeroController>().ToList();
        
        foreach (var player in players)
        {
            player.SetState(HeroController.HeroState.Normal);
        }
        
        // Completion is signaled before the end-of-frame yield, in the same frame the states
        // change.
        FinishAction();
        yield return new WaitForEndOfFrame();
    }
    
    protected override bool SkipAction(BossEnemy boss)
    {
        if (!IsStarted)
        {
            var players = FindObjectsOfType<HeroController>().ToList();
            
            foreach (var player in players)
            {
                player.SetState(HeroController.HeroState.Normal);
            }
        }
        
        FinishAction();
        return true;
    }
}
