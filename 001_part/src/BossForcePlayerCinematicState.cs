/*
 * Boss action that finds every HeroController in the scene and switches it to the Cinematic state,
 * finishing at once; skipping before start applies the same switch.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "BossForcePlayerCinematicState", menuName = "BossAction/Player/BossForcePlayerCinematicState")]
public class BossForcePlayerCinematicState : BossAction
{
    protected override IEnumerator ExecuteAction(BossEnemy boss)
    {
        var players = FindObjectsOfType<HeroController>().ToList();
        
        foreach (var player in players)
        {
            player.SetState(HeroController.HeroState.Cinematic);
        }
        
        // FinishAction runs before the end-of-frame yield, so completion is signaled in the same
        // frame the states change.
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
                player.SetState(HeroController.HeroState.Cinematic);
            }
        }
        
        FinishAction();
        return true;
    }
}
