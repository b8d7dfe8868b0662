/*
 * Boss action that walks every HeroController in the scene to a point given as a fraction of the
 * screen, then finishes once all of them report arrival. The first player goes to the exact point,
 * and each other player goes to that point plus a random offset drawn from the two ranges.
 * Skipping before start sends players to the same kind of targets through SkipMoveToCinematic.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "BossForcePlayerMoveToPosition", menuName = "BossAction/Player/BossForcePlayerMoveToPosition")]
public class BossForcePlayerMoveToPosition : BossAction
{
    /// <summary>
    /// These are viewport coordinates: (0,0) is the bottom-left of the main camera's view and (1,1)
    /// the top-right, so (0.5, 0.5) targets the center.
    /// </summary>
    [SerializeField, PositionHandle] protected Vector2 _moveToPercentScreen;
    [SerializeField] protected RangeValue _minXDistanceBetweenPlayers;
    [SerializeField] protected RangeValue _minYDistanceBetweenPlayers;
    
    protected override IEnumerator ExecuteAction(BossEnemy boss)
    {
        var players = FindObjectsOfType<HeroController>().ToList();
        var playersFinishMoveCount = 0;
        if (players.Count == 0)
        {
            FinishAction();
            yield break;
        }
        
        Vector2 worldScreenPos = Camera.main.ViewportToWorldPoint(_moveToPercentScreen);
        for (int i = 0; i < players.Count; i++)
        {
            var randomDisplacement = Vector2.zero;
            if (i != 0)
            {
                randomDisplacement = new Vector2(_minXDistanceBetweenPlayers.GetRandomValue(),
                    _minYDistanceBetweenPlayers.GetRandomValue());
            }

            // Each arrival callback increments the local counter that the wait below checks.
            players[i].MoveToCinematic(worldScreenPos + randomDisplacement, () => { playersFinishMoveCount++; });
        }

        // Example: with two players, the routine resumes only after both callbacks have run and
        // the counter has reached 2.
        yield return new WaitWhile(() => playersFinishMoveCount < players.Count);
        
        FinishAction();
        yield return new WaitForEndOfFrame();
    }

    protected override bool SkipAction(BossEnemy boss)
    {
        if (!IsStarted)
        {
            var players = FindObjectsOfType<HeroController>().ToList();
            if (players.Count != 0)
            {
                Vector2 worldScreenPos = Camera.main.ViewportToWorldPoint(_moveToPercentScreen);
                for (int i = 0; i < players.Count; i++)
                {
                    var randomDisplacement = Vector2.zero;
                    if (i != 0)
                    {
                        randomDisplacement = new Vector2(_minXDistanceBetweenPlayers.GetRandomValue(),
                            _minYDistanceBetweenPlayers.GetRandomValue());
                    }
    
                    players[i].SkipMoveToCinematic(worldScreenPos + randomDisplacement);
                }
            }
        }

        FinishAction();
        return true;
    }
}
