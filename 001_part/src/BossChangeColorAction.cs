/*
 * Boss action that asks the boss's sprite manager to change color over a delay, waits that long,
 * then finishes; skipping forces a change that has already started to complete.
 */
using System.Collections;
using UnityEngine;

[CreateAssetMenu(fileName = "BossChangeColorAction", menuName = "BossAction/Util/ChangeColor")]
public class BossChangeColorAction : BossAction
{
    [SerializeField]
    protected Color _color = Color.white;
    [SerializeField]
    protected float _delay;
    
    protected override IEnumerator ExecuteAction(BossEnemy boss)
    {
        boss.SpriteManager.ChangeColor(_color, _delay);
        // Waiting the same _delay keeps completion in step with the color change.
        yield return new WaitForSeconds(_delay);
        FinishAction();
    }

    protected override bool SkipAction(BossEnemy boss)
    {
        if (IsStarted)
        {
            boss.SpriteManager.ForceFinish();
        }
        
        FinishAction();
        return true;
    }
}
