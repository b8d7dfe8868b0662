/*
 * Boss action that stops the sounds on the configured SoundBus one frame after starting, then
 * finishes; skipping before start stops them immediately.
 */
using System.Collections;
using UnityEngine;

[CreateAssetMenu(fileName = "ChangeBusState", menuName = "BossAction/Util/ChangeSoundBusState")]
public class BossChangeSoundBusState : BossAction
{
    public SoundBus Bus;
    
    protected override IEnumerator ExecuteAction(BossEnemy boss)
    {
        yield return null;
        
        Bus.StopSoundsOnBus();
        FinishAction();
    }

    protected override bool SkipAction(BossEnemy boss)
    {
        if (!IsStarted)
        {
            Bus.StopSoundsOnBus();
        }
        
        FinishAction();
        return true;
    }
}
